/*
 * Runs turn-based combat as a scene-wide singleton. While the player walks outside dialogue and
 * the cooldown timer has run out, Update rolls a random encounter, and CombateChance then saves
 * the player's place, switches to combat mode and plays the transition. Skill buttons call
 * StartAttack, which orders the player and enemy turns by speed. Each action writes damage or
 * healing straight into the shared Player and Enemy assets and opens a dialogue. When no dialogue
 * is showing, EndBattle grants experience, advances a boss chain through StartBossBattle, and
 * after a key press restores the map state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;
using Unity.VisualScripting;

public class Combat_Handler : MonoBehaviour
{

    /// <summary>
    /// Index into pickedBosses of the current boss; this class only ever increments it, and
    /// StartBossBattle starts the boss at this index.
    /// </summary>
    int bossIndex;
    public bool isFighting;
    public bool isBossBattle;
    /// <summary>
    /// Each action sets this true, and Update recomputes it every frame from whether either
    /// dialogue container is shown.
    /// </summary>
    public bool inDialogue;
    /// <summary>
    /// Map pose saved by SetGameState and restored when a battle ends.
    /// </summary>
    private Quaternion playerRotation;
    private Vector3 playerPosition;
    private MovePlayer movePlayer;
    private Animator playerAnimator;
    public GameObject transition;
    public GameObject panel;
    private Animator transitionAnimator;
    private UI_Manager setEnemy;
    private Player_Stats playerStats;
    /// <summary>
    /// Set by the first Awake; any later instance destroys its GameObject.
    /// </summary>
    public static Combat_Handler Instance;
    public GameObject combatUI;
    public GameObject mainCamera;
    public GameObject combatCamera;
    public GameObject angelBossModel;
    public GameObject demonBossModel;
    public Transform bossCameraPosition;
    public GameObject enemySpot;
    public GameObject playerObject;
    public RuntimeAnimatorController combatAnimator;
    public RuntimeAnimatorController mapAnimator;
    public Enemy[] enemy;
    /// <summary>
    /// The boss chain passed to StartBossBattle, which EndBattle steps through after each boss win.
    /// </summary>
    private Enemy[] pickedBosses;
    /// <summary>
    /// Scales experience: monster level squared times this value.
    /// </summary>
    public float coefficient = 10f;
    /// <summary>
    /// Encounter cooldown in seconds; Update counts it down and rolls only at 0 or below. Start
    /// sets 6, a failed roll 1 and a finished battle 5.
    /// </summary>
    public float timer = 1f;
    public Player player;
    public GameObject[] bossTrigger;
    // Start is called before the first frame update
    void Start()
    {
        timer = 6f;
        // The Animator that plays the transition sits on panel, while transition is the object
        // that gets shown and hidden.
        transitionAnimator = panel.GetComponent<Animator>();
        playerStats = playerObject.GetComponent<Player_Stats>();
        setEnemy = combatUI.GetComponent<UI_Manager>();
        movePlayer = playerObject.GetComponent<MovePlayer>();
        playerAnimator = playerObject.GetComponent<Animator>();

        // Refills HP and MP of every enemy asset, since combat writes damage straight into these
        // assets.
        foreach (var opponente in enemy)
        {
            ResetOpponentStats(opponente);
        }


    }

    // Update is called once per frame
    void Update()
    {
        // On a failed roll timer becomes 1, so a walking player gets about one roll per second. On
        // success, SetGameState sets isFighting before the first await, so the next frame does not
        // roll again.
        if (movePlayer.isMoving && !isFighting && timer <= 0f && !inDialogue)
        {
            TryStartCombat();
        }

        if (timer > 0f)
            timer -= Time.deltaTime;

        // The skill list is hidden while any dialogue is up, so no attack can be chosen
        // mid-message.
        if (inDialogue)
        {
            setEnemy.skillListUI.SetActive(false);
        }
        else setEnemy.skillListUI.SetActive(true);


        // This runs after the checks above, so those checks see the previous frame's value.
        if (!setEnemy.playerDialogueContainer.activeInHierarchy && !setEnemy.enemyDialogueContainer.activeInHierarchy)
        {
            inDialogue = false;
        }
        else inDialogue = true;

        // Confirm keys close whichever dialogue is open, checking the player's dialogue first.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Space))
        {
            if (setEnemy.playerDialogueContainer.activeInHierarchy)
            {
                this.StartCoroutine(setEnemy.HideDialogue(player.playerName));
            }
            else if (setEnemy.enemyDialogueContainer.activeInHierarchy)
            {
                this.StartCoroutine(setEnemy.HideDialogue(setEnemy.enemyObject.enemyName));
            }
        }

        // EndBattle does nothing unless one side's HP is at 0 or below.
        if (isFighting && !inDialogue)
        {
            this.StartCoroutine(EndBattle());
        }

        // During boss fights both boss models in the map are hidden every frame.
        if (isBossBattle)
        {
            angelBossModel.SetActive(false);
            demonBossModel.SetActive(false);
        }
    }

    /// <summary>
    /// async void lets Update start the encounter without waiting; the delays in CombateChance
    /// carry on after Update returns.
    /// </summary>
    private async void TryStartCombat()
    {
        await CombateChance();
    }



    /// <summary>
    /// Picks one enemy uniformly and rolls once against its encounterChance. For example, a chance
    /// of 0.3 and a roll of 0.25 start combat with that enemy.
    /// </summary>
    private async Task CombateChance()
    {

        int randomEnemy = Random.Range(0, enemy.Length);
        float successEncounter = Random.Range(0f, 1f);

        if (successEncounter < enemy[randomEnemy].encounterChance)
        {
            setEnemy.enemyObject = enemy[randomEnemy];
            SetGameState();
            // Out plays first, then after 0.5 s In plays as the combat UI appears; the transition
            // object is hidden 0.2 s later.
            transition.SetActive(true);
            transitionAnimator.SetTrigger("Out");
            await Task.Delay(500);
            transitionAnimator.SetTrigger("In");
            combatUI.SetActive(true);
            await Task.Delay(200);
            transition.SetActive(false);
            // The cursor is shown so the skill buttons can be clicked.
            Cursor.visible = true;
        }
        else timer = 1f;
    }
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The faster side acts first, and ties go to the player. The second side acts only if it is
    /// still above 0 HP. For example, player speed 5 against enemy speed 7 gives the enemy the
    /// first turn.
    /// </summary>
    public void StartAttack(Attacks_Objects attack)
    {
        if (player.speed >= setEnemy.enemyObject.speed)
        {
            Debug.Log("turno do player");
            ExecutePlayerAttack(attack);

            if (setEnemy.enemyObject.currentHP > 0)
            {
                Debug.Log("turno do inimigo");
                EnemyAttackAI();
                return;
            }
        }
        else if (player.speed < setEnemy.enemyObject.speed)
        {
            Debug.Log("turno do inimigo");
            EnemyAttackAI();

            if (player.currentHP > 0)
            {
                Debug.Log("turno do player");
                ExecutePlayerAttack(attack);
            }
        }

    }

    public void ExecutePlayerAttack(Attacks_Objects attack)
    {
        // Without enough MP, only a feedback message appears; otherwise the MP is spent after the
        // action.
        if (player.currentMP >= attack.manaCost)
        {

            // Damage = round((round((magPower*mag + strPower*str)*0.4) - def)*0.7). With 10*7+0
            // and def 5: round((28-5)*0.7)=16. A def above the attack gives 0, not a negative.
            var damage = Mathf.Max(0, Mathf.RoundToInt((Mathf.RoundToInt((attack.magPower * player.mag + attack.strPower * player.str) * .4f) - setEnemy.enemyObject.def) * .7f));

            // A heal uses 0.6 of the raw power, ignores def and is capped at maxHP. For example,
            // magPower 10 and mag 7 give round(70*0.6)=42.
            if (attack.attackType.ToLower() == "heal")
            {

              var healing = Mathf.RoundToInt((attack.magPower * player.mag + attack.strPower * player.str) * .6f);
              player.currentHP += healing;
              if(player.currentHP > player.maxHP) player.currentHP = player.maxHP;
              setEnemy.CombatHealDialogue(player.playerName, attack.attackName, healing);
              inDialogue = true;

            }
            else
            {
              // Enemy HP can drop below 0; EndBattle treats 0 or less as defeat.
              setEnemy.enemyObject.currentHP -= damage;
              setEnemy.CombatDamageDialogue(player.playerName, setEnemy.enemyObject.enemyName, attack.attackName, damage);
              inDialogue = true;        
            }
            player.currentMP -= attack.manaCost;
            // Called after both HP and MP have changed so the shown values are current.
            setEnemy.UpdateUI();
        }
        else
        {
            inDialogue = true;
            setEnemy.CombatFeedbackDialogue("Mana insuficiente");
        }
            

    }

    /// <summary>
    /// The enemy heals when it has a heal skill, can pay for it and is at or under 40% HP;
    /// otherwise it uses a random damage skill. In the heal branch, if it cannot pay for the chosen
    /// damage skill, nothing happens and no dialogue opens.
    /// </summary>
    public void EnemyAttackAI()
    {
        bool hasHealAttack = false;
        int healAttackIndex = 0;

        // Used only when the enemy has no heal skill.
        var randomAttack = Random.Range(0, setEnemy.enemyObject.attackList.Length);

        List<int> damageAttackIndices = new List<int>();

        // percorrendo a lista de ataques do inimigo atual para verificar se existe um ataque de cura
        for (int i = 0; i <= setEnemy.enemyObject.attackList.Length - 1; i++)
        {
            if (setEnemy.enemyObject.attackList[i].attackType.ToLower() == "heal")
            {
                // With several heal skills, the last one in the list is kept.
                healAttackIndex = i;
                hasHealAttack = true;
            }
            else
            {
                damageAttackIndices.Add(i);
            }
        }

        // dando preferencia a cura caso a vida do inimigo fique abaixo de 40% do total
        if (hasHealAttack)
        {
            // For example, with maxHP 200 it heals only at currentHP 80 or less.
            if (setEnemy.enemyObject.currentMP >= setEnemy.enemyObject.attackList[healAttackIndex].manaCost && setEnemy.enemyObject.currentHP <= setEnemy.enemyObject.maxHP * .4f)
            {
                var healing = Mathf.RoundToInt((setEnemy.enemyObject.attackList[healAttackIndex].magPower * setEnemy.enemyObject.mag + setEnemy.enemyObject.attackList[healAttackIndex].strPower * setEnemy.enemyObject.str) * .6f);

                setEnemy.enemyObject.currentHP += healing;
                if (setEnemy.enemyObject.currentHP > setEnemy.enemyObject.maxHP) setEnemy.enemyObject.currentHP = setEnemy.enemyObject.maxHP;
                setEnemy.enemyObject.currentMP -= setEnemy.enemyObject.attackList[healAttackIndex].manaCost;

                inDialogue = true;
                setEnemy.CombatHealDialogue(setEnemy.enemyObject.enemyName, setEnemy.enemyObject.attackList[healAttackIndex].attackName, healing);
            }
            else
            // escolhendo um ataque de dano caso o inimigo esteja com vida acima de 40%
            {
                var randomDamageAttack = Random.Range(0, damageAttackIndices.Count);
                // Maps the roll to a position in attackList; the mapping is skipped when the list
                // is empty.
                if (damageAttackIndices.Count > 0) randomDamageAttack = damageAttackIndices[randomDamageAttack];

                if (setEnemy.enemyObject.currentMP >= setEnemy.enemyObject.attackList[randomDamageAttack].manaCost)
                {
                    // In this branch raw power is scaled by 0.4. For example, strPower 10, str 6
                    // and player def 7 give round(60*0.4)=24, then round((24-7)*0.7)=12.
                    var damage = Mathf.RoundToInt((setEnemy.enemyObject.attackList[randomDamageAttack].magPower * setEnemy.enemyObject.mag + setEnemy.enemyObject.attackList[randomDamageAttack].strPower * setEnemy.enemyObject.str) * .4f);

                    setEnemy.enemyObject.currentMP -= setEnemy.enemyObject.attackList[randomDamageAttack].manaCost;

                    // The player's def is taken off, never below 0, and the dialogue shows the HP lost.
                    damage = Mathf.Max(0, Mathf.RoundToInt((damage - player.def) * .7f));
                    player.currentHP -= damage;

                    setEnemy.CombatDamageDialogue(setEnemy.enemyObject.enemyName, player.playerName, setEnemy.enemyObject.attackList[randomDamageAttack].attackName, damage);
                    inDialogue = true;
                }
            }
        }
        else
        {
            if (setEnemy.enemyObject.currentMP >= setEnemy.enemyObject.attackList[randomAttack].manaCost)
            {
                // Enemies without a heal skill scale raw power by 0.6. For example, strPower 10,
                // str 6 and def 7 give 36, then round(29*0.7)=20.
                var damage = Mathf.RoundToInt((setEnemy.enemyObject.attackList[randomAttack].magPower * setEnemy.enemyObject.mag + setEnemy.enemyObject.attackList[randomAttack].strPower * setEnemy.enemyObject.str) * .6f);

                setEnemy.enemyObject.currentMP -= setEnemy.enemyObject.attackList[randomAttack].manaCost;

                damage = Mathf.Max(0, Mathf.RoundToInt((damage - player.def) * .7f));
                player.currentHP -= damage;

                inDialogue = true;
                setEnemy.CombatDamageDialogue(setEnemy.enemyObject.enemyName, player.playerName, setEnemy.enemyObject.attackList[randomAttack].attackName, damage);

            }
            else
            {
                inDialogue = true;
                setEnemy.CombatFeedbackDialogue("Mana insuficiente.");
            }

            // Player HP is floored at 0 here.
            if (player.currentHP <= 0) player.currentHP = 0;
        }

    }

    /// <summary>
    /// Refills the asset's HP and MP to their maximums.
    /// </summary>
    public void ResetOpponentStats(Enemy enemy)
    {
        enemy.currentHP = enemy.maxHP;
        enemy.currentMP = enemy.maxMP;
    }

    /// <summary>
    /// Experience is awarded for a kill, and the next boss in a chain is set up at once. After a
    /// confirm key the map state returns, unless a boss battle is still on.
    /// </summary>
    public IEnumerator EndBattle()
    {
        if (setEnemy.enemyObject.currentHP <= 0 || player.currentHP <= 0)
        {
            // A defeat loads the game-over scene, the last scene of the build.
            if (player.currentHP <= 0) SceneManager.LoadScene(SceneManager.sceneCountInBuildSettings - 1);
            // Scene loading takes effect later, so these lines still run in this frame.
            if (setEnemy.enemyObject.currentHP <= 0)
            {
                // HandleExpGain is called twice with the same levels, so the shown amount matches
                // the amount added.
                setEnemy.ExpGainText(player.playerName, HandleExpGain(player.playerLvl, setEnemy.enemyObject.enemyLvl));
                player.playerCurrentExp += HandleExpGain(player.playerLvl, setEnemy.enemyObject.enemyLvl);

                if (isBossBattle)
                {
                    bossIndex++;

                    if (bossIndex < pickedBosses.Length)
                    {
                        // The next boss is set up right away, before the confirm key below is
                        // pressed.
                        StartBossBattle(pickedBosses);
                    }
                    else
                    {
                        isBossBattle = false;
                        // After the last boss, isBossBattle is false, so the map restore below
                        // runs.
                        movePlayer.enabled = true;
                    }
                }
            }

            if (player.playerCurrentExp >= player.playerMaxExp)
            {
                playerStats.PlayerLvlUP();
            }

            // Waits for the same confirm keys that Update uses to close dialogues.
            yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Space));
            inDialogue = false;

            if (!isBossBattle && !inDialogue)
            {
                isFighting = false;
                playerObject.transform.position = playerPosition;
                playerObject.transform.rotation = playerRotation;
                movePlayer.enabled = true;
                mainCamera.SetActive(true);
                combatUI.SetActive(false);
                enemySpot.SetActive(false);
                setEnemy.DestroyObject();

                playerAnimator.runtimeAnimatorController = mapAnimator;

                // The asset is refilled before enemyObject is cleared, ready for the next
                // encounter.
                ResetOpponentStats(setEnemy.enemyObject);
                setEnemy.enemyObject = null;
                // Gives 5 seconds before the next encounter roll.
                timer = 5f;
            }
        }
    }

    /// <summary>
    /// Experience is level² × coefficient × modifier, truncated to int. A player 3 or more levels
    /// above gets 0.2, one 3 or more below gets 0.8, otherwise 1. For example, monster level 4 and
    /// coefficient 10 give 160 at player level 2 and 32 at player level 7.
    /// </summary>
    public int HandleExpGain(int playerLevel, int monsterLevel)
    {

        int levelDifference = playerLevel - monsterLevel;


        float expModifier = 1f;

        if (levelDifference >= 3)
        {
            expModifier = 0.2f;
        }
        else if (levelDifference <= -3)
        {

            expModifier = 0.8f;
        }


        int experienceForMonster = (int)(Mathf.Pow(monsterLevel, 2f) * coefficient * expModifier);

        return experienceForMonster;
    }

    /// <summary>
    /// Puts the player into combat mode: saves position and rotation, stops movement, swaps the
    /// animator and cameras.
    /// </summary>
    private void SetGameState()
    {
        playerPosition = playerObject.transform.position;
        playerRotation = playerObject.transform.rotation;
        isFighting = true;
        movePlayer.enabled = false;

        playerAnimator.runtimeAnimatorController = combatAnimator;

        mainCamera.SetActive(false);
        enemySpot.SetActive(true);
        // Also cleared so Update's encounter check sees no movement.
        movePlayer.isMoving = false;
        setEnemy.SetNewBattleUiText();
    }

    /// <summary>
    /// Stores the chain, refills every boss in it and, if bossIndex is still inside the chain,
    /// enters combat with that boss under the boss camera. EndBattle calls this again after each
    /// boss win, so each call refills the whole chain.
    /// </summary>
    public void StartBossBattle(Enemy[] bosses)
    {

        pickedBosses = bosses;

        foreach (var opponente in bosses)
        {
            ResetOpponentStats(opponente);
        }

        // Once the chain is over, bossIndex equals the length and nothing starts.
        if (bossIndex < bosses.Length)
        {
            Debug.Log(bosses[bossIndex]);
            setEnemy.enemyObject = bosses[bossIndex];
            isBossBattle = true;
            Debug.Log(setEnemy);
            SetGameState();
            // The Camera_Position under the combat UI now follows bossCameraPosition, and the
            // combat camera is pitched -19 degrees on X.
            combatUI.GetComponentInChildren<Camera_Position>().CameraPosition = bossCameraPosition;
            combatCamera.GetComponent<Transform>().rotation = Quaternion.Euler(-19f, 0, 0);

            setEnemy.SetNewBattleUiText();
            combatUI.SetActive(true);
            Debug.Log("Iniciando batalha contra o chefe: " + bosses[bossIndex].name);
        }
    }
}
