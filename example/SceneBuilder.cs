// The scene "Main", built in code as Unity would load it from the scene file: objects, components and their
// serialized fields. Art is blank placeholders; prefabs are made with EngineHost.MakePrefab.
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// Layer indices read by the player setup and by BlockPrefab. They are looked up again on every
    /// Build, so they follow whatever numbers EngineHost.SetLayers gave the named layers;
    /// Host.Start sets those layers before the first scene loads.
    /// </summary>
    static int block, fallBlock, player;
    // The URL shortener's address (`--shortener`); null: the local endpoint's.
    public static string Shortener;

    public static void Build()
    {
        // Build makes every object anew on each load of "Main". Without clearing, each load would
        // append another set of surfaces and inputs to Host's lists.
        Host.Surfaces.Clear();
        Host.Inputs.Clear();
        block = LayerMask.NameToLayer("Block");
        fallBlock = LayerMask.NameToLayer("FallBlock");
        player = LayerMask.NameToLayer("Player");

        // The camera looks straight down on the grid, above the player's start (ProCamera2D keeps that offset).
        GameObject cam = Go("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 25, 5);
        cam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        Add<Camera>(cam).orthographicSize = 6;
        Add<AudioListener>(cam);
        LevelManager lm = Add<LevelManager>(cam);
        // Unity still calls Awake on a disabled MonoBehaviour whose object is active, but Start
        // and Update wait until some script sets enabled to true.
        lm.enabled = false;
        ProCamera2D pro = Add<ProCamera2D>(cam);
        Add<ProCamera2DTransitionsFX>(cam);
        Add<ProCamera2DShake>(cam);
        GameObject invert = Go("Invert Color", cam.transform);
        // Zero scale hides the circle while its object stays active; LevelManager gets this
        // transform as InvertColor further down.
        invert.transform.localScale = Vector3.zero;
        Add<SpriteRenderer>(invert).sprite = Sprite("Circle");

        LevelsHandler levels = Add<LevelsHandler>(Go("Levels"));
        // Levels are appended in BuiltInLevels order, so LevelsList[0] is "Level 1" and
        // LevelsList[9] is "Level 10".
        foreach (string[] l in BuiltInLevels)
            levels.LevelsList.Add(new Level { Label = l[0], Sub = l[1], LevelCode = l[2] });

        // A prefab rather than a scene object; the same GameObject is handed to both MenuUIHandler
        // and LevelManager as InstructionTxt.
        GameObject instruction = Prefab("Instruction Txt");
        Add<TextMesh>(instruction);
        Add<InstructionTxt>(instruction);

        // The player starts inactive: the first Generate wakes it 5 units up, so it lands on the start block.
        GameObject bot = Go("Loop Bot", null, false);
        bot.tag = "Player";
        bot.layer = player;
        // With the capsule's centre at -0.18 and its height at 1.6, its bottom is at 1.48 - 0.18 -
        // 0.8 = 0.5. That is the top face of a centre-pivot block standing at y = 0.
        bot.transform.position = new Vector3(0, 1.48f, 5);
        Add<Rigidbody>(bot).constraints = RigidbodyConstraints.FreezeRotation;
        CapsuleCollider capsule = Add<CapsuleCollider>(bot);
        capsule.center = new Vector3(0, -0.18f, 0);
        capsule.height = 1.6f;
        capsule.radius = 0.3f;
        Add<AudioSource>(bot).clip = Clip("Crash");
        Animator anim = Add<Animator>(bot);
        anim.runtimeAnimatorController = new AnimatorController().State("Win", "Win").State("Falling", "Falling").State("Idle", "Null").State("Run");
        anim.SetBool("Null", true);
        CharacterMoveAI ai = Add<CharacterMoveAI>(bot);
        // Both masks get one bit per ground layer. For example, if Block were layer 8 and
        // FallBlock layer 10, the mask would be (1 << 8) | (1 << 10) = 1280.
        ai.GroundLayer = ai.GroundLayerTurned = (1 << block) | (1 << fallBlock);
        ai.Body = Go("Body", bot.transform);
        Add<MeshRenderer>(ai.Body).sharedMaterial = Mat("Robot", Color.white);
        ai.Shadow = Prefab("Shadow");
        // Same rotation as the camera, so the flat shadow sprite faces the camera looking down.
        ai.Shadow.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        Add<SpriteRenderer>(ai.Shadow).sprite = Sprite("Shadow");
        ai.TriggerPrefab = Prefab("Win Trigger");
        // Layer 2 as for the walls below. The trigger is a thin box, 0.1 wide in x and 1 × 1
        // across.
        ai.TriggerPrefab.layer = 2;
        BoxCollider winBox = Add<BoxCollider>(ai.TriggerPrefab);
        winBox.isTrigger = true;
        winBox.size = new Vector3(0.1f, 1, 1);
        Add<WinTrigger>(ai.TriggerPrefab);
        // ProCamera2D follows the player's transform, which is what the camera comment above
        // relies on.
        pro.CameraTargets.Add(new CameraTarget { TargetTransform = bot.transform });

        // Environment first, so its Start runs before the menu's (which may generate the first level).
        GameObject envGo = Go("Environment");
        DrawEnvironment env = Add<DrawEnvironment>(envGo);
        Add<AudioSource>(envGo);
        ai.Environment = envGo.transform;
        env.Loop_Bot = env.Player = bot.transform;
        // One bit per layer, built from the indices looked up at the start of Build.
        env.FallBlockLayer = 1 << fallBlock;
        env.PlayerLayer = 1 << player;
        GameObject popupCanvas = Go("Player Popup");
        // The popup canvas takes the camera's rotation so its images face the view; PopUpFollow
        // keeps it 2 units off the player.
        popupCanvas.transform.rotation = cam.transform.rotation;
        PopUpFollow follow = Add<PopUpFollow>(popupCanvas);
        follow.Target = bot.transform;
        follow.Offset = 2;
        env.PopupPlayer = Img("Popup", popupCanvas.transform);
        // Hidden by zero scale. The same transform goes to CharacterMoveAI as PopupTween, so the
        // environment and the player share one popup.
        env.PopupPlayer.transform.localScale = Vector3.zero;
        ai.PopupTween = env.PopupPlayer.transform;
        GameObject pan = Go("Camera Pan");
        CameraPan cameraPan = Add<CameraPan>(pan);
        cameraPan.ClampBound = Vector2.one * 2;
        env.FitToTarget = Go("Fit Target", pan.transform).transform;
        env.WallXBound = Wall("Wall X", new Vector3(1, 10, 60));
        env.WallZBound = Wall("Wall Z", new Vector3(60, 10, 1));
        env.BGMs = new[] { Clip("World 1"), Clip("World 2"), Clip("World 3") };
        // Each callback gets the popup script and the "Label" text that PopupPrefab makes. The
        // switch popup also starts its label at "ON" and adds a skin image. The static popup
        // passes null, so its label exists but no script holds it.
        env.TurnBlockPopup = PopupPrefab<TurnBlockPopup>("Turn Block Popup", (p, lbl) => p.Lbl = lbl);
        env.SwitchBlockPopup = PopupPrefab<SwitchBlockPopup>("Switch Block Popup", (p, lbl) =>
        {
            p.Lbl = lbl;
            lbl.text = "ON";
            p.Skin = Img("Skin", p.transform);
        });
        env.RotateBlockPopup = PopupPrefab<RotateBlockPopup>("Rotate Block Popup", (p, lbl) => p.Lbl = lbl);
        env.StaticBlockPopup = PopupPrefab<StaticBlockPopup>("Static Block Popup", null);
        env.TranslateHelperBox = HelperBox("Translate Helper Box");
        env.TranslateHelperLine = HelperLine("Translate Helper Line");
        env.TeleportHelperBox = HelperBox("Teleport Helper Box");
        env.TeleportHelperLine = HelperLine("Teleport Helper Line");

        // The ground the level stands on (what fall and starred blocks rest on), and in the alternate view the
        // bounds before the level's near edges (the walls above close the far ones).
        GameObject gamePlane = Go("Game Plane");
        BoxCollider ground = Add<BoxCollider>(gamePlane);
        // The box's top face is at y = -1 + 0.5 = -0.5, level with the bottom of a centre-pivot
        // block at y = 0. It spans x and z from 14.5 - 50 = -35.5 to 64.5.
        ground.center = new Vector3(14.5f, -1, 14.5f);
        ground.size = new Vector3(100, 1, 100);
        // Inactive until LevelManager, which gets it as ZenColliders, switches it on.
        GameObject zen = Go("Zen Colliders", null, false);
        Wall("Wall Near X", new Vector3(1, 10, 60)).SetParent(zen.transform);
        Wall("Wall Near Z", new Vector3(60, 10, 1)).SetParent(zen.transform);
        // Child 0 is Wall Near X and child 1 is Wall Near Z, in the order of the SetParent calls
        // above.
        zen.transform.GetChild(0).position = new Vector3(-1, 4, 4.5f);
        zen.transform.GetChild(1).position = new Vector3(4.5f, 4, -1);

        Transform canvas = UI("Canvas", null).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        // Three worlds, indexed the same way in WorldColors, env.Blocks and env.Decorators. Only
        // world 1's background starts opaque; the other two start with alpha 0.
        for (int w = 0; w < 3; w++)
        {
            Color c = WorldColors[w];
            Image bg = Img("World Background " + (w + 1), canvas);
            bg.color = new Color(c.r, c.g, c.b, w == 0 ? 1 : 0);
            env.Blocks.Add(new DrawEnvironment.WorldBlocks
            {
                BlockPivotCenter = BlockPrefab(w, 0),
                BlockPivotDown = BlockPrefab(w, 1),
                BlockPivotStep = BlockPrefab(w, 2),
                Background = bg,
                Popup = Sprite("Popup " + (w + 1)),
                PopupNormal = Sprite("Popup Normal " + (w + 1)),
                PopupStatic = Sprite("Popup Static " + (w + 1))
            });
            env.Decorators.Add(new DrawEnvironment.WorldDecorators
            {
                Boulders = new[] { Decoration("Boulder", w) },
                Rocks = new[] { Decoration("Rock", w) },
                Grasses = new[] { Decoration("Grass", w) }
            });
        }

        // The editor is built first because BuildMenu reads editor.ParentCanvasEditor, which
        // BuildEditor creates. BuildEditor also registers the editor's touch surface before the
        // menu's surfaces.
        LevelEditor editor = BuildEditor(canvas, lm, env, bot.transform, cameraPan);
        MenuUIHandler menu = BuildMenu(canvas, levels, instruction, editor, gamePlane, env.FitToTarget);

        // The game's HUD, shown while a level plays.
        Transform game = menu.Game.transform;
        lm.ZenMat = Mat("Zen", Color.white);
        lm.FitTarget = env.FitToTarget;
        lm.InvertColor = invert.transform;
        lm.Player = bot;
        lm.Env = env;
        // Restart and Exit carry Button components on their graphics; Host reaches their handlers
        // through `press`, not through the buttons.
        lm.RestartBtn = Img("Restart", game);
        Add<Button>(lm.RestartBtn.gameObject);
        lm.ExitBtn = Txt("Exit", game, "Exit");
        Add<Button>(lm.ExitBtn.gameObject);
        lm.Vignette = Img("Vignette", game);
        lm.Vignette.material = Mat("Vignette", Color.black);
        lm.Gesture_DblTap = Img("Gesture Double Tap", game, false);
        lm.ZenColliders = zen;
        lm.GameLevels = levels;
        // Alpha 0 keeps these labels invisible while their objects stay active.
        lm.LevelLabel = Txt("Level Label", game, "", 0);
        lm.LevelSub = Txt("Level Sub", game, "", 0);
        lm.DblTapStartIns = Txt("Double Tap Instruction", game, "Double tap to see the alternate reality", 0);
        lm.DblTapStartIns.gameObject.SetActive(false);
        // Two background colours for LevelManager's transition, near white with a cyan tint and a
        // warm tint.
        lm.BackgroundTransition = new[] { new Color(0.894f, 1, 1), new Color(1, 0.94f, 0.86f) };
        lm.LevelWin = Add<AudioSource>(Go("Level Win", cam.transform));
        lm.LevelLose = Add<AudioSource>(Go("Level Lose", cam.transform));
        lm.NextLevelTransition = Add<AudioSource>(Go("Next Level Transition", cam.transform));
        lm.LevelEditorGb = editor;
        lm.SmartEndLvl3 = Go("Smart End", game, false);
        lm.GameObjTxt = Txt("Game Objective", game, "Lead him back to where he started", 0);
        lm.GameObjTxt.gameObject.SetActive(false);
        lm.InstructionTxt = instruction;
        lm.Button_Ins = Go("Button Instruction", game, false);
        lm.HelpHighlighter = Go("Help Highlighter", game, false);
        cameraPan.LvlEdit = editor;

        // Last, so the menu has subscribed to the back end's events before a launch link raises one.
        GameObject backend = Go("Backend");
        Add<GameSparksUnity>(backend);
        Add<BackendHelper>(backend);
        // Used when no `--shortener` was given.
        BackendHelper.ShortenerAddress = Shortener ?? GameSparks.StandIn.LocalEndpoint.ShortenerUrl;
        BackendHelper.GraphAddress = GameSparks.StandIn.LocalEndpoint.GraphUrl;
    }

    /// <summary>
    /// Index = world number minus one; shared by blocks, decorations, backgrounds and BuildEditor.
    /// </summary>
    static readonly Color[] WorldColors = { new Color(0.55f, 0.8f, 0.45f), new Color(0.9f, 0.8f, 0.55f), new Color(0.7f, 0.85f, 0.95f) };

    // One of a world's three block prefabs (0 centre pivot, 1 bottom pivot, 2 step): local z is up.
    static GameObject BlockPrefab(int world, int kind)
    {
        GameObject b = Prefab("Block " + (world + 1) + " " + new[] { "Center", "Down", "Step" }[kind]);
        b.layer = block;
        b.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        // Kind 0 has its pivot at the centre, so its top is at 0.5. Kinds 1 and 2 have the pivot
        // at the bottom, so their top is at 1.
        float top = kind == 0 ? 0.5f : 1f;
        GameObject mark = Go("Mark", b.transform);
        // Just above the top face: 0.51 for kind 0 and 1.01 otherwise.
        mark.transform.localPosition = new Vector3(0, 0, top + 0.01f);
        GameObject shadow = Go("Shadow", b.transform);
        // Just below the bottom face: -0.51 for kind 0 and -0.01 for kinds 1 and 2.
        shadow.transform.localPosition = new Vector3(0, 0, top - 1.01f);
        Add<MeshRenderer>(shadow).sharedMaterial = Mat("Shadow", Color.black);
        Add<MeshFilter>(b).mesh = new Mesh { name = "Block" };
        Color c = WorldColors[world];
        Add<MeshRenderer>(b).sharedMaterial = Mat("Normal", c);
        BoxCollider box = Add<BoxCollider>(b);
        // The box centre moves with the pivot. For kind 0 it is 0, a unit cube around the pivot;
        // for kinds 1 and 2 it is 0.5, a cube from 0 to 1 above the pivot.
        box.center = new Vector3(0, 0, top - 0.5f);
        box.material = new PhysicMaterial { name = "High Friction" };
        PlatLookManager plm = Add<PlatLookManager>(b);
        plm.Shadow = shadow;
        plm.Mark = Add<SpriteRenderer>(mark);
        plm.ShadowColDark = new Color(0, 0, 0, 0.6f);
        plm.ShadowColLight = new Color(0, 0, 0, 0.15f);
        plm.DropShadow = new Texture2D(1, 1) { name = "Drop Shadow" };
        // The renderer's own material, so the normal look is exactly the world's colour set above.
        plm.Mat_Normal = b.GetComponent<MeshRenderer>().sharedMaterial;
        plm.Mat_White = Mat("White", Color.white);
        plm.Mat_Glow = Mat("Glow", Color.yellow);
        plm.Mat_Red = Mat("Red", new Color(0.85f, 0.3f, 0.3f));
        plm.Mat_Dark = Mat("Dark", new Color(0.3f, 0.3f, 0.3f));
        plm.RingColor0 = new Color(0.294f, 0.294f, 0.294f);
        plm.RingColorA = Color.red;
        plm.RingColorB = Color.green;
        plm.RingColorC = Color.blue;
        plm.RingColorD = Color.yellow;
        plm.Mark0 = Sprite("Ring");
        plm.Mark1 = Sprite("Start Mark");
        plm.Mark2 = Sprite("Red Mark");
        plm.Mark3 = Sprite("Green Mark");
        plm.Mark4 = Sprite("Blue Mark");
        plm.Mark5 = Sprite("Yellow Mark");
        plm.Mark6 = Sprite("Turn Mark");
        plm.NoFriction = new PhysicMaterial { name = "No Friction" };
        return b;
    }

    static GameObject Decoration(string name, int world)
    {
        GameObject d = Prefab(name + " " + (world + 1));
        // At y = -0.5, level with the bottom of a centre-pivot block at y = 0 and with the game
        // plane's top.
        d.transform.position = new Vector3(0, -0.5f, 0);
        Add<MeshRenderer>(d).sharedMaterial = Mat(name, WorldColors[world]);
        return d;
    }

    // A world-space popup canvas whose child 0 holds the popup script, its image and label.
    static GameObject PopupPrefab<T>(string name, Action<T, Text> setup) where T : MonoBehaviour
    {
        GameObject root = Prefab(name);
        // The root gets a RectTransform, making it a canvas-style object whose child image sits in
        // rect space.
        root.AddComponent<RectTransform>();
        root.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        Image img = Img("Popup", root.transform);
        // Hidden by zero scale until the popup script scales it.
        img.transform.localScale = Vector3.zero;
        T script = Add<T>(img.gameObject);
        // The label starts as "↷"; the setup callback may overwrite it, as the switch popup does
        // with "ON".
        setup?.Invoke(script, Txt("Label", img.transform, "↷"));
        return root;
    }

    static GameObject HelperBox(string name)
    {
        GameObject g = Prefab(name);
        Add<MeshRenderer>(g).sharedMaterial = Mat(name, Color.white);
        return g;
    }

    static GameObject HelperLine(string name)
    {
        GameObject g = Prefab(name);
        Add<LineRenderer>(g).sharedMaterial = Mat(name, Color.white);
        return g;
    }

    // A bounding wall, on Ignore Raycast so probes and taps pass it.
    static Transform Wall(string name, Vector3 size)
    {
        GameObject g = Go(name);
        g.layer = 2;
        Add<BoxCollider>(g).size = size;
        return g.transform;
    }

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        // Parenting with worldPositionStays false keeps local position, rotation and scale at
        // their defaults under the parent. Components added later to an object created inactive do
        // not get Awake until the object is activated.
        var g = new GameObject(name);
        if (parent)
            g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static GameObject Prefab(string name) => EngineHost.MakePrefab(new GameObject(name));

    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    /// <summary>
    /// Adding a RectTransform replaces the object's plain Transform, which Image and Text need.
    /// </summary>
    static RectTransform UI(string name, Transform parent, bool active = true) => Add<RectTransform>(Go(name, parent, active));

    static Image Img(string name, Transform parent, bool active = true) => Add<Image>(UI(name, parent, active).gameObject);

    static Text Txt(string name, Transform parent, string text = "", float alpha = 1)
    {
        Text t = Add<Text>(UI(name, parent).gameObject);
        t.text = text;
        // White text; pass alpha 0 for labels that start invisible and are faded in.
        t.color = new Color(1, 1, 1, alpha);
        return t;
    }

    static Image[] Imgs(string name, Transform parent, int n)
    {
        var list = new Image[n];
        // Names are numbered from 1: "Background 1", "Background 2" and so on.
        for (int i = 0; i < n; i++)
            list[i] = Img(name + " " + (i + 1), parent);
        return list;
    }

    static Text[] Txts(string name, Transform parent, int n)
    {
        var list = new Text[n];
        for (int i = 0; i < n; i++)
            list[i] = Txt(name + " " + (i + 1), parent);
        return list;
    }

    /// <summary>
    /// Each call makes a new material on the Standard shader, so no two objects share one unless a
    /// field reuses it.
    /// </summary>
    static Material Mat(string name, Color color) => new Material(Shader.Find("Standard")) { name = name, color = color };

    static Sprite Sprite(string name) => new Sprite { name = name };

    static AudioClip Clip(string name) => new AudioClip { name = name };
}

