// The scene's menu and level editor (part of the scene "Main" built in SceneBuilder).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// Builds the main menu as a MenuUIHandler on the canvas. It covers the level select, settings
    /// and connect screens, the code input and the web level panel. It registers two drag surfaces
    /// and one typed input with Host.
    /// </summary>
    static MenuUIHandler BuildMenu(Transform canvas, LevelsHandler levels, GameObject instruction, LevelEditor editor, GameObject gamePlane, Transform fit)
    {
        MenuUIHandler m = Add<MenuUIHandler>(canvas.gameObject);
        Add<Animator>(canvas.gameObject);
        m.Canvas = (RectTransform)canvas;
        m.GameLevels = levels;
        m.InstructionTxt = instruction;
        m.LevelEditor = editor.gameObject;
        m.LevelEditorUI = editor.ParentCanvasEditor;
        m.GamePlane = gamePlane;
        m.FitToTarget = fit;
        // Connect starts locked. The lock image and its "Finish level 10 to unlock" text exist at
        // alpha 0.
        m.IfConnectLocked = true;
        m.FirstStart = Add<AudioSource>(Go("First Start", canvas));
        m.Game = UI("Game", canvas, false).gameObject;
        Transform menu = UI("Menu", canvas).transform;
        m.Menu = menu.gameObject;
        m.Backgrounds = Imgs("Background", menu, 3);
        // Backgrounds 2 and 3 start transparent, matching world 1's opaque scene background.
        m.Backgrounds[1].color = m.Backgrounds[2].color = new Color(1, 1, 1, 0);
        m.LogoAnim = Add<Animator>(Img("Logo", menu).gameObject);
        m.LogoAnim.SetFloat("SpeedMultiplier", 1);
        m.MainScreen = UI("Main Screen", menu);
        m.ConnectBtnLock = Go("Connect Lock", m.MainScreen);
        m.ConnectLocked = Img("Connect Locked", m.MainScreen);
        m.ConnectLocked.color = new Color(1, 1, 1, 0);
        m.ConnectLockedText = Txt("Connect Locked Text", m.MainScreen, "Finish level 10 to unlock", 0);
        m.IntrupptEvents = Go("Intruppt Events", menu, false);

        // Level select: three pages of level buttons in a horizontal scroll view.
        m.LevelScreen = UI("Level Screen", menu, false).gameObject;
        Transform ls = m.LevelScreen.transform;
        m.ScrollPanel = UI("Scroll Panel", ls);
        m.ScrollPanel.sizeDelta = new Vector2(Screen.width, 1400);
        m.LevelPages = new RectTransform[3];
        m.LevelButtons = new Button[10];
        m.LevelButtonsLock = new GameObject[10];
        m.FirstPageCircles = new Image[4];
        m.FirstPageTexts = new Text[4];
        for (int p = 0; p < 3; p++)
            m.LevelPages[p] = UI("Page " + (p + 1), m.ScrollPanel, p == 0);
        for (int i = 0; i < 10; i++)
        {
            // Buttons 0–3 go on page 1, 4–6 on page 2 and 7–9 on page 3. For example, i = 5 fails
            // i < 4 but passes i < 7, so Level 6 lands on Page 2.
            Image circle = Img("Level " + (i + 1), m.LevelPages[i < 4 ? 0 : i < 7 ? 1 : 2]);
            m.LevelButtons[i] = Add<Button>(circle.gameObject);
            // Disabled. Host's Live check sees these Buttons as not enabled, and `press` calls
            // MenuUIHandler methods directly.
            m.LevelButtons[i].enabled = false;
            m.LevelButtonsLock[i] = Go("Lock", circle.transform);
            Text number = Txt("Number", circle.transform, (i + 1).ToString());
            // Only the first page's four circles and number texts are kept separately.
            if (i < 4)
            {
                m.FirstPageCircles[i] = circle;
                m.FirstPageTexts[i] = number;
            }
        }
        m.LevelDots = Imgs("Dot", ls, 3);
        m.LvlBackButton = Go("Back", ls);
        // Appended at the end, whereas the connect and editor surfaces are inserted at index 0.
        // Host.Drag takes the first active surface, so the final order is connect, editor touch,
        // level screen. Begin runs on the first moved frame, Drag on every frame, and End only
        // when the drag lasted at least one frame.
        Host.Surfaces.Add(new Host.Surface { Go = m.LevelScreen, Content = m.ScrollPanel, Begin = m.ScrollRectBeginSnap, Drag = m.ChangeBGIntensities, End = m.ScrollRectDoSnap });

        m.SettingsScreen = UI("Settings Screen", menu, false).gameObject;
        m.SoundToggleIcon = Img("Sound Icon", m.SettingsScreen.transform);
        m.SoundOn = Sprite("Sound On");
        m.SoundOff = Sprite("Sound Off");

        // Connect: sign-in screen, then the carousel (scan a code / web levels, friends, create).
        m.ConnectScreen = UI("Connect Screen", menu, false).gameObject;
        m.ConnectScreenLogged = UI("Connect Screen Logged", menu, false).gameObject;
        Transform cl = m.ConnectScreenLogged.transform;
        m.ConnectDisplayName = Txt("Display Name", cl);
        m.ConnectPic = Img("Picture", cl);
        m.ConnectLoading = Go("Connect Loading", cl);
        m.ConnectError = Go("Connect Error", cl, false);
        // The carousel's three icons are children of this panel, which the connect surface below
        // scrolls.
        m.ConnectScrollPanel = UI("Connect Scroll Panel", cl);
        m.ConnectIcons = new RectTransform[3];
        for (int i = 0; i < 3; i++)
            m.ConnectIcons[i] = UI("Connect Icon " + (i + 1), m.ConnectScrollPanel);
        m.ConnectLbls = Txts("Connect Label", cl, 3);
        m.ConnectDescs = Txts("Connect Description", cl, 3);
        // i takes 0 and 2 only, so the first and third labels and descriptions start transparent
        // and only the middle one shows.
        for (int i = 0; i < 3; i += 2)
            m.ConnectLbls[i].color = m.ConnectDescs[i].color = new Color(1, 1, 1, 0);
        m.ConnectSelectedCircle = UI("Selected Circle", cl);
        m.ConnectBG = UI("Connect Background", cl);
        m.LetsRockButton = Img("Lets Rock", cl);
        m.LetsRockButtonTxt = Txt("Lets Rock Text", m.LetsRockButton.transform, "Coming Soon");
        m.ConnectDisabled = Img("Connect Disabled", cl);
        // Transparent and not a raycast target, so it neither shows nor blocks presses until the
        // handler changes it.
        m.ConnectDisabled.color = new Color(0, 0, 0, 0);
        m.ConnectDisabled.raycastTarget = false;
        m.ConnectBtnScan = Img("Scan Button", cl);
        m.ConnectBtnWeb = Img("Web Button", cl);
        m.ConnectBtnScan.color = m.ConnectBtnWeb.color = new Color(1, 1, 1, 0);
        // Both buttons start invisible and take no raycasts.
        m.ConnectBtnScan.raycastTarget = m.ConnectBtnWeb.raycastTarget = false;
        m.ConnectBtnScanTxt = Txt("Scan Text", m.ConnectBtnScan.transform, "Level code", 0);
        m.ConnectBtnScanTxt2 = Txt("Scan Text 2", m.ConnectBtnScan.transform, "", 0);
        m.ConnectBtnWebTxt = Txt("Web Text", m.ConnectBtnWeb.transform, "Web levels", 0);
        InputField code = Add<InputField>(UI("Code Field", m.ConnectBtnScan.transform).gameObject);
        m.LvlHexCodeInp = code;
        // The Code text is both the field's text component and the handler's LvlHexCode.
        // Host.TypeText accepts either the field or this text as its target.
        m.LvlHexCode = code.textComponent = Txt("Code", code.transform);
        // While the field stays interactable, each typed letter sets the text to the prefix so far
        // and calls FetchLevelAccordingToHexCode. For example, typing "AB" calls it with "A" and
        // then with "AB".
        Host.Inputs.Add((code, m.FetchLevelAccordingToHexCode));
        m.LvlLoadScreen = Go("Level Load Screen", canvas, false);
        m.LvlLoadScreenError = Go("Level Load Error", m.LvlLoadScreen.transform, false);
        m.WebLevels = UI("Web Levels", cl, false).gameObject;
        m.WebLevelsScrollRect = UI("Web Levels Content", m.WebLevels.transform);
        m.Loading = Go("Web Loading", m.WebLevels.transform, false);
        // A prefab for one web level row; its AllLevelPanel gets the five texts and the thumbnail
        // below.
        m.AllLevelPanel = Prefab("All Level Panel");
        Add<RectTransform>(m.AllLevelPanel);
        AllLevelPanel panel = Add<AllLevelPanel>(m.AllLevelPanel);
        panel.Name = Txt("Name", m.AllLevelPanel.transform);
        panel.AuthorName = Txt("Author", m.AllLevelPanel.transform);
        panel.ShortID = Txt("Code", m.AllLevelPanel.transform);
        panel.Completion = Txt("Completion", m.AllLevelPanel.transform);
        panel.Thumbnail = Img("Thumbnail", m.AllLevelPanel.transform);
        // Inserted first, so it wins over any other active surface, including the editor touch
        // area inserted earlier.
        Host.Surfaces.Insert(0, new Host.Surface { Go = m.ConnectScreenLogged, Content = m.ConnectScrollPanel, Begin = m.ConnectScrollRectBegin, Drag = m.ConnectSwiping, End = m.ConnectRectSnap });
        return m;
    }

    static LevelEditor BuildEditor(Transform canvas, LevelManager lm, DrawEnvironment env, Transform bot, CameraPan pan)
    {
        // The editor root starts inactive, so LevelEditor's Awake waits until the menu activates
        // it.
        GameObject root = Go("Level Editor", null, false);
        LevelEditor e = Add<LevelEditor>(root);
        e.LvlMan = lm;
        e.Env = env;
        e.Loop_Bot = bot;
        e.Pan = pan;
        e.CameraPanTarget = env.FitToTarget;
        e.Canvas = (RectTransform)canvas;
        e.Background = new Image[3];
        for (int w = 0; w < 3; w++)
            e.Background[w] = env.Blocks[w].Background;
        e.EditorLvl = Go("Editor Level", root.transform).transform;
        e.LevelEditorVisuals = Go("Level Editor Visuals", root.transform);
        Transform vis = e.LevelEditorVisuals.transform;
        // The grid lies flat: its local (x, y, z) is the world's (x, z, -y). Its plane takes the taps' rays.
        GameObject grid = Go("Grid", vis);
        grid.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        // The plane's top is at y = -0.5. Its 30 × 30 size around 14.5 covers x and z from -0.5 to
        // 29.5, a 30-cell grid from 0 to 29.
        BoxCollider plane = Add<BoxCollider>(Go("Grid Plane", vis));
        plane.center = new Vector3(14.5f, -1, 14.5f);
        plane.size = new Vector3(30, 1, 30);
        e.SelectionCube = Go("Selection Cube", grid.transform).transform;
        Add<SpriteRenderer>(e.SelectionCube.gameObject).sprite = Sprite("Selection");
        // A child of the selection cube, so it moves with the cube; it starts inactive.
        e.SelectionTargetCube = Go("Selection Target Cube", e.SelectionCube, false).transform;
        Add<SpriteRenderer>(e.SelectionTargetCube.gameObject).sprite = Sprite("Selection Target");
        e.PlayerStartMarker = Go("Player Start Marker", root.transform);
        e.InitDirectionMan = Go("Initial Direction", vis, false);
        e.InitAngleMark = Go("Angle Mark", e.InitDirectionMan.transform).transform;
        e.InitAngleMark.localEulerAngles = new Vector3(45, 0, 225);
        // The ground while the editor plays its level (the game's plane is off in the editor).
        e.CollPlane = Go("Collision Plane", root.transform, false);
        BoxCollider coll = Add<BoxCollider>(e.CollPlane);
        // The same size and placement as the game plane's collider.
        coll.center = new Vector3(14.5f, -1, 14.5f);
        coll.size = new Vector3(100, 1, 100);
        e.Vignette = Go("Editor Vignette", root.transform, false);

        e.Block = Prefab("Editor Block");
        EditorBlock(e.Block);
        // A red box with a collider of default size marks the player's start block.
        e.StartBlock = Prefab("Start Block");
        Add<MeshRenderer>(e.StartBlock).sharedMaterial = Mat("Start", Color.red);
        Add<BoxCollider>(e.StartBlock);

        // The editor's screen: toolbar, inputs and panels, with a touch area over the grid.
        e.ParentCanvasEditor = UI("Editor UI", canvas, false).gameObject;
        Transform ui = e.ParentCanvasEditor.transform;
        GameObject touch = UI("Touch Area", ui).gameObject;
        // Only Down and Up are set, and Content is null. A tap or a drag over the grid calls
        // SelectionMoveTapBegin on press and SelectionMoveTap on release; Host.Call skips the null
        // Begin, Drag and End.
        Host.Surfaces.Insert(0, new Host.Surface { Go = touch, Down = e.SelectionMoveTapBegin, Up = e.SelectionMoveTap });
        e.Toolbar = UI("Toolbar", ui);
        // The toolbar spans the screen width and is 80 high.
        e.Toolbar.sizeDelta = new Vector2(Screen.width, 80);
        e.BtnsTypeA = Imgs("Type A", e.Toolbar, 7);
        e.BtnsTypeB = Imgs("Type B", e.Toolbar, 6);
        e.BtnsTypeB_Icons = new Image[6];
        for (int i = 0; i < 6; i++)
            e.BtnsTypeB_Icons[i] = Img("Icon", e.BtnsTypeB[i].transform);
        // The rotate icon sits on Type A button 4 (index 3) and the turn icon on the seventh
        // (index 6).
        e.BtnTypeARotate_Icon = Img("Icon", e.BtnsTypeA[3].transform);
        e.BtnTypeATurn_Icon = Img("Icon", e.BtnsTypeA[6].transform);
        e.RotateIconGreyscale = Sprite("Rotate Grey");
        e.RotateIconNormal = Sprite("Rotate");
        e.TurnIconGreyscale = Sprite("Turn Grey");
        e.TurnIconNormal = Sprite("Turn");
        e.SwitchIconGreyscale = Sprite("Switch Grey");
        e.SwitchIconNormal = Sprite("Switch");
        e.StepUpDownIconGreyscale = Sprite("Step Grey");
        e.StepUpDownIconNormal = Sprite("Step");
        e.EraserTool = Img("Eraser", ui).rectTransform;
        e.EraserTool.anchoredPosition = new Vector2(-60, -160);
        e.ActionRect = Img("Action", ui).rectTransform;
        e.ActionTxt = Txt("Action Text", e.ActionRect, "PLAY");
        e.InputPos = Img("Position Stick", ui).rectTransform;
        e.InputPos.anchoredPosition = new Vector2(50, -160);
        e.GridBtns = Imgs("Grid Arrow", e.InputPos, 6);
        e.InputDestination = Img("Destination", ui);
        // The attribute images and the destination image take no raycasts.
        e.InputDestination.raycastTarget = false;
        e.InputDestinationStickXYZ = Img("Destination Stick", ui).rectTransform;
        e.InputDestinationStickXYZ.GetComponent<Image>().raycastTarget = false;
        // Hidden by zero scale, as is the toggle below.
        e.InputDestinationStickXYZ.localScale = Vector3.zero;
        e.InputBeforeAfterToggle = UI("Before After Toggle", ui);
        e.InputBeforeAfterToggle.localScale = Vector3.zero;
        e.BeforeAfterToggleFill = Go("Fill", e.InputBeforeAfterToggle, false);
        e.InputRGBY = Img("Colour", ui);
        e.InputRGBYIcon = Img("Colour Icon", e.InputRGBY.transform);
        e.RGBYIcons = new[] { Sprite("Red"), Sprite("Green"), Sprite("Blue"), Sprite("Yellow") };
        e.InputSwitchBtnPanel = Img("Switch Or Button", ui);
        e.InputSwitchBtnTxt = Txt("Switch Or Button Text", e.InputSwitchBtnPanel.transform, "Switch");
        e.InputAttrBX = Img("Attribute X", ui);
        e.InputAttrBXInfo = Txt("Attribute X Text", e.InputAttrBX.transform, "1");
        e.InputAttrBY = Img("Attribute Y", ui);
        e.InputAttrBYInfo = Txt("Attribute Y Text", e.InputAttrBY.transform, "2");
        // These four attribute inputs start as non-raycast targets.
        foreach (Image i in new[] { e.InputRGBY, e.InputSwitchBtnPanel, e.InputAttrBX, e.InputAttrBY })
            i.raycastTarget = false;
        e.InstructionTxt = Txt("Instruction", ui);
        e.TapHoldInstruction = Go("Tap Hold Instruction", ui);
        e.MenuPanel = Img("Menu Panel", ui, false);
        e.MenuPanelRect = UI("Menu Panel Content", e.MenuPanel.transform);
        e.MenuPanelImgs = Imgs("Menu Button", e.MenuPanelRect, 3);
        e.WorldThemesBtns = new Transform[3];
        for (int w = 0; w < 3; w++)
            e.WorldThemesBtns[w] = UI("World Theme " + (w + 1), ui);
        e.UserLevelsGb = UI("User Levels", ui, false).gameObject;
        e.UserLevelsScrollRect = UI("User Levels Content", e.UserLevelsGb.transform);
        e.UserLevelPanel = Prefab("User Level Panel");
        Add<RectTransform>(e.UserLevelPanel);
        UserLevelsPrefabBlock ulp = Add<UserLevelsPrefabBlock>(e.UserLevelPanel);
        ulp.Name = Txt("Name", e.UserLevelPanel.transform);
        ulp.ShortID = Txt("Code", e.UserLevelPanel.transform);

        // Shown in the editor's play mode too, so outside the editor's screen.
        e.Loading = Go("Editor Loading", canvas, false);
        e.LoadingError = Go("Editor Loading Error", canvas, false);
        e.UploadDialog = UI("Upload Dialog", canvas, false);
        e.UploadDialog.localEulerAngles = new Vector3(0, 90, 0);
        e.UploadDialogBtn = Img("Upload", e.UploadDialog);
        // Half transparent and not a raycast target: the upload button starts dimmed.
        e.UploadDialogBtn.color = new Color(1, 1, 1, 0.5f);
        e.UploadDialogBtn.raycastTarget = false;
        InputField name = Add<InputField>(UI("Name Field", e.UploadDialog).gameObject);
        e.UploadNameTxt = name.textComponent = Txt("Name", name.transform);
        // Each letter typed into the name field calls ValidateUploadBtn, as each code letter calls
        // the fetch above.
        Host.Inputs.Add((name, e.ValidateUploadBtn));
        return e;
    }

    // The editor's block: EditorPlatLookManager with its marks, reflection, helper and star; Block is itself.
    static void EditorBlock(GameObject b)
    {
        EditorPlatLookManager m = Add<EditorPlatLookManager>(b);
        // The block's Block field points at its own object.
        m.Block = b;
        Add<MeshFilter>(b);
        Add<MeshRenderer>(b).sharedMaterial = Mat("Editor Normal", Color.white);
        Add<BoxCollider>(b);
        m.Marker = Add<SpriteRenderer>(Go("Marker", b.transform));
        m.Marker.color = new Color(0.984f, 0.823f, 0.8f);
        m.Mark2 = Go("Mark 2", b.transform);
        Add<SpriteRenderer>(m.Mark2);
        m.Reflection = Go("Reflection", b.transform);
        Add<MeshRenderer>(m.Reflection);
        m.HelperCube = Go("Helper Cube", b.transform);
        Add<MeshRenderer>(m.HelperCube);
        m.StarredCube = Go("Starred Cube", b.transform, false);
        m.BtnMark = new[] { Sprite("Red Button"), Sprite("Green Button"), Sprite("Blue Button"), Sprite("Yellow Button") };
        m.Ring = Sprite("Ring");
        m.TurnMark = Sprite("Turn Mark");
        // The renderer's own material is reused as the normal look, not a separate copy.
        m.NormalMat = b.GetComponent<MeshRenderer>().sharedMaterial;
        m.NormalReflecMat = Mat("Reflection", Color.white);
        m.FallBlockMat = Mat("Fall Block", Color.white);
        m.FallBlockReflecMat = Mat("Fall Block Reflection", Color.white);
        m.RedBlockMat = Mat("Red Block", Color.red);
        m.DarkMat = Mat("Dark", new Color(0.3f, 0.3f, 0.3f));
        // Empty named meshes for the block's two shapes.
        m.DownBlockMesh = new Mesh { name = "Down Block" };
        m.NormalMesh = new Mesh { name = "Block" };
    }
}
