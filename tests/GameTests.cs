/*
 * Drives the game through Game.Start and Game.Run with typed command lines (click, press, walk,
 * wait, mouse) and checks scene indexes, component state and the text printed to the console. The
 * constructor sends Console output into a StringWriter before Game.Start, so each test can search
 * the whole transcript or match its end. The helpers stack: ToMap starts a new game and skips the
 * intro, Encounter then forces a certain battle, and WaitForTransition runs frames until the
 * battle transition is over. All game objects are reached through static members of Game, so the
 * assembly attribute stops tests from running in parallel on that shared state.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes with typed commands, as a user would.
public class GameTests
{
    /// <summary>
    /// Grows for the whole test; Count and every Contains or EndsWith check read its full text, so
    /// earlier output can satisfy a later Contains.
    /// </summary>
    readonly StringWriter screen = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test; capture is set
    /// first so that anything Game.Start prints is recorded too.
    /// </summary>
    public GameTests()
    {
        System.Console.SetOut(screen);
        Game.Start();
    }

    static void Play(params string[] lines)
    {
        // Lines run in order, so each one sees the state the earlier ones left.
        foreach (var line in lines) Game.Run(line);
    }

    static string[] Repeat(int times, string line) => Enumerable.Repeat(line, times).ToArray();

    /// <summary>
    /// The tests expect 1 after NewGame, 2 after the intro, 3 after a defeat and 0 after leaving
    /// game over.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Looked up on each use, so these getters follow whatever objects Game.combat holds at that
    /// moment.
    /// </summary>
    static MovePlayer Move => Game.combat.GetComponent<MovePlayer>();
    static UI_Manager Ui => Game.combat.combatUI.GetComponent<UI_Manager>();
    /// <summary>
    /// Regex.Escape makes text match literally, so dots or brackets in it are not read as patterns;
    /// non-overlapping matches are counted.
    /// </summary>
    int Count(string text) => Regex.Matches(screen.ToString(), Regex.Escape(text)).Count;

    /// <summary>
    /// Positions after several frames are floats, so each axis is compared only to 2 decimal
    /// places.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 2);
        Assert.Equal(expected.y, actual.y, 2);
        Assert.Equal(expected.z, actual.z, 2);
    }

    // New game and the intro, then one frame on the map.
    static void ToMap()
    {
        Play("click NewGame");
        // 13 presses reach the map: the intro test takes 12 keys to reach the last picture and the
        // 13th changes the scene.
        Play(Repeat(13, "press F"));
        Play("wait 1");
    }

    // Frames until the encounter's transition, timed in real time, is over (at most 10 s).
    static void WaitForTransition()
    {
        // Stops once the transition object goes inactive, or after 600 frames, so a transition
        // that never ends cannot hang the test.
        for (int n = 0; n < 600 && Game.combat.transition.activeSelf; n++) Play("wait 1");
    }

    // A battle against this one enemy, with no grace time and a roll that cannot fail.
    static void Encounter(Enemy foe)
    {
        ToMap();
        // Replaces the enemy list, so this foe is the only one that can be rolled.
        Game.combat.enemy = new[] { foe };
        foe.encounterChance = 1;
        // With no grace time and a chance of 1, the single walk frame below starts the battle.
        Game.combat.timer = 0;
        Play("walk 1");
        WaitForTransition();
    }

    [Fact]
    public void MainMenuButtonsStartLoadAndQuit()
    {
        Play("click NewGame");
        var p = Game.player;
        Assert.Equal(1, Scene);
        // New-game values: level 1 with 0 of 100 exp, 7 in str, mag and def, and speed 5.
        Assert.Equal((1, 0, 100, 7, 7, 7, 5), (p.playerLvl, p.playerCurrentExp, p.playerMaxExp, p.str, p.mag, p.def, p.speed));
        Assert.Equal((385, 385, 285, 285), (p.currentHP, p.maxHP, p.currentMP, p.maxMP));

        // Back at the menu, level 4 survives Next, so continuing keeps the existing player instead
        // of resetting it.
        Game.Start();
        Game.player.playerLvl = 4;
        Play("click Next");
        Assert.Equal((1, 4), (Scene, Game.player.playerLvl));

        Game.Start();
        Play("click Quit");
        Assert.True(Host.quit);
        Assert.EndsWith("quit\n", screen.ToString());
    }

    [Fact]
    public void IntroShowsALinePerKeyChangesPicturesAndLeadsToTheMap()
    {
        Play("click NewGame", "wait 1");
        var intro = Game.dialogue;
        Assert.Contains("[IntroText] Há muito tempo, o reino vivia em paz.", screen.ToString());
        // The first key leaves picture 0 in place, the second shows picture 1, and ten more reach
        // picture 8 while still in scene 1.
        Assert.Same(intro.images[0], intro.imageContainer.sprite);
        Play("press F");
        Assert.Same(intro.images[0], intro.imageContainer.sprite);
        Play("press Return");
        Assert.Same(intro.images[1], intro.imageContainer.sprite);
        Play(Repeat(10, "press Space"));
        Assert.Same(intro.images[8], intro.imageContainer.sprite);
        Assert.Equal(1, Scene);
        Play("press F");
        Assert.EndsWith("[IntroText] Vá, Ayla!\nscene 2\n", screen.ToString());
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void PlayerWalksAlongTheCameraYawAndTheCameraFollows()
    {
        ToMap();
        var body = Game.combat.transform;
        Near(new Vector3(0, .55f, 1), body.position);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // After a 90° yaw, 60 walking frames carry the body from x 0 to x 5 with y and z
        // unchanged, and the camera follows past x 2.
        Play("mouse 90 0", "walk 60");
        Near(new Vector3(5, .55f, 1), body.position);
        Assert.True(Move.isMoving);
        Assert.True(Game.mainCamera.transform.position.x > 2);
        Play("wait 1");
        // isMoving clears on the first frame without walking.
        Assert.False(Move.isMoving);

        // A huge vertical input leaves the camera looking straight up, while the orientation keeps
        // its level forward along +x.
        Play("mouse 0 10000");
        Near(new Vector3(0, 1, 0), Game.mainCamera.transform.forward);
        Near(new Vector3(1, 0, 0), Game.mainCamera.CameraOrientation.forward);
    }

    [Fact]
    public void WalkingPastTheGraceTimeStartsABattle()
    {
        ToMap();
        Game.combat.enemy = new[] { Game.slime };
        Game.slime.encounterChance = 1;
        // The default grace time outlasts 340 walking frames but not 370.
        Play("walk 340");
        Assert.False(Game.combat.isFighting);
        Play("walk 30");
        Assert.True(Game.combat.isFighting);
        // Starting a battle turns off movement and the map camera, shows the enemy spot, swaps in
        // the combat animator and plays the panel's Out trigger.
        Assert.False(Move.enabled);
        Assert.False(Game.combat.mainCamera.activeSelf);
        Assert.True(Game.combat.enemySpot.activeSelf);
        Assert.Same(Game.combat.combatAnimator, Game.combat.GetComponent<Animator>().runtimeAnimatorController);
        Assert.Contains("[EnemyName] Slime Nv. 1", screen.ToString());
        Assert.Contains("[Panel] trigger Out", screen.ToString());

        WaitForTransition();
        Assert.Contains("[Panel] trigger Out\n[Panel] trigger In", screen.ToString());
        Assert.True(Game.combat.combatUI.activeSelf);
        Assert.False(Game.combat.transition.activeSelf);
        Assert.True(Cursor.visible);
        // A normal battle puts the UI at (0, 1, -3); the boss battle below uses (0, 3, -6).
        Near(new Vector3(0, 1, -3), Game.combat.combatUI.transform.position);
    }

    [Fact]
    public void AFailedRollWaitsOneSecond()
    {
        ToMap();
        Game.combat.enemy = new[] { Game.slime };
        Game.slime.encounterChance = 0;
        Game.combat.timer = 0;
        Play("walk 1");
        Assert.False(Game.combat.isFighting);
        // A failed roll sets the timer to one second, and part of that second has passed within
        // the same frame, hence the range.
        Assert.InRange(Game.combat.timer, .98f, 1f);
    }

    [Fact]
    public void ASkillClickPlaysATurnAndKeysHideTheBoxesOneAtATime()
    {
        Encounter(Game.slime);
        Play("click Skill1");
        // One click plays both sides: slime 40 to 24 from 16 damage, Ayla 385 to 377 from 8.
        Assert.Equal((24, 377), (Game.slime.currentHP, Game.player.currentHP));
        Assert.Contains("[PlayerLine] Ayla usou Golpe e causou 16 de dano em Slime!", screen.ToString());
        Assert.Contains("[EnemyLine] Slime usou Investida e causou 8 de dano em Ayla!", screen.ToString());
        Assert.Contains("[PlayerStatus] Ayla HP 377/385 MP 285/285", screen.ToString());
        Assert.False(Ui.skillListUI.activeSelf);
        // While the skill list is hidden, a click does nothing.
        Play("click Skill1");
        Assert.Equal(24, Game.slime.currentHP);

        // Each F hides one box; the skill list returns only after the enemy box closes and two
        // frames pass.
        Play("press F");
        Assert.False(Ui.playerDialogueContainer.activeSelf);
        Assert.True(Ui.enemyDialogueContainer.activeSelf);
        Play("press F", "wait 2");
        Assert.False(Ui.enemyDialogueContainer.activeSelf);
        Assert.True(Ui.skillListUI.activeSelf);
    }

    [Fact]
    public void TheFasterEnemyActsFirstAndADeadPlayerDoesNotAct()
    {
        Encounter(Game.wolf);
        Game.player.currentHP = 1;
        Play("click Skill1");
        Assert.Contains("turno do inimigo", screen.ToString());
        Assert.DoesNotContain("turno do player", screen.ToString());
        // The wolf acts first and hits for 10, taking Ayla from 1 to -9 HP; she never acts, so the
        // wolf keeps its 120 HP.
        Assert.Equal((120, -9), (Game.wolf.currentHP, Game.player.currentHP));
    }

    [Fact]
    public void ADefenceAboveTheHitTakesNoHP()
    {
        Encounter(Game.slime);
        // With defence 40 on both sides neither loses HP, so damage does not drop below zero.
        Game.slime.def = Game.player.def = 40;
        Play("click Skill1");
        Assert.Equal((40, 385), (Game.slime.currentHP, Game.player.currentHP));
    }

    [Fact]
    public void ShortManaCostsTheTurnAndNoMana()
    {
        Encounter(Game.slime);
        Game.player.currentMP = 29;
        Play("click Skill2");
        Assert.Contains("[PlayerLine] Mana insuficiente", screen.ToString());
        // Slime HP and Ayla's 29 MP are unchanged after the shortfall line.
        Assert.Equal((40, 29), (Game.slime.currentHP, Game.player.currentMP));
    }

    [Fact]
    public void TheEnemyHealsAtOrBelowFortyPercent()
    {
        Encounter(Game.wolf);
        // With the wolf's 120 max HP, 40% is 48: at 49 it bites and then takes 15, ending at 34.
        Game.wolf.currentHP = 49;
        Play("click Skill1", "press F", "press F", "wait 2");
        Assert.Equal(34, Game.wolf.currentHP);
        Assert.Contains("[EnemyLine] Lobo usou Mordida", screen.ToString());

        // At 48 it howls, going up 9 to 57 and then down 15 to 42, with its MP ending at 15.
        Game.wolf.currentHP = 48;
        Play("click Skill1");
        Assert.Contains("[EnemyLine] Lobo usou Uivo e recuperou 9 de HP!", screen.ToString());
        Assert.Equal((42, 15), (Game.wolf.currentHP, Game.wolf.currentMP));
    }

    [Fact]
    public void ExperienceDependsOnTheLevelGap()
    {
        ToMap();
        // The level gap decides the reward: 1 vs 4 gives 128, 4 vs 1 gives 2, 1 vs 3 gives 90.
        Assert.Equal(128, Game.combat.HandleExpGain(1, 4));
        Assert.Equal(2, Game.combat.HandleExpGain(4, 1));
        Assert.Equal(90, Game.combat.HandleExpGain(1, 3));
    }

    [Fact]
    public void AWonBattleGivesExperienceLevelsUpAndReturnsToTheMap()
    {
        Encounter(Game.slime);
        var saved = Game.combat.transform.position;
        Game.combat.transform.position = new Vector3(9, 9, 9);
        // Read before the win so the test can later check the enemy model was destroyed; Unity's
        // == reports destroyed objects as null.
        var model = (GameObject)typeof(UI_Manager).GetField("enemyModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Ui);
        // 95 + 10 = 105 passes the 100 cap: level 2 with 5 left over, cap 150, +2 to str, mag and
        // def, +1 speed, and +10 to HP and MP, refilled.
        Game.player.playerCurrentExp = 95;
        Game.slime.currentHP = 10;
        Play("click Skill1", "press F", "wait 1");
        Assert.Contains("[PlayerLine] Ayla ganhou 10 de experiência!", screen.ToString());
        var p = Game.player;
        Assert.Equal((2, 5, 150, 9, 9, 9, 6), (p.playerLvl, p.playerCurrentExp, p.playerMaxExp, p.str, p.mag, p.def, p.speed));
        Assert.Equal((395, 395, 295, 295), (p.currentHP, p.maxHP, p.currentMP, p.maxMP));
        // The battle stays open until the last line is confirmed.
        Assert.True(Game.combat.isFighting);

        Play("press F");
        Assert.False(Game.combat.isFighting);
        // Leaving the battle puts the body back where it stood when the battle began, undoing the
        // move to (9, 9, 9).
        Near(saved, Game.combat.transform.position);
        Assert.True(Move.enabled);
        Assert.True(Game.combat.mainCamera.activeSelf);
        Assert.False(Game.combat.combatUI.activeSelf);
        Assert.True(model == null);
        // The slime is refilled to 40 HP and the grace timer is set to 5.
        Assert.Equal((40, 5f), (Game.slime.currentHP, Game.combat.timer));
    }

    [Fact]
    public void ADefeatLeadsToGameOverAndAnyKeyToTheMenu()
    {
        Encounter(Game.slime);
        Game.player.currentHP = 1;
        Play("click Skill1", "press F", "press F", "wait 1");
        Assert.Equal(3, Scene);
        // Game over stays in scene 3 across frames until a key is pressed.
        Play("wait 1");
        Assert.Equal(3, Scene);
        Play("press Escape");
        Assert.Equal((0, 1f), (Scene, Time.timeScale));
    }

    // Wins the boss fight at hand with one hit, confirming each line.
    static void BeatBoss()
    {
        // One HP lets a single hit win; the key presses and waits confirm each battle line.
        Ui.enemyObject.currentHP = 1;
        Play("click Skill1", "press F", "wait 1", "press F", "wait 1");
    }

    [Fact]
    public void ARouteEndsInItsBossChainAndThenMovementComesBack()
    {
        ToMap();
        Play("click Talk");
        Assert.False(Move.enabled);
        Assert.Contains("[Talk] Sábio: Você chegou, Ayla.", screen.ToString());
        // Choosing Neutral in the talk leads to the angel-and-demon line and, after it, to the
        // boss battle.
        Play("press F", "press Return", "press F", "click Neutral", "press F");
        Assert.Contains("[Talk] Sábio: Enfrente o anjo e o demônio.", screen.ToString());
        Play("press F", "wait 1");
        Assert.True(Game.combat.isBossBattle);
        Assert.Same(Game.angel, Ui.enemyObject);
        // The angel's map model is hidden while its battle runs.
        Assert.False(Game.combat.angelBossModel.activeSelf);
        Near(new Vector3(0, 3, -6), Game.combat.combatUI.transform.position);

        BeatBoss();
        // Beating the angel goes straight on to the demon without leaving the battle.
        Assert.Same(Game.demon, Ui.enemyObject);
        Assert.True(Game.combat.isFighting);
        BeatBoss();
        Assert.False(Game.combat.isFighting || Game.combat.isBossBattle);
        Assert.True(Move.enabled);
        // 128 exp for the angel and 160 for the demon, each given once, end at level 3 with 38
        // exp.
        Assert.Equal((1, 1), (Count("ganhou 128 de"), Count("ganhou 160 de")));
        Assert.Equal((3, 38), (Game.player.playerLvl, Game.player.playerCurrentExp));

        // Another F and frame start no new fight, and the demon boss line is still printed only
        // once.
        Play("press F", "wait 1");
        Assert.False(Game.combat.isFighting);
        Assert.Equal(1, Count("chefe: Demonio"));
    }

    [Fact]
    public void EscapePausesWithTheStatsAndResumes()
    {
        ToMap();
        // Pausing sets the time scale to 0, hides the player object, shows the cursor and prints
        // each stat.
        Play("press Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Game.combat.gameObject.activeInHierarchy);
        Assert.True(Cursor.visible);
        Assert.Contains("[Nome] Ayla\n[Nivel] 1\n[Exp] 0\n[ExpMax] 100\n[HP] 385\n[HPMax] 385\n[MP] 285\n[MPMax] 285\n[For] 7\n[Mag] 7\n[Def] 7\n[Vel] 5", screen.ToString());
        Play("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Game.combat.gameObject.activeInHierarchy);
        Assert.False(Cursor.visible);
        // Continue also resumes at a time scale of 1.
        Play("press Escape", "click Continue");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void KeysAAndSPlayTheTransition()
    {
        ToMap();
        Play("press A", "press S");
        // A plays the panel's In trigger and S plays its Out.
        Assert.EndsWith("[Panel] trigger In\n[Panel] trigger Out\n", screen.ToString());
    }

    [Fact]
    public void BossModelsRefillTheirBossAtSceneStart()
    {
        Game.angel.currentHP = 1;
        Game.angel.currentMP = 0;
        ToMap();
        // Loading the map refills the angel to 60 HP and 20 MP.
        Assert.Equal((60, 20), (Game.angel.currentHP, Game.angel.currentMP));
    }
}
