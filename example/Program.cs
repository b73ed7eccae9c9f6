// The host's part, as Unity plays it: the game's assets, the four scenes built in code with the
// scripts of src/ on them, and frames run from typed input (see README). No game rule lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    public static Player player;
    /// <summary>
    /// The five foes and five dialogues are built once per Start and reused by every scene load, so
    /// changes made to them during play carry from one scene to the next until Start runs again.
    /// </summary>
    public static Enemy slime, wolf, angel, demon, king;
    static DialogueObject intro, talk, law, chaos, neutral;
    // What the tests look at in the open scene.
    public static Combat_Handler combat;
    public static Dialogue_Handler dialogue;
    public static Camera_Handler mainCamera;

    /// <summary>
    /// Start loads scene 0, then each line of standard input runs as one command until
    /// Application.Quit sets Host.quit or the input ends.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>New assets, the four scenes registered, scene 0 loaded.</summary>
    public static void Start()
    {
        // Only the name and the three skills are set here; level, HP, MP and the other stats stay
        // 0 until other code fills them in.
        player = ScriptableObject.CreateInstance<Player>();
        player.name = player.playerName = "Ayla";
        // Skill takes name, type, strength power, magic power and mana cost, so Raio hits with
        // magic 12 for 30 mana, and UI_Manager shows its power as 0 + 12 = 12.
        player.attackList = new[] { Skill("Golpe", "fisico", 10, 0, 0), Skill("Raio", "magia", 0, 12, 30), Skill("Cura", "heal", 0, 10, 40) };
        // Foe takes name, level, HP, MP, str, mag, def, speed, encounterChance and skills: the
        // slime is level 1 with 40 HP, no MP and chance 0.5, while the three bosses get chance 0.
        slime = Foe("Slime", 1, 40, 0, 5, 0, 5, 3, .5f, Skill("Investida", "fisico", 6, 0, 0));
        wolf = Foe("Lobo", 3, 120, 30, 9, 3, 6, 8, .7f, Skill("Mordida", "fisico", 6, 0, 0), Skill("Uivo", "heal", 0, 5, 15));
        angel = Foe("Anjo", 4, 60, 20, 6, 8, 6, 4, 0, Skill("Luz", "magia", 0, 6, 10));
        demon = Foe("Demonio", 4, 70, 0, 8, 0, 5, 6, 0, Skill("Garra", "fisico", 7, 0, 0));
        king = Foe("Rei Caido", 5, 80, 20, 8, 6, 6, 5, 0, Skill("Espada", "fisico", 7, 0, 0), Skill("Sombra", "heal", 0, 5, 10));
        intro = Lines("", "Há muito tempo, o reino vivia em paz.", "Anjos e demônios guardavam a fronteira.",
            "Um dia, o rei caiu.", "A fronteira se rompeu.", "Monstros tomaram os campos.", "As aldeias se esconderam.",
            "Ayla pegou a espada do pai.", "E deixou sua casa.", "O céu escureceu.", "O chão tremeu.",
            "Uma voz chamou seu nome.", "Era o começo da jornada.", "Vá, Ayla!");
        talk = Lines("Sábio", "Você chegou, Ayla.", "O reino precisa escolher um caminho.", "Lei, caos ou equilíbrio?");
        law = Lines("Sábio", "A lei exige ordem.", "Enfrente o anjo e o rei caído.");
        chaos = Lines("Sábio", "O caos exige força.", "Enfrente o demônio e o rei caído.");
        neutral = Lines("Sábio", "O equilíbrio exige coragem.", "Enfrente o anjo e o demônio.");
        // The list is cleared first so a repeated Start replaces the scenes instead of appending;
        // the order fixes the build indexes that LoadScene uses: 0 menu, 1 intro, 2 map, 3 game
        // over.
        Host.scenes.Clear();
        Host.scenes.AddRange(new Action[] { MainMenu, Intro, Map, GameOver });
        Host.Start();
    }

    /// <summary>One typed command: press KEY..., click NAME, walk N, mouse X Y or wait N.</summary>
    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # run no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Word i read as a number in the invariant culture, or 1 when it is missing or unparsable;
        // the walk loop compares against it on each pass, so "walk 2.5" runs frames 0, 1 and 2,
        // three in all.
        float Number(int i) => words.Length > i && float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 1;
        // Each word after the command becomes a KeyCode, case ignored, or null when it names none.
        var keys = words.Skip(1).Select(w => Enum.TryParse(w, true, out KeyCode key) ? key : (KeyCode?)null).ToArray();
        switch (words[0])
        {
            // A press with any word that is not a key falls to the default error; a bare press has
            // no words, passes All, and runs one frame with no key.
            case "press" when keys.All(k => k != null):
                Host.Frame(keys.Select(k => k.Value).ToArray());
                break;
            // A click with no name, or with more than one word after it, is reported as unknown.
            case "click" when words.Length == 2:
                Host.Frame(click: words[1]);
                break;
            case "walk":
            case "wait":
                // Walk holds Vertical at 1 and wait holds it at 0, one frame per count, stopping
                // early once a frame sets Host.quit.
                for (int i = 0; i < Number(1) && !Host.quit; i++)
                    Host.Frame(axes: new Dictionary<string, float> { ["Vertical"] = words[0] == "walk" ? 1 : 0 });
                break;
            case "mouse":
                // Both axes last one frame only; a missing value is 1, not 0, so "mouse 5" also
                // sets Mouse Y to 1.
                Host.Frame(axes: new Dictionary<string, float> { ["Mouse X"] = Number(1), ["Mouse Y"] = Number(2) });
                break;
            default:
                // Errors go to standard error, while scene numbers and on-screen texts go to
                // standard output.
                Console.Error.WriteLine($"comando desconhecido: {line}");
                break;
        }
    }

    /// <summary>
    /// Only newPlayer is set on the title menu; the pause-menu fields of Menu_Controller stay unset
    /// in this scene.
    /// </summary>
    static void MainMenu()
    {
        var menu = Make("Menu").AddComponent<Menu_Controller>();
        menu.newPlayer = player;
        Button("NewGame", menu.gameObject, menu.NewGame);
        Button("Next", menu.gameObject, menu.NextScene);
        Button("Quit", menu.gameObject, menu.QuitGame);
    }

    static void Intro()
    {
        var handler = Make("Intro").AddComponent<Dialogue_Handler>();
        handler.introDialogue = intro;
        // Nine sprites, Imagem1 to Imagem9, for an intro of thirteen lines.
        handler.images = Enumerable.Range(1, 9).Select(i => new Sprite { name = $"Imagem{i}" }).ToArray();
        handler.textBox = Text("IntroText", handler.gameObject);
        handler.imageContainer = Make("Image", handler.gameObject).AddComponent<Image>();
        dialogue = handler;
    }

    static void Map()
    {
        var world = Make("World");
        var playerObject = Make("Player", world);
        var move = playerObject.AddComponent<MovePlayer>();
        playerObject.AddComponent<Player_Stats>().player = player;
        playerObject.AddComponent<Animator>();
        // On an active object the host calls Awake inside AddComponent, so any Awake of
        // Combat_Handler runs before the fields below are assigned; its Start comes on the next
        // frame, after all of them.
        combat = playerObject.AddComponent<Combat_Handler>();
        combat.playerObject = playerObject;
        combat.player = player;
        // Only slime and wolf go to combat.enemy; angel, demon and king reach combat through the
        // boss models and the route arrays below.
        combat.enemy = new[] { slime, wolf };
        combat.combatAnimator = new RuntimeAnimatorController { name = "Combate" };
        combat.mapAnimator = new RuntimeAnimatorController { name = "Mapa" };

        mainCamera = Make("MainCamera", world).AddComponent<Camera_Handler>();
        mainCamera.player = playerObject.transform;
        mainCamera.sensX = mainCamera.sensY = 60;
        mainCamera.cameraOffset = new Vector3(0, 2, -4);
        // One Orientation transform, a child of the camera object, is shared by the camera and
        // MovePlayer, so walking follows whichever way Camera_Handler turns it.
        mainCamera.CameraOrientation = move.orientation = Make("Orientation", mainCamera.gameObject).transform;
        combat.mainCamera = mainCamera.gameObject;

        combat.panel = Make("Panel", world);
        combat.panel.AddComponent<Animator>();
        combat.panel.AddComponent<TransitionController>();
        // Objects made inactive are neither awoken nor updated until SetActive(true) is called on
        // them.
        combat.transition = Make("Transition", combat.panel, false);
        combat.enemySpot = Make("EnemySpot", world, false);
        var combatCameraSpot = Make("CombatCameraSpot", world);
        combat.bossCameraPosition = Make("BossCameraPosition", world).transform;
        combatCameraSpot.transform.position = new Vector3(0, 1, -3);
        combat.bossCameraPosition.position = new Vector3(0, 3, -6);
        combat.angelBossModel = BossModel("AngelBoss", world, angel);
        combat.demonBossModel = BossModel("DemonBoss", world, demon);
        // Each foe's enemyPrefab is an inactive placeholder named after the foe, which UI_Manager
        // clones under EnemySpot for each battle.
        foreach (var foe in new[] { slime, wolf, angel, demon, king }) foe.enemyPrefab = Make(foe.enemyName, world, false);

        // The battle UI starts hidden, so UI_Manager's Start, which fills the skill buttons, waits
        // until the UI is first shown.
        combat.combatUI = Make("CombatUI", world, false);
        combat.combatUI.AddComponent<Camera_Position>().CameraPosition = combatCameraSpot.transform;
        combat.combatCamera = Make("CombatCamera", combat.combatUI);
        var ui = combat.combatUI.AddComponent<UI_Manager>();
        ui.player = player;
        ui.enemySpot = combat.enemySpot.transform;
        ui.skillListUI = Make("SkillList", combat.combatUI);
        // Three buttons for the player's three skills; UI_Manager.Start reads attackList at each
        // button's index, so there must be at least as many skills as buttons.
        ui.skillButtons = Enumerable.Range(1, 3).Select(i => SkillButton($"Skill{i}", ui.skillListUI)).ToArray();
        // Both dialogue boxes stay hidden until UI_Manager.ShowDialogue activates one of them.
        ui.playerDialogueContainer = Make("PlayerDialogue", combat.combatUI, false);
        ui.playerDialogueText = Text("PlayerLine", ui.playerDialogueContainer);
        ui.enemyDialogueContainer = Make("EnemyDialogue", combat.combatUI, false);
        ui.enemyDialogueText = Text("EnemyLine", ui.enemyDialogueContainer);
        ui.enemyNameText = Text("EnemyName", combat.combatUI);
        ui.enemyStatusText = Text("EnemyStatus", combat.combatUI);
        ui.playerStatusText = Text("PlayerStatus", combat.combatUI);

        // From here on the static dialogue field names the map's handler instead of the intro's.
        dialogue = Make("Dialogue", world).AddComponent<Dialogue_Handler>();
        dialogue.combat = combat;
        dialogue.move = move;
        dialogue.dialogueObject = talk;
        dialogue.lawDialogue = law;
        dialogue.chaosDialogue = chaos;
        dialogue.neutralDialogue = neutral;
        // The routes pair the bosses as their lines say: law gets angel and king, chaos gets demon
        // and king, neutral gets angel and demon.
        dialogue.bossLawRoute = new[] { angel, king };
        dialogue.bossChaosRoute = new[] { demon, king };
        dialogue.bossNeutralRoute = new[] { angel, demon };
        dialogue.canvas = Make("DialogueCanvas", dialogue.gameObject, false);
        dialogue.textContainer = Make("TextBox", dialogue.canvas);
        dialogue.textBox = Text("Talk", dialogue.textContainer);
        // The route buttons sit under two inactive objects, so a click on Law, Chaos or Neutral
        // only reports an inactive button until both the canvas and Routes are shown.
        dialogue.buttons = Make("Routes", dialogue.canvas, false);
        Button("Law", dialogue.buttons, dialogue.LawRoute);
        Button("Chaos", dialogue.buttons, dialogue.ChaosRoute);
        Button("Neutral", dialogue.buttons, dialogue.NeutralRoute);
        // Talk also names the text inside TextBox, but Host.Click takes the first object of that
        // name that has a Button, which is this one.
        Button("Talk", dialogue.gameObject, dialogue.TriggerText);

        PauseMenu(playerObject, world);
    }

    static void GameOver()
    {
        var world = Make("World");
        Text("GameOver", world).SetText("Fim de jogo. Aperte qualquer tecla.");
        // Menu_Controller reads isFighting from a Combat_Handler on its player object.
        var playerObject = Make("Player", world);
        // Disabled, so the host never calls its Start or Update.
        playerObject.AddComponent<Combat_Handler>().enabled = false;
        PauseMenu(playerObject, world);
    }

    // The pause menu of scenes 2 and 3.
    static void PauseMenu(GameObject playerObject, GameObject world)
    {
        var menu = Make("Menu").AddComponent<Menu_Controller>();
        // The same Player asset goes to both playerObj and newPlayer, while player gets the
        // scene's player object.
        menu.playerObj = menu.newPlayer = player;
        menu.player = playerObject;
        menu.gameScene = world;
        menu.PauseMenuUI = Make("PauseMenu", menu.gameObject, false);
        // Twelve texts under the hidden pause panel, in the order the tuples below read them
        // (texts[0] is Nome, texts[11] is Vel), so the name list and the tuples must change
        // together.
        var texts = "Nome Nivel Exp ExpMax HP HPMax MP MPMax For Mag Def Vel".Split(' ').Select(n => Text(n, menu.PauseMenuUI)).ToArray();
        (menu.playerName, menu.playerLvl, menu.playerCurExp, menu.playerMaxExp) = (texts[0], texts[1], texts[2], texts[3]);
        (menu.currentPlayerHP, menu.maxPlayerHP, menu.currentPlayerMP, menu.maxPlayerMP) = (texts[4], texts[5], texts[6], texts[7]);
        (menu.playerStr, menu.playerMag, menu.playerDef, menu.playerSpd) = (texts[8], texts[9], texts[10], texts[11]);
        // Continue sits inside the pause panel, so it can be clicked only while the panel is
        // active.
        Button("Continue", menu.PauseMenuUI, menu.ContinueGame);
    }

    static GameObject BossModel(string name, GameObject parent, Enemy boss)
    {
        var model = Make(name, parent);
        // Enemies_Status is awoken as it is added, so its Awake runs before enemyData is set.
        model.AddComponent<Enemies_Status>().enemyData = boss;
        return model;
    }

    static Button_Behaviour SkillButton(string name, GameObject parent)
    {
        var button = Make(name, parent);
        button.AddComponent<Button>();
        var behaviour = button.AddComponent<Button_Behaviour>();
        behaviour.btnSkillName = Text($"{name}Name", button);
        behaviour.btnSkillPwr = Text($"{name}Power", button);
        behaviour.btnSkillCost = Text($"{name}Cost", button);
        return behaviour;
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        // When SetActive wakes the object it has no behaviours yet, so the early wake finds
        // nothing to run; behaviours added later under an inactive parent wait until that parent
        // is shown.
        var obj = new GameObject(name);
        obj.SetActive(active);
        if (parent != null) obj.transform.parent = parent.transform;
        return obj;
    }

    static TMP_Text Text(string name, GameObject parent) => Make(name, parent).AddComponent<TMP_Text>();

    static void Button(string name, GameObject parent, Action onClick) => Make(name, parent).AddComponent<Button>().onClick.AddListener(onClick);

    static Attacks_Objects Skill(string name, string type, int str, int mag, int mana)
    {
        var skill = ScriptableObject.CreateInstance<Attacks_Objects>();
        (skill.name, skill.attackName, skill.attackType, skill.strPower, skill.magPower, skill.manaCost) = (name, name, type, str, mag, mana);
        return skill;
    }

    static Enemy Foe(string name, int lvl, int hp, int mp, int str, int mag, int def, int speed, float chance, params Attacks_Objects[] skills)
    {
        var foe = ScriptableObject.CreateInstance<Enemy>();
        (foe.name, foe.enemyName, foe.enemyLvl, foe.maxHP, foe.currentHP, foe.maxMP, foe.currentMP) = (name, name, lvl, hp, hp, mp, mp);
        (foe.str, foe.mag, foe.def, foe.speed, foe.encounterChance, foe.attackList) = (str, mag, def, speed, chance, skills);
        return foe;
    }

    static DialogueObject Lines(string speaker, params string[] lines)
    {
        var dialogue = ScriptableObject.CreateInstance<DialogueObject>();
        // Every line takes the same speaker.
        dialogue.dialogue = lines.Select(l => new DialogueLine { characterName = speaker, dialogueText = l }).ToArray();
        return dialogue;
    }
}
