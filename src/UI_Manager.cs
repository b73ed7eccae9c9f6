using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The battle screen: names, HP/MP texts, the enemy's model and the two dialogue boxes. Combat_Handler
/// sets enemyObject and calls the rest.
/// </summary>
public class UI_Manager : MonoBehaviour
{
    public Enemy enemyObject;
    public Player player;
    public Transform enemySpot;
    public Button_Behaviour[] skillButtons;
    public GameObject skillListUI;
    public GameObject playerDialogueContainer;
    public GameObject enemyDialogueContainer;
    public TMP_Text playerDialogueText;
    public TMP_Text enemyDialogueText;
    public TMP_Text enemyNameText;
    public TMP_Text enemyStatusText;
    public TMP_Text playerStatusText;

    private GameObject enemyModel;

    /// <summary>
    /// Runs once, when the battle screen first shows; each SetValue call adds a click listener.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            var attack = player.attackList[i];
            skillButtons[i].SetValue(attack, attack.attackName, (attack.strPower + attack.magPower).ToString(), attack.manaCost.ToString());
        }
    }

    /// <summary>
    /// Called while the screen may still be hidden, so it needs nothing from Start.
    /// </summary>
    public void SetNewBattleUiText()
    {
        enemyNameText.SetText($"{enemyObject.enemyName} Nv. {enemyObject.enemyLvl}");
        UpdateUI();
        if (enemyModel != null) DestroyObject();
        enemyModel = Instantiate(enemyObject.enemyPrefab, enemySpot);
    }

    public void UpdateUI()
    {
        enemyStatusText.SetText($"{enemyObject.enemyName} HP {enemyObject.currentHP}/{enemyObject.maxHP} MP {enemyObject.currentMP}/{enemyObject.maxMP}");
        playerStatusText.SetText($"{player.playerName} HP {player.currentHP}/{player.maxHP} MP {player.currentMP}/{player.maxMP}");
    }

    public void CombatDamageDialogue(string attacker, string target, string attackName, int damage)
    {
        ShowDialogue(attacker, $"{attacker} usou {attackName} e causou {damage} de dano em {target}!");
    }

    public void CombatHealDialogue(string name, string attackName, int healing)
    {
        ShowDialogue(name, $"{name} usou {attackName} e recuperou {healing} de HP!");
    }

    public void CombatFeedbackDialogue(string message)
    {
        ShowDialogue(player.playerName, message);
    }

    public void ExpGainText(string playerName, int exp)
    {
        ShowDialogue(playerName, $"{playerName} ganhou {exp} de experiência!");
    }

    /// <summary>
    /// The line goes in the box of the one named: the player's, or else the enemy's.
    /// </summary>
    private void ShowDialogue(string name, string line)
    {
        bool isPlayer = name == player.playerName;
        (isPlayer ? playerDialogueText : enemyDialogueText).SetText(line);
        (isPlayer ? playerDialogueContainer : enemyDialogueContainer).SetActive(true);
        UpdateUI();
    }

    public IEnumerator HideDialogue(string name)
    {
        (name == player.playerName ? playerDialogueContainer : enemyDialogueContainer).SetActive(false);
        yield break;
    }

    public void DestroyObject()
    {
        Destroy(enemyModel);
    }
}