public static partial class SceneBuilder
{
    // The built-in levels as the scene's LevelsHandler holds them: label, subtitle, level code. Plain rings the
    // robot walks round by itself (first word: world, then quarter turns of the start on x, y and z).
    static readonly string[][] BuiltInLevels =
    {
        new[] { "Level 1", "Round and back", "1010 000 100 200 201 202 102 002 001" },
        new[] { "Level 2", "Right turns", "1000 000 100 200 300 301 302 202 102 002 001" },
        new[] { "Level 3", "Square", "1010 000 100 200 300 301 302 303 203 103 003 002 001" },
        new[] { "Level 4", "Long way", "1000 000 100 200 300 400 401 402 302 202 102 002 001" },
        new[] { "Level 5", "Sand", "2010 000 100 200 300 400 401 402 403 303 203 103 003 002 001" },
        new[] { "Level 6", "Tall loop", "2000 000 100 200 300 301 302 303 304 204 104 004 003 002 001" },
        new[] { "Level 7", "Wide loop", "2010 000 100 200 300 400 500 501 502 402 302 202 102 002 001" },
        new[] { "Level 8", "Ice", "3000 000 100 200 300 400 401 402 403 404 304 204 104 004 003 002 001" },
        new[] { "Level 9", "Frost", "3010 000 100 200 300 400 500 501 502 503 403 303 203 103 003 002 001" },
        new[] { "Level 10", "The big loop", "3000 000 100 200 300 400 500 501 502 503 504 505 405 305 205 105 005 004 003 002 001" },
    };
}
