/*
 * Handles the pause menu and game-over screen, and starts a new game. Outside build scene 0,
 * Escape fills the stats panel from the Player asset and toggles pause through the time scale. The
 * cursor shows while paused or in combat. NewGame loads scene 1 and resets the Player asset to
 * starting stats. In build scene 3, any key returns to scene 0.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;

public class Menu_Controller : MonoBehaviour
{
    public Player playerObj;

    public TMP_Text playerName;
    public TMP_Text playerLvl;
    public TMP_Text playerCurExp;
    public TMP_Text playerMaxExp;
    public TMP_Text currentPlayerHP;
    public TMP_Text maxPlayerHP;
    public TMP_Text currentPlayerMP;
    public TMP_Text maxPlayerMP;
    public TMP_Text playerStr;
    public TMP_Text playerMag;
    public TMP_Text playerDef;
    public TMP_Text playerSpd;

    public GameObject PauseMenuUI;
    public GameObject gameScene;
    /// <summary>
    /// Update reads Combat_Handler from this object every frame to decide the cursor.
    /// </summary>
    public GameObject player;
    public Player newPlayer;

    bool isPaused;

    void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            // In scene 2 the player starts at this fixed spot.
            player.transform.position = new Vector3(0, .55f, 1);
        }
    }
    void Update()
    {

        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Stats are copied before the toggle, so they are current whenever the menu opens.
                SetPlayerStatsInMenu();
                if (!isPaused) Pause();
                else ContinueGame();

            }

            if (isPaused || player.GetComponent<Combat_Handler>().isFighting || player.GetComponent<Combat_Handler>().isBossBattle)
            {
                Cursor.visible = true;
            }
            else
            {
                Cursor.visible = false;
            }

        }

        if (SceneManager.GetActiveScene().buildIndex == 3)
        {
            if (Input.anyKeyDown)
            {
                // Escape here also pauses, so time runs again before the menu loads.
                Time.timeScale = 1f;
                SceneManager.LoadScene(0);
            }

        }


    }

    public void NewGame()
    {
        // Scene loading takes effect after this frame, so the resets below still run first.
        SceneManager.LoadScene(1);
        newPlayer.playerLvl = 1;
        newPlayer.playerCurrentExp = 0;
        newPlayer.playerMaxExp = 100;
        newPlayer.str = 7;
        newPlayer.mag = 7;
        newPlayer.def = 7;
        newPlayer.speed = 5;
        // Max HP and MP come from str and mag: 350 + 7*5 = 385 HP and 250 + 7*5 = 285 MP.
        newPlayer.maxHP = 350 + newPlayer.str * 5;
        newPlayer.maxMP = 250 + newPlayer.mag * 5;
        newPlayer.currentHP = newPlayer.maxHP;
        newPlayer.currentMP = newPlayer.maxMP;
    }
    public void NextScene()
    {
        // Loads the scene that follows the current one in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void ContinueGame()
    {
        PauseMenuUI.SetActive(false);
        gameScene.SetActive(true);
        Time.timeScale = 1f;
        isPaused = false;
    }

    public void Pause()
    {
        PauseMenuUI.SetActive(true);
        gameScene.SetActive(false);
        // A time scale of 0 also stops movement and timers that use Time.deltaTime while paused.
        Time.timeScale = 0f;
        isPaused = true;
    }
    void SetPlayerStatsInMenu()
    {
        playerName.SetText(playerObj.playerName);
        playerLvl.SetText(playerObj.playerLvl.ToString());
        playerCurExp.SetText(playerObj.playerCurrentExp.ToString());
        playerMaxExp.SetText(playerObj.playerMaxExp.ToString());
        currentPlayerHP.SetText(playerObj.currentHP.ToString());
        maxPlayerHP.SetText(playerObj.maxHP.ToString());
        currentPlayerMP.SetText(playerObj.currentMP.ToString());
        maxPlayerMP.SetText(playerObj.maxMP.ToString());
        playerStr.SetText(playerObj.str.ToString());
        playerMag.SetText(playerObj.mag.ToString());
        playerDef.SetText(playerObj.def.ToString());
        playerSpd.SetText(playerObj.speed.ToString());
    }

    public void QuitGame()
    {
        Application.Quit();
    }


}
