/*
 * Drives the story text. In build scene 1 it steps through the intro lines on each confirm key,
 * swaps the picture at set steps, and loads scene 2 when the lines run out. Elsewhere, TriggerText
 * opens a map dialogue. When its lines end, route buttons appear, and LawRoute, ChaosRoute or
 * NeutralRoute plays that route's lines and then passes the matching boss list to
 * Combat_Handler.StartBossBattle. All of these share the line index i and the route number rota.
 */
using Unity.VisualScripting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;





/// <summary>
/// Serializable so arrays of lines can be edited inside the dialogue asset.
/// </summary>
[System.Serializable]
public class DialogueLine
{
    public string characterName;
    public string dialogueText;

}

[CreateAssetMenu(fileName = "New Dialogue", menuName = "Dialogue")]
public class DialogueObject : ScriptableObject
{
    public DialogueLine[] dialogue;
}

public class Dialogue_Handler : MonoBehaviour
{
    /// <summary>
    /// Index of the current line in whichever dialogue is active; it is reset to 0 when a route is
    /// picked or the base dialogue ends.
    /// </summary>
    private int i = 0;
    public Sprite[] images;
    public GameObject canvas;
    public GameObject buttons;
    public DialogueObject dialogueObject;
    public DialogueObject introDialogue;
    public DialogueObject lawDialogue;
    public DialogueObject chaosDialogue;
    public DialogueObject neutralDialogue;
    public Combat_Handler combat;
    public TMP_Text textBox;
    public GameObject textContainer;
    public Image imageContainer;
    public Enemy[] bossLawRoute;
    public Enemy[] bossNeutralRoute;
    public Enemy[] bossChaosRoute;
    public MovePlayer move;
    private bool inDialogue = false;
    /// <summary>
    /// 0 is the base dialogue, 1 law, 2 chaos and 3 neutral; the route buttons set it.
    /// </summary>
    private int rota = 0;
    public void Start()
    {
        Cursor.visible = false;
        rota = 0;
        i = 0;
    }
    public void Update()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            // Redraws intro line i every frame, before the key press below can advance it.
            IntroText();
            if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
            {
                i++;
            }




            // The picture changes only at these line indices, so other values keep the last
            // picture; for example, i of 3 keeps images[1].
            switch (i)
            {
                case 0:
                    imageContainer.sprite = images[0];
                    break;
                case 2:
                    imageContainer.sprite = images[1];
                    break;
                case 4:
                    imageContainer.sprite = images[2];
                    break;
                case 6:
                    imageContainer.sprite = images[3];
                    break;
                case 8:
                    imageContainer.sprite = images[4];
                    break;
                case 9:
                    imageContainer.sprite = images[5];
                    break;
                case 10:
                    imageContainer.sprite = images[6];
                    break;
                case 11:
                    imageContainer.sprite = images[7];
                    break;
                case 12:
                    imageContainer.sprite = images[8];
                    break;
            }
            // Scene 2 loads once every intro line has been passed.
            if (i == introDialogue.dialogue.Length)
            {
                SceneManager.LoadScene(2);
            }
        }

        else if (inDialogue && !combat.isFighting && !combat.isBossBattle)
        {
            if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Return))
            {
                i++;
                if (rota == 0)
                {
                    // At the end of the base dialogue the text hides and the route buttons show.
                    if (i >= dialogueObject.dialogue.Length)
                    {
                        i = 0;
                        textContainer.SetActive(false);
                        buttons.SetActive(true);
                    }
                    else
                    {
                        textBox.SetText($"{dialogueObject.dialogue[i].characterName}: {dialogueObject.dialogue[i].dialogueText}");
                    }
                }
                if (rota == 1)
                {
                    // When the route's lines end, the boss chain starts; inDialogue stays true,
                    // but the isBossBattle check above then stops further steps.
                    if (i >= lawDialogue.dialogue.Length)
                    {

                        combat.enabled = true;
                        textContainer.SetActive(false);
                        combat.StartBossBattle(bossLawRoute);

                    }
                    else
                    {
                        textBox.SetText($"{lawDialogue.dialogue[i].characterName}: {lawDialogue.dialogue[i].dialogueText}");
                    }

                }
                if (rota == 2)
                {
                    if (i >= chaosDialogue.dialogue.Length)
                    {
                        combat.enabled = true;
                        textContainer.SetActive(false);
                        combat.StartBossBattle(bossChaosRoute);
                    }
                    else
                    {
                        textBox.SetText($"{chaosDialogue.dialogue[i].characterName}: {chaosDialogue.dialogue[i].dialogueText}");
                    }
                }
                if (rota == 3)
                {
                    if (i >= neutralDialogue.dialogue.Length)
                    {
                        combat.enabled = true;
                        textContainer.SetActive(false);
                        combat.StartBossBattle(bossNeutralRoute);
                    }
                    else
                    {
                        textBox.SetText($"{neutralDialogue.dialogue[i].characterName}: {neutralDialogue.dialogue[i].dialogueText}");
                    }
                }

            }
        }
    }

    /// <summary>
    /// Freezes movement and shows the base line at the current i.
    /// </summary>
    public void TriggerText()
    {
        move.enabled = false;
        inDialogue = true;
        canvas.SetActive(true);
        textBox.SetText($"{dialogueObject.dialogue[i].characterName}: {dialogueObject.dialogue[i].dialogueText}");
    }

    public void IntroText()
    {
        inDialogue = true;
        textBox.SetText($"{introDialogue.dialogue[i].dialogueText}");
    }

    /// <summary>
    /// The route buttons call one of these three methods. Each sets rota, restarts i at 0, swaps
    /// the buttons for the text box and shows the route's first line.
    /// </summary>
    public void LawRoute()
    {
        rota = 1;
        i = 0;
        buttons.SetActive(false);
        textContainer.SetActive(true);
        textBox.SetText($"{lawDialogue.dialogue[i].characterName}: {lawDialogue.dialogue[i].dialogueText}");

    }

    public void ChaosRoute()
    {
        rota = 2;
        i = 0;
        buttons.SetActive(false);
        textContainer.SetActive(true);
        textBox.SetText($"{chaosDialogue.dialogue[i].characterName}: {chaosDialogue.dialogue[i].dialogueText}");
    }

    public void NeutralRoute()
    {
        rota = 3;
        i = 0;
        buttons.SetActive(false);
        textContainer.SetActive(true);
        textBox.SetText($"{neutralDialogue.dialogue[i].characterName}: {neutralDialogue.dialogue[i].dialogueText}");
    }
}
