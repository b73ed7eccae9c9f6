// Stand-in for Unity's UI, TextMeshPro and scene manager, not Unity itself: only the members that
// src/ and example/ call. A text prints "[object name] text" when it changes: that is the screen.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveListener(Action call) => listeners.Remove(call);
            public void Invoke() => Array.ForEach(listeners.ToArray(), call => call());
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value == shown) return;
                shown = value;
                Console.WriteLine($"[{name}] {value}");
            }
        }

        public void SetText(string sourceText) => text = sourceText;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.scene };
        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Host.nextScene = sceneBuildIndex;
    }
}
