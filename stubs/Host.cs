// Stand-in for the Unity engine's frame loop, not Unity itself: the host's hooks for example/ and
// the tests (scenes, Start, Frame, quit), and the engine's order of Awake, Start, Update,
// coroutines, async continuations, Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public static class Host
    {
        /// <summary>One scene builder per build index.</summary>
        public static readonly List<Action> scenes = new List<Action>();
        /// <summary>Set by Application.Quit: the frame loop ends.</summary>
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<UnityEngine.Object> toDestroy = new List<UnityEngine.Object>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int since)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
        internal static int scene, frame;
        internal static int? nextScene;
        static Loop loop = new Loop();
        static readonly Stopwatch clock = new Stopwatch();

        /// <summary>Loads scene 0: the open scene is destroyed and its pending continuations dropped.</summary>
        public static void Start()
        {
            quit = false;
            Time.timeScale = 1f;
            loop = new Loop();
            Load(0);
        }

        /// <summary>Runs one frame with these keys pressed, these axes held and this button clicked.</summary>
        public static void Frame(KeyCode[] keys = null, string click = null, Dictionary<string, float> axes = null)
        {
            clock.Restart();
            frame++;
            SynchronizationContext.SetSynchronizationContext(loop);
            loop.Pump();
            Input.keys = new HashSet<KeyCode>(keys ?? new KeyCode[0]);
            Input.axes = axes ?? new Dictionary<string, float>();

            var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in live.Where(Runs).Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            if (click != null) Click(click);
            foreach (var behaviour in live)
                if (Runs(behaviour)) behaviour.Call("Update");

            foreach (var r in routines.ToList())
            {
                if (r.owner.destroyed) routines.Remove(r);
                else if (r.routine.Current is WaitUntil wait ? wait.predicate() : r.since < frame)
                {
                    routines.Remove(r);
                    if (r.routine.MoveNext()) routines.Add((r.owner, r.routine, frame));
                }
            }

            foreach (var obj in toDestroy.ToList()) Kill(obj);
            toDestroy.Clear();
            if (nextScene is int index)
            {
                nextScene = null;
                Load(index);
            }
            var rest = TimeSpan.FromSeconds(1 / 60.0) - clock.Elapsed;
            if (rest > TimeSpan.Zero) Thread.Sleep(rest);
        }

        static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;

        static void Click(string name)
        {
            var target = objects.FirstOrDefault(o => o.name == name && o.GetComponent<Button>() != null);
            if (target == null) Console.Error.WriteLine($"botão desconhecido: {name}");
            else if (!target.activeInHierarchy) Console.Error.WriteLine($"botão inativo: {name}");
            else target.GetComponent<Button>().onClick.Invoke();
        }

        static void Load(int index)
        {
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList()) Kill(root);
            scene = index;
            Console.WriteLine($"scene {index}");
            scenes[index]();
        }

        // Awake, once, for each behaviour of an object that is active in the hierarchy, and its children.
        internal static void Awaken(GameObject obj)
        {
            if (obj.destroyed || !obj.activeInHierarchy) return;
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            foreach (var child in obj.transform.children.ToList()) Awaken(child.gameObject);
        }

        static void Kill(UnityEngine.Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) Kill(child.gameObject);
                gameObject.components.ForEach(Kill);
                gameObject.transform.parent = null;
                objects.Remove(gameObject);
            }
            else if (obj is MonoBehaviour behaviour && behaviour.awoken) behaviour.Call("OnDestroy");
        }

        // Async continuations wait here until the start of the next frame, on the loop's thread.
        sealed class Loop : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

            public void Pump()
            {
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var work); n--) work.callback(work.state);
            }
        }
    }
}
