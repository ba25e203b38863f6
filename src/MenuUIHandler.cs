/*
 * Drives the main menu: it restores sound and level progress from PlayerPrefs, lays out a paged
 * level picker and a carousel of Connect modes, and swaps the menu for the game when a level is
 * chosen. Start sizes both scroll panels from the canvas width and subscribes to BackendHelper's
 * static events, and OnDestroy removes those handlers again. The backend handlers fill the Connect
 * screens, list web levels and turn a downloaded level into LevelManager data. Each drag on either
 * panel takes three calls in order: a begin method records the start position and page index, a
 * per-frame method fades or moves the neighbours, and a snap method tweens to the chosen page.
 * Several flows end by reloading the active scene, so the static flags here and in BackendHelper
 * carry state across that reload.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using GameSparks.Core;
using TheNextFlow.UnityPlugins;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections.Generic;

public class MenuUIHandler : MonoBehaviour
{

    public Animator LogoAnim;

    public RectTransform Canvas;

    public RectTransform MainScreen;
    public RectTransform ScrollPanel;
    public RectTransform[] LevelPages;
    public Image[] LevelDots;
    public Image[] Backgrounds;

    public GameObject LevelScreen, SettingsScreen;

    public Image[] FirstPageCircles;
    public Text[] FirstPageTexts;

    public Image ConnectLocked;
    public Text ConnectLockedText;

    public GameObject IntrupptEvents, LvlBackButton;

    public Button[] LevelButtons;
    public GameObject[] LevelButtonsLock;

    //MEMBERS
    public GameObject Menu, Game, ConnectBtnLock, ConnectScreen, ConnectScreenLogged;
    ProCamera2DTransitionsFX CamTransition;

    public LevelsHandler GameLevels;

    public Text ConnectDisplayName;
    public Image ConnectPic;
    public GameObject ConnectLoading, ConnectError;

    public RectTransform ConnectScrollPanel;
    public RectTransform[] ConnectIcons;
    public Text[] ConnectLbls, ConnectDescs;
    public RectTransform ConnectSelectedCircle, ConnectBG;
    public Image LetsRockButton;
    public Text LetsRockButtonTxt;

    public Image ConnectDisabled;

    public Image ConnectBtnScan, ConnectBtnWeb;
    public Text ConnectBtnScanTxt, ConnectBtnScanTxt2, ConnectBtnWebTxt;

    public Text LvlHexCode;
    public InputField LvlHexCodeInp;
    public GameObject LvlLoadScreen, LvlLoadScreenError;
    public GameObject LevelEditor, LevelEditorUI, GamePlane;

    Image LogoImg;

    float Width;
    float LogoInitPosY;
    /// <summary>
    /// PageNum and Connum are the page indices where the current drag started on the level panel
    /// and the Connect panel. Count is the number of Connect icons, and Center is the icon index
    /// the Connect panel opens on.
    /// </summary>
    int PageNum, Count, Center, Connum;

    LevelManager LvlMan;

    bool AllowSound;
    public Image SoundToggleIcon;
    public Sprite SoundOn, SoundOff;

    /// <summary>
    /// Cleared in Start once the stored level passes 9, and read by ClickedConnect to decide
    /// between the locked label and the Connect screens.
    /// </summary>
    [HideInInspector]
    public bool IfConnectLocked;

    /// <summary>
    /// Captured in each Start so ClickedConnectExit and ConnectLoggedExit can undo the white tint
    /// that ClickedConnect gives the logo.
    /// </summary>
    static Color InitLogoColor;

    public GameObject InstructionTxt;
    public AudioSource FirstStart;

    /// <summary>
    /// Set by InitLvlData and cleared by DownloadCompleted, so a finished download only starts a
    /// level when it was requested through the parsed-code path.
    /// </summary>
    bool FetchingParsedCode;

    /// <summary>
    /// DontFade is consumed once by Start, which then plays the menu Animator and the intro audio
    /// instead of the camera fade.
    /// </summary>
    public static bool DontFade = false, HelpLvl2 = false;

    public Transform FitToTarget;

    public GameObject WebLevels;
    public RectTransform WebLevelsScrollRect;

    public GameObject AllLevelPanel;
    public GameObject Loading;

    /// <summary>
    /// Set once the tutorial level has been built by PlayHelpLvl1.
    /// </summary>
    public static bool InitHelpLvl;

    /// <summary>
    /// A one-shot request, consumed in Start, to open Connect right after the scene loads.
    /// </summary>
    public static bool ShowConnectModeWin;

    void Start()
    {
        // Sound
        if (PlayerPrefs.GetInt("Sound", 0) == 0)
        {
            AllowSound = true;
        }
        else
        {
            AllowSound = false;
        }

        if (!AllowSound)
        {
            AudioListener.pause = true;
            SoundToggleIcon.sprite = SoundOn;
        }
        else
        {
            AudioListener.pause = false;
            SoundToggleIcon.sprite = SoundOff;
        }

        // Current Player Level (INIT)
        if (PlayerPrefs.GetInt("CurLvl") == 0)
            PlayerPrefs.SetInt("CurLvl", 1);

        // Unlock Connect

        if (PlayerPrefs.GetInt("CurLvl") > 9)
        {
            // This flag is only ever cleared here. At level 9 or below it keeps whatever value it
            // already holds.
            IfConnectLocked = false;
        }

        CamTransition = Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX>();

        LogoImg = LogoAnim.GetComponent<Image>();

        InitLogoColor = LogoImg.color;

        // The canvas width serves as the page width for both the level panel and the Connect
        // panel, and all the page-index arithmetic divides by it.
        Width = Canvas.GetComponent<RectTransform>().sizeDelta.x;
        LogoInitPosY = LogoAnim.transform.localPosition.y;

        ScrollPanel.sizeDelta = new Vector2(Width * LevelPages.Length, ScrollPanel.sizeDelta.y);

        for (int i = 0; i < LevelPages.Length; i++)
        {
            // Page i is shifted right by i widths, so with Width 1000 the third page sits at x
            // 2000. Dragging the panel to x -2000 therefore shows that page.
            LevelPages[i].anchoredPosition += Vector2.right * Width * i;
            LevelPages[i].sizeDelta = new Vector2(Width, LevelPages[i].sizeDelta.y);
            // Only pages after the first are switched on here. Page 0 keeps its scene state.
            if (i > 0)
                LevelPages[i].gameObject.SetActive(true);
        }

        // Set interactable for levels
        for (int i = 0; i < PlayerPrefs.GetInt("CurLvl"); i++)
        {
            LevelButtons[i].enabled = true;
            LevelButtonsLock[i].SetActive(false);
        }

        // Connect Scroll Stuff

        Count = ConnectIcons.Length;

        ConnectScrollPanel.sizeDelta = new Vector2(Width * Count, ConnectScrollPanel.sizeDelta.y);

        float Dist = ConnectScrollPanel.sizeDelta.x / 3;
        // Spreads the icons one third of the panel width apart and centres them. With Width 1000
        // and Count 3, the panel is 3000 wide and Dist is 1000. xOffset is (3000 - 2400) / 3 =
        // 200, then 200 + 200/3 ≈ 266.7, which puts the icons at x 266.7, 1266.7 and 2266.7.
        float xOffset = (ConnectScrollPanel.sizeDelta.x - (Dist*(Count-1) + 400)) / 3;
        xOffset += xOffset / Count;

        // Count / 2 is integer division, so a Count of 3 gives 1 and a Count of 4 gives 2. Ceil
        // and RoundToInt leave that value unchanged.
        Center = Mathf.RoundToInt(Mathf.Ceil(Count / 2));

        for (int i = 0; i < Count; i++)
        {
            // The centred icon is raised to y 50 and the others sit at -50. ConnectSwiping moves
            // icons between these two heights.
            if (i != Center)
                ConnectIcons[i].anchoredPosition = new Vector2(xOffset + i * Dist, -50);
            else
                ConnectIcons[i].anchoredPosition = new Vector2(xOffset + i * Dist, 50);
        }


        // Scrolls the panel so the Center page is in view. With Width 1000 and Count 3 it gives
        // 3000 / 3 * -1 = -1000.
        ConnectScrollPanel.anchoredPosition = new Vector2(ConnectScrollPanel.sizeDelta.x / Count * -Center, ConnectScrollPanel.anchoredPosition.y);

        if (!IfConnectLocked)
        {
            ConnectBtnLock.SetActive(false);
        }


        // These statics outlive scene reloads, so they are reset every time the menu starts.
        OnChangeMode.IfZen = false;
        ActivateDeactivateWin.LevelWin = false;
        ActivateDeactivateColorTrig.RedSwitch = false;
        ActivateDeactivateColorTrig.GreenSwitch = false;
        ActivateDeactivateColorTrig.BlueSwitch = false;
        ActivateDeactivateColorTrig.YellowSwitch = false;

        // If the user data arrived before this scene, the OnInformationFetched event has already
        // fired, so the Connect info is filled in directly.
        if (BackendHelper.UserFetched)
        {
            SetConnectInfo();
        }

        // Get Lvl Manager
        LvlMan = Camera.main.GetComponent<LevelManager>();

        // Show Banner
        if (BackendHelper.ShowAds)
        {
            BackendHelper.BannerAd.Show();
        }

        // Take care events
        BackendHelper.OnInformationFetched += SetConnectInfo;
        BackendHelper.OnLoginFailed += LoginFailed;
        BackendHelper.OnDownloadCompleted += DownloadCompleted;
        BackendHelper.OnDownloadFailed += DownloadFailed;
        BackendHelper.OnSuccessfulDataParsed += InitLvlData;
        BackendHelper.OnLevelIDFetched += GetLevelID;
        BackendHelper.OnLevelIDFailed += FailedGetLevelID;
        BackendHelper.OnAllLevelsFetched += AllLevelsFetchedCompleted;
        BackendHelper.OnAllLevelsFailed += AllLevelsFetchedFailed;


        // Runs after the subscriptions, so anything it raises synchronously reaches the handlers
        // above.
        BackendHelper.OnSceneLoad();

        if (ShowConnectModeWin)
        {
            ShowConnectModeWin = false;
            ClickedConnect();
        }


        // A NewPlayer of 0 sends the player straight into the tutorial level instead of the normal
        // menu entry.
        if(PlayerPrefs.GetInt("NewPlayer") == 0)
        {
            PlayHelpLvl1();
        }
        else
        {
            if (!DontFade)
            {
                CamTransition.TransitionEnter();
            }
            else
            {
                DontFade = false;
                // Disables the menu Animator 2.5 seconds after it is enabled here, so its intro
                // plays only once.
                Invoke("DisableMenuAnim", 2.5f);
                GetComponent<Animator>().enabled = true;
                FirstStart.Play();
            }

        }

    }

    /// <summary>
    /// Builds the tutorial level over the menu. The environment is generated and the instruction
    /// texts are placed before LevelManager is enabled, and the menu is hidden last.
    /// </summary>
    public void PlayHelpLvl1()
    {
        CamTransition.TransitionEnter();
        Game.SetActive(true);


        // This local variable hides the LvlMan field. Start assigns the field only after the
        // NewPlayer check, so this method can't use it.
        LevelManager LvlMan = Camera.main.GetComponent<LevelManager>();

        LvlMan.DontDoZen = true;

        LvlMan.Env.LevelCode = "1010 005 105 205 305 405 505 605 705 805 080060311006 0800703806 0800803807 809 804 803 802 801 800 909 10009 11009 11008 1100709 10007 907 11005 707 706 #606 #506 #406 #306 #607 #507 #407 #307 #608 #508 #408 #308 #609 #509 #409 #309 #704 #604 #504 #404 #304 #703 #603 #503 #403 #303 #702 #602 #502 #402 #302 #701 #601 #501 #401 #301";

        // Generate runs before GenerateDecorations because the decorations are added to the level
        // that Generate has just built from LevelCode.
        LvlMan.Env.Generate(false);
        LvlMan.Env.GenerateDecorations();

        LvlMan.RestartBtn.gameObject.SetActive(false);
        LvlMan.ExitBtn.gameObject.SetActive(false);

        FitToTarget.position += new Vector3(-1, 5, 5);

        // The camera starts zoomed in at size 4 and eases out to 6 over 3 seconds, starting after
        // a 1-second delay.
        Camera.main.orthographicSize = 4;
        Camera.main.DOOrthoSize(6, 3).SetDelay(1).SetEase(Ease.InOutSine);

        Camera.main.transform.position -= Vector3.up * 3;

        // Each instruction text follows the player's transform. The second appears within Range 5
        // after a 1.5-second delay.
        InstructionTxt it = Instantiate(this.InstructionTxt, new Vector3(7, 3.5f, 6), this.InstructionTxt.transform.rotation).GetComponent<InstructionTxt>();
        it.Player = LvlMan.Player.transform;
        it.Text = "He moves\non his own";
        it.ExitDuration = 2;

        InstructionTxt it2 = Instantiate(this.InstructionTxt, new Vector3(5, 1, 1), this.InstructionTxt.transform.rotation).GetComponent<InstructionTxt>();
        it2.Player = LvlMan.Player.transform;
        it2.Range = 5;
        it2.Delay = 1.5f;
        it2.Text = "sometimes, it\nleads him astray";

        InstructionTxt it3 = Instantiate(this.InstructionTxt, new Vector3(15.7f, -2, 6.23f), this.InstructionTxt.transform.rotation).GetComponent<InstructionTxt>();
        it3.Player = LvlMan.Player.transform;
        it3.Text = "A Right choice\nwill lead him right";
        it3.ExitDuration = -1;

        InitHelpLvl = true;

        LvlMan.enabled = true;

        Menu.SetActive(false);
    }

    #region AnimCallBacks
    void DisableMenuAnim()
    {
        GetComponent<Animator>().enabled = false;
    }
    #endregion

    #region DataDownload
    /// <summary>
    /// Handler for OnSuccessfulDataParsed. It shows the loading screen and starts the download for
    /// BackendHelper.ParsedCode, and DownloadCompleted later uses the result.
    /// </summary>
    void InitLvlData()
    {
        LvlLoadScreen.SetActive(true);
        // Start download
        BackendHelper.DownloadDataFromGameSparks(BackendHelper.ParsedCode);

        FetchingParsedCode = true;
    }
    #endregion

    #region ButtonsClicked
    public void SoundToggle()
    {
        // The choice is stored as 0 for on and 1 for off, the same encoding Start reads back.
        AllowSound = !AllowSound;

        if (AllowSound)
        {
            SoundToggleIcon.sprite = SoundOff;
            AudioListener.pause = false;
            PlayerPrefs.SetInt("Sound", 0);
        }
        else
        {
            SoundToggleIcon.sprite = SoundOn;
            AudioListener.pause = true;
            PlayerPrefs.SetInt("Sound", 1);
        }
    }

    public void DeleteData()
    {
        // The second callback does nothing, so choosing "NOO Damnit!" only closes the dialog.
        MobileNativePopups.OpenAlertDialog("Alert!", "Are you sure you want to delete the ENTIRE game data?", "Yes", "NOO Damnit!", () => { SuccessfullyDeleteData(); }, () => { });
    }

    void SuccessfullyDeleteData()
    {
        // After the wipe the scene reloads, and Start sees CurLvl and NewPlayer as 0. It resets
        // the level to 1 and starts the tutorial.
        PlayerPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public void OpenLoopablesWebPage()
    {
        Application.OpenURL("http://www.puzzle-game.example/");
    }

    #endregion

    #region BackendCallbacks

    void DownloadCompleted()
    {
        if (FetchingParsedCode)
        {
            // The downloaded bytes are read as ASCII text and become the level data that
            // LevelManager loads once it is enabled.
            LvlMan.CurLvlData = System.Text.Encoding.ASCII.GetString(BackendHelper.DownloadedData);

            LvlMan.CurLvlName = BackendHelper.ParsedName;
            LvlMan.CurLvlSub = BackendHelper.ParsedSub;

            LvlMan.enabled = true;

            Menu.SetActive(false);
            Game.SetActive(true);
            LvlLoadScreen.SetActive(false);

            FetchingParsedCode = false;
        }
    }

    void DownloadFailed()
    {
        LvlLoadScreenError.SetActive(true);
    }


    void Update()
    {
        // Escape only acts while the level screen is open. It goes back to the main screen the
        // same way the back button does.
        if (Input.GetKeyDown(KeyCode.Escape) && LevelScreen.activeSelf)
        {
            ClickedLevelBack();
        }
    }

    void OnDestroy()
    {

        BackendHelper.OnInformationFetched -= SetConnectInfo;
        BackendHelper.OnLoginFailed -= LoginFailed;
        BackendHelper.OnDownloadCompleted -= DownloadCompleted;
        BackendHelper.OnDownloadFailed -= DownloadFailed;
        BackendHelper.OnSuccessfulDataParsed -= InitLvlData;
        BackendHelper.OnLevelIDFetched -= GetLevelID;
        BackendHelper.OnLevelIDFailed -= FailedGetLevelID;
        BackendHelper.OnAllLevelsFetched -= AllLevelsFetchedCompleted;
        BackendHelper.OnAllLevelsFailed -= AllLevelsFetchedFailed;
    }

    #endregion

    #region ConnectMenu

    void SetConnectInfo()
    {
        ConnectDisplayName.text = BackendHelper.UserName;
        ConnectPic.sprite = BackendHelper.UserPic;

        if (BackendHelper.ShowAds)
        {

            BackendHelper.BannerAd.Hide();
        }


        // The three tweens take their targets from the position at the time of the call, and each
        // starts as the previous one ends. The panel nudges 100 right at 0.5 seconds, 100 left of
        // its start at 0.75 seconds, and settles back at 1 second.
        ConnectScrollPanel.DOAnchorPos(ConnectScrollPanel.anchoredPosition - Vector2.left * 100, 0.25f).SetDelay(0.5f);
        ConnectScrollPanel.DOAnchorPos(ConnectScrollPanel.anchoredPosition + Vector2.left * 100, 0.25f).SetDelay(0.75f);

        ConnectScrollPanel.DOAnchorPos(ConnectScrollPanel.anchoredPosition, 0.25f).SetDelay(1);

        ConnectLoading.SetActive(false);

        ConnectError.SetActive(false);

    }

    void LoginFailed()
    {
        ConnectError.SetActive(true);
    }

    #endregion

    #region HandleMenu

    public void ScrollRectBeginSnap()
    {
        // The drag-start position that ChangeBGIntensities and ScrollRectDoSnap measure against.
        PosX = ScrollPanel.anchoredPosition.x;
        // This is the index of the page the drag started on. With PosX -2000 and Width 1000 it is
        // page 2. ChangeBGIntensities and ScrollRectDoSnap both read PosX and PageNum.
        PageNum = Mathf.RoundToInt((-PosX) / (Width));
    }

    public void FetchLevelAccordingToHexCode()
    {
        // Codes of 5 characters or fewer are ignored. Otherwise the field is locked until
        // FailedGetLevelID re-enables it, or until GetLevelID reloads the scene.
        if (LvlHexCode.text.Length > 5)
        {
            LvlHexCodeInp.interactable = false;
            BackendHelper.GetLevelFromShort(LvlHexCode.text);
        }
    }


    public void ChangeBGIntensities()
    {
        float CurPosX = ScrollPanel.anchoredPosition.x;
        // The fraction of a page dragged so far. With PosX -1000, the panel at -1400 and Width
        // 1000, it is 0.4: the current background fades to 0.6 and the next one fades in to 0.4.
        float Intensity = Mathf.Abs((CurPosX - PosX) / Width);

        Backgrounds[PageNum].color = new Color(Backgrounds[PageNum].color.r, Backgrounds[PageNum].color.g, Backgrounds[PageNum].color.b, 1 - Intensity);

        if (CurPosX - PosX < 0)
        {
            // This bound check uses LevelDots.Length, so Backgrounds must have at least as many
            // entries as LevelDots.
            if (LevelDots.Length > PageNum + 1)
            {
                Backgrounds[PageNum + 1].color = new Color(Backgrounds[PageNum + 1].color.r, Backgrounds[PageNum + 1].color.g, Backgrounds[PageNum + 1].color.b, Intensity);
            }
        }
        else
        {
            if (PageNum > 0)
            {
                Backgrounds[PageNum - 1].color = new Color(Backgrounds[PageNum - 1].color.r, Backgrounds[PageNum - 1].color.g, Backgrounds[PageNum - 1].color.b, Intensity);
            }
        }

    }

    void GetLevelID()
    {
        // The fetched level is copied into the static Parsed fields, which survive the scene
        // reload below.
        BackendHelper.ParsedCode = BackendHelper.LastGetID;
        BackendHelper.ParsedName = BackendHelper.LastGetLname;
        BackendHelper.ParsedSub = BackendHelper.LastGetUname;

        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    void FailedGetLevelID()
    {
        LvlHexCodeInp.interactable = true;
    }

    #endregion


    #region HandleConnect
    public void ConnectScrollRectBegin()
    {
        // Kills any running tween on the panel, such as the SetConnectInfo nudge or a snap, so it
        // doesn't fight the finger.
        ConnectScrollPanel.DOKill();
        ConnectPosX = ConnectScrollPanel.anchoredPosition.x;
        // The Connect page the drag started on, rounded the same way as PageNum. Start made every
        // page exactly Width wide.
        Connum = Mathf.RoundToInt((-ConnectPosX) / (Width));
    }

    void AllLevelsFetchedCompleted()
    {
        ConnectLoading.SetActive(false);
        WebLevels.SetActive(true);

        // Clears the entries of any earlier fetch before the list is rebuilt.
        foreach (Transform child in WebLevelsScrollRect)
        {
            Destroy(child.gameObject);
        }

        List<GSData> L_data = BackendHelper.LastAllLevelInfo.GetGSDataList("upload_Collection");

        int i = 0;

        foreach (GSData lvl in L_data)
        {
            string LvlID = lvl.GetString("LvlID");
            string LvlName = lvl.GetString("LvlName");
            string ShortID = lvl.GetString("ShortID");
            string Thumbnail = lvl.GetString("Thumbnail");
            string No_profanity_name = lvl.GetString("Name");
            float Success = (float)lvl.GetInt("Success");
            float Attempts = (float)lvl.GetInt("Attempts");
            // A level with no attempts shows 0. Otherwise the success percentage is rounded to one
            // decimal: 2 successes in 3 attempts gives 66.666…, then 666.67 rounds to 667 and
            // divides back to 66.7.
            float CompRatio = Attempts > 0 ? Success / Attempts * 100 : 0;
            CompRatio = Mathf.Round(CompRatio * 10) / 10;

            GameObject LvlItem = Instantiate(AllLevelPanel, AllLevelPanel.transform.position, Quaternion.identity);

            RectTransform ItemRect = LvlItem.GetComponent<RectTransform>();
            ItemRect.SetParent(WebLevelsScrollRect);
            ItemRect.localPosition = Vector3.zero;
            ItemRect.localEulerAngles = Vector3.zero;
            ItemRect.localScale = Vector3.one;

            ItemRect.offsetMax = new Vector2(-20, 360);
            ItemRect.offsetMin = new Vector2(20, 0);

            // Each entry is 360 high with a 20 gap above it, so the tops fall at y -20, -400, -780
            // for i = 0, 1, 2.
            ItemRect.anchoredPosition = new Vector2(0, -20 * (i + 1) - 360 * i);

            LvlItem.GetComponent<AllLevelPanel>().RefreshBlock(LvlID, No_profanity_name, Thumbnail, LvlName, ShortID, CompRatio.ToString(), Loading);

            i++;
        }

        // i now equals the number of entries, so the content height is 420 per level. Three levels
        // give 1260.
        WebLevelsScrollRect.sizeDelta = new Vector2(1, 420 * i);
    }

    void AllLevelsFetchedFailed()
    {
        ConnectError.SetActive(true);
    }

    public void ClickedOnWebLvlsButton()
    {
        ConnectLoading.SetActive(true);
        BackendHelper.GetAllLevels();
    }

    public void ConnectSwiping()
    {
        float CurPosX = ConnectScrollPanel.anchoredPosition.x;
        // Clamped to 0..1. With Width 1000 and a drag 300 to the left, it is 0.3: the next icon
        // rises from -50 to -20, the current icon drops from 50 to 20, and their texts fade to 0.3
        // and 0.7.
        float Intensity = Mathf.Clamp01(Mathf.Abs((CurPosX - ConnectPosX) / Width));

        // A negative offset means a drag to the left, toward the next mode. The edge checks leave
        // the last and first icons untouched when there is no neighbour in that direction.
        if ((CurPosX - ConnectPosX) / Width < 0)
        {
            if (Connum != Count - 1)
            {
                Vector2 actualPos = ConnectIcons[Connum + 1].anchoredPosition;
                Vector2 prevPos = ConnectIcons[Connum].anchoredPosition;

                ConnectIcons[Connum + 1].anchoredPosition = new Vector2(actualPos.x, -50 + 100 * Intensity);
                ConnectIcons[Connum].anchoredPosition = new Vector2(prevPos.x, 50 - 100 * Intensity);

                Color ConnectLblsActual = ConnectLbls[Connum + 1].color;
                Color ConnectDescsActual = ConnectDescs[Connum + 1].color;
                Color ConnectLblsPrev = ConnectLbls[Connum].color;
                Color ConnectDescsPrev = ConnectDescs[Connum].color;

                ConnectLbls[Connum + 1].color = new Color(ConnectLblsActual.r, ConnectLblsActual.g, ConnectLblsActual.b, Intensity);
                ConnectLbls[Connum].color = new Color(ConnectLblsPrev.r, ConnectLblsPrev.g, ConnectLblsPrev.b, 1 - Intensity);

                ConnectDescs[Connum + 1].color = new Color(ConnectDescsActual.r, ConnectDescsActual.g, ConnectDescsActual.b, Intensity);
                ConnectDescs[Connum].color = new Color(ConnectDescsPrev.r, ConnectDescsPrev.g, ConnectDescsPrev.b, 1 - Intensity);
            }
        }
        else
        {
            if (Connum != 0)
            {
                Vector2 actualPos = ConnectIcons[Connum - 1].anchoredPosition;
                Vector2 prevPos = ConnectIcons[Connum].anchoredPosition;

                ConnectIcons[Connum - 1].anchoredPosition = new Vector2(actualPos.x, -50 + 100 * Intensity);
                ConnectIcons[Connum].anchoredPosition = new Vector2(prevPos.x, 50 - 100 * Intensity);

                Color ConnectLblsActual = ConnectLbls[Connum - 1].color;
                Color ConnectDescsActual = ConnectDescs[Connum - 1].color;
                Color ConnectLblsPrev = ConnectLbls[Connum].color;
                Color ConnectDescsPrev = ConnectDescs[Connum].color;

                ConnectLbls[Connum - 1].color = new Color(ConnectLblsActual.r, ConnectLblsActual.g, ConnectLblsActual.b, Intensity);
                ConnectLbls[Connum].color = new Color(ConnectLblsPrev.r, ConnectLblsPrev.g, ConnectLblsPrev.b, 1 - Intensity);

                ConnectDescs[Connum - 1].color = new Color(ConnectDescsActual.r, ConnectDescsActual.g, ConnectDescsActual.b, Intensity);
                ConnectDescs[Connum].color = new Color(ConnectDescsPrev.r, ConnectDescsPrev.g, ConnectDescsPrev.b, 1 - Intensity);
            }
        }
    }

    /// <summary>
    /// Undoes case 0 of ClickedLetsRock: it lowers the circle, collapses the background, fades the
    /// scan and web buttons out and turns off their raycast targets so they stop catching taps.
    /// </summary>
    public void ConnectClickedDisabled()
    {
        ConnectSelectedCircle.DOAnchorPosY(0, 0.5f);
        ConnectBG.DOSizeDelta(new Vector2(ConnectBG.sizeDelta.x, 0), 0.5f);

        LetsRockButton.DOFade(1, 0.5f);
        LetsRockButtonTxt.DOFade(1, 0.5f);
        ConnectDisabled.DOFade(0, 0.5f);
        ConnectDisabled.raycastTarget = false;

        ConnectBtnScan.DOFade(0, 0.5f);
        ConnectBtnWeb.DOFade(0, 0.5f);
        ConnectBtnScanTxt.DOFade(0, 0.5f);
        ConnectBtnScanTxt2.DOFade(0, 0.5f);
        ConnectBtnScanTxt2.raycastTarget = false;
        ConnectBtnWebTxt.DOFade(0, 0.5f);
        ConnectBtnScan.raycastTarget = false;
        ConnectBtnWeb.raycastTarget = false;
    }

    public void ClickedLetsRock()
    {
        // The index of the mode currently centred. With Width 1000 and the panel at -2000 it is 2,
        // which opens the level editor.
        int i = Mathf.RoundToInt((-ConnectScrollPanel.anchoredPosition.x) / (Width));

        switch (i)
        {
            case 0:
                ConnectSelectedCircle.DOAnchorPosY(ConnectSelectedCircle.anchoredPosition.y + 150, 0.5f);
                ConnectBG.DOSizeDelta(new Vector2(ConnectBG.sizeDelta.x, 150), 0.5f);

                LetsRockButton.DOFade(0, 0.5f);
                LetsRockButtonTxt.DOFade(0, 0.5f);
                ConnectDisabled.DOFade(0.8f, 0.5f);
                ConnectDisabled.raycastTarget = true;

                ConnectBtnScan.DOFade(1, 0.5f);
                ConnectBtnWeb.DOFade(1, 0.5f);
                ConnectBtnScanTxt.DOFade(0.5f, 0.5f);
                ConnectBtnScanTxt2.DOFade(1, 0.5f);
                ConnectBtnScanTxt2.raycastTarget = true;
                ConnectBtnWebTxt.DOFade(1, 0.5f);
                ConnectBtnScan.raycastTarget = true;
                ConnectBtnWeb.raycastTarget = true;
                break;
            // Mode 1 does nothing. CheckLetsRockTxt labels it "Coming Soon".
            case 1:
                break;
            case 2:
                LevelEditor.SetActive(true);
                LevelEditorUI.SetActive(true);
                GamePlane.SetActive(false);
                Menu.SetActive(false);
                break;
        }
    }

    public void ConnectRectSnap()
    {
        float CurPosX = ConnectScrollPanel.anchoredPosition.x;

        // A drag of more than a fifth of a page moves one mode. With Width 1000, ending 250 to the
        // left of the start gives -0.25 and advances, while a 150 drag snaps back to Connum.
        if ((CurPosX - ConnectPosX) / Width < -0.2f)
        {

            if (Connum != Count - 1)
            {
                ConnectScrollPanel.DOAnchorPosX((ConnectScrollPanel.sizeDelta.x / Count) * -(Connum + 1), 0.5f);
            }
        }
        else
        {
            if ((CurPosX - ConnectPosX) / Width > 0.2f)
            {

                if (Connum != 0)
                {
                    ConnectScrollPanel.DOAnchorPosX((ConnectScrollPanel.sizeDelta.x / Count) * -(Connum - 1), 0.5f);
                }
            }
            else
            {
                ConnectScrollPanel.DOAnchorPosX((ConnectScrollPanel.sizeDelta.x / Count) * -(Connum), 0.5f);
            }
        }
        // Runs 0.4 seconds into the 0.5-second snap. It reads the panel position at that moment
        // and rounds it to the nearest mode.
        Invoke("CheckLetsRockTxt", 0.4f);
    }

    public void ErrorConnectingExit()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    void CheckLetsRockTxt()
    {
        int i = Mathf.RoundToInt((-ConnectScrollPanel.anchoredPosition.x) / (Width));
        if (i == 1)
            LetsRockButtonTxt.text = "Coming Soon";
        else
            LetsRockButtonTxt.text = "Let's Rock";
    }

    #endregion

    #region LevelSelectScreen

    int LvlToLoad;
    public void OpenLevel(int Lvl)
    {
        // Kept in a field because DoFadeIn runs later through Invoke, which can't pass arguments.
        LvlToLoad = Lvl;
        CamTransition.TransitionExit();
        // The menu is swapped out only when the camera exit transition has finished.
        Invoke("DoFadeIn", CamTransition.DurationExit);
    }

    void DoFadeIn()
    {

        Menu.SetActive(false);
        Game.SetActive(true);
        CamTransition.TransitionEnter();
        LevelManager LvlMan = Camera.main.GetComponent<LevelManager>();
        // CurLvlIndex is set before LevelManager is enabled, so the level loads with the chosen
        // index.
        LvlMan.CurLvlIndex = LvlToLoad;
        LvlMan.enabled = true;
    }

    public void ConnectLoggedExit()
    {
        ConnectScreenLogged.SetActive(false);
        LogoImg.color = InitLogoColor;
    }

    /// <summary>
    /// Drag-start positions, written by ScrollRectBeginSnap and ConnectScrollRectBegin and read by
    /// the swipe and snap methods.
    /// </summary>
    float PosX;
    float ConnectPosX;

    public void ScrollRectDoSnap()
    {
        float CurPosX = ScrollPanel.anchoredPosition.x;

        // A drag past a third of a page moves one page, and anything shorter returns to PosX. With
        // Width 1000 and PosX -1000, ending at -1400 moves 400, which is more than 333.
        if (Mathf.Abs(CurPosX - PosX) > Width / 3)
        {

            Color full = new Color(LevelDots[0].color.r, LevelDots[0].color.g, LevelDots[0].color.b, 1);
            Color transp = new Color(LevelDots[0].color.r, LevelDots[0].color.g, LevelDots[0].color.b, 0.4f);


            if (PosX > CurPosX)
            {
                // The target is clamped to the panel's range. With 3 pages and Width 1000 the
                // range is -2000..0, so a drag from -1000 lands at -2000, and from the last page
                // the panel stays there.
                ScrollPanel.DOAnchorPos(Mathf.Clamp(PosX - Width, -Width * (LevelPages.Length - 1), 0) * Vector2.right, 0.5f);

                if (LevelDots.Length > PageNum + 1)
                {
                    LevelDots[PageNum + 1].color = full;
                    LevelDots[PageNum].color = transp;
                }

            }
            else
            {
                ScrollPanel.DOAnchorPos(Mathf.Clamp(PosX + Width, -Width * (LevelPages.Length - 1), 0) * Vector2.right, 0.5f);

                if (PageNum > 0)
                {
                    LevelDots[PageNum - 1].color = full;
                    LevelDots[PageNum].color = transp;
                }
            }
        }
        else
        {
            ScrollPanel.DOAnchorPos(PosX * Vector2.right, 0.5f);
        }
    }

    public void ClickedPlay()
    {
        // IntrupptEvents stays on for one second, the length of the slide, and
        // DisableIntrupptEvent turns it off.
        IntrupptEvents.SetActive(true);

        LogoAnim.transform.DOLocalMoveY(LogoAnim.transform.localPosition.y + 50, 1);
        LogoAnim.transform.DOScale(Vector3.one * 1.2f, 1);

        MainScreen.DOAnchorPosX(Width, 1);

        LevelScreen.SetActive(true);

        for (int i = 0; i < FirstPageCircles.Length; i++)
        {
            Color C = FirstPageCircles[i].color;
            FirstPageCircles[i].color = new Color(C.r, C.g, C.b, 0);
            FirstPageCircles[i].DOFade(1, 0.5f);
        }

        for (int i = 0; i < FirstPageTexts.Length; i++)
        {
            Color C = FirstPageTexts[i].color;
            FirstPageTexts[i].color = new Color(C.r, C.g, C.b, 0);
            FirstPageTexts[i].DOFade(1, 0.5f);
        }

        LevelPages[0].anchoredPosition = new Vector2(0, -50);
        LevelPages[0].DOAnchorPosY(0, 1);

        // The first dot is shown full and the rest at 0.4, the same two alphas ScrollRectDoSnap
        // uses when it moves the highlight.
        for (int i = 0; i < LevelDots.Length; i++)
        {
            if (i != 0)
            {
                LevelDots[i].DOFade(0.4f, 0.5f);
            }
            else
            {
                LevelDots[i].DOFade(1, 0.5f);
            }
        }

        Invoke("DisableIntrupptEvent", 1);
    }

    public void ClickedConnect()
    {
        if (IfConnectLocked)
        {
            // Cancelling first restarts the 3-second timer, so a second tap doesn't hide the label
            // early.
            CancelInvoke("HideClickedConnectLabel");
            Color C = ConnectLocked.color;
            ConnectLocked.color = new Color(C.r, C.g, C.b, 0);
            ConnectLocked.DOFade(1, 0.5f);
            Color C2 = ConnectLockedText.color;
            ConnectLockedText.color = new Color(C2.r, C2.g, C2.b, 0);
            ConnectLockedText.DOFade(1, 0.5f);
            Invoke("HideClickedConnectLabel", 3f);
        }
        else
        {
            if (BackendHelper.ConnectAllowed)
            {
                // Without a Facebook login, the sign-in screen opens and the logo turns white. A
                // logged-in player goes straight to the logged-in screen.
                if (!BackendHelper.IfFBLoggedIn())
                {
                    ConnectScreen.SetActive(true);
                    LogoImg.color = Color.white;
                }
                else
                {
                    if (BackendHelper.ShowAds)
                    {

                        BackendHelper.BannerAd.Hide();
                    }

                    ConnectScreenLogged.SetActive(true);
                }
            }
            else
            {
                MobileNativePopups.OpenAlertDialog("Temporarily Down", "Connect mode is currently down for maintenance. We should be back online shortly.", "Okay!", () => { });
            }
        }
    }

    void HideClickedConnectLabel()
    {
        ConnectLocked.DOFade(0, 0.5f);
        ConnectLockedText.DOFade(0, 0.5f);
    }

    public void ConnectFBButton()
    {
        // The logged-in screen is shown at once. SetConnectInfo or LoginFailed then hide or show
        // its loading and error objects when the backend events fire.
        BackendHelper.ConnectWithFacebook();
        ConnectScreen.SetActive(false);
        ConnectScreenLogged.SetActive(true);
    }

    public void ConnectGoogleButton()
    {

    }

    public void ConnectDisableLoading()
    {
        ConnectLoading.SetActive(false);
        if (BackendHelper.ShowAds)
        {

            BackendHelper.BannerAd.Hide();
        }
    }

    public void ConnectScreenSuccessfullAuth()
    {
        ConnectScreen.SetActive(false);
        ConnectScreenLogged.SetActive(true);
    }

    public void ClickedConnectExit()
    {
        ConnectScreen.SetActive(false);
        LogoImg.color = InitLogoColor;
    }

    public void ClickedSettings()
    {
        SettingsScreen.SetActive(true);
    }

    void DisableIntrupptEvent()
    {
        IntrupptEvents.SetActive(false);
    }

    public void ClickedExitFromSettings()
    {
        SettingsScreen.SetActive(false);
    }

    void DisableSettings()
    {
        IntrupptEvents.SetActive(false);
        SettingsScreen.gameObject.SetActive(false);
    }

    public void ClickedLevelBack()
    {
        IntrupptEvents.SetActive(true);
        // Reverses ClickedPlay over the same timings, with input blocked until DisableLevelScreen
        // runs 0.5 seconds later.
        LevelPages[0].DOAnchorPosX(0, 0.5f);

        for (int i = 0; i < LevelDots.Length; i++)
        {
            LevelDots[i].DOFade(0, 0.5f);
        }

        for (int i = 0; i < FirstPageCircles.Length; i++)
        {
            FirstPageCircles[i].DOFade(0, 0.5f);
        }

        for (int i = 0; i < FirstPageTexts.Length; i++)
        {
            FirstPageTexts[i].DOFade(0, 0.5f);
        }

        LogoAnim.transform.DOLocalMoveY(LogoInitPosY, 1);
        LogoAnim.transform.DOScale(Vector3.one, 1);

        MainScreen.DOAnchorPosX(0, 1);

        ScrollPanel.DOAnchorPosX(0, 0.5f);

        // Indices 0 to 2 are used directly, so Backgrounds needs at least three entries.
        Backgrounds[1].DOFade(0, 0.5f);
        Backgrounds[2].DOFade(0, 0.5f);
        Backgrounds[0].DOFade(1, 0.5f);

        // Hidden during the transition and shown again by DisableLevelScreen.
        LvlBackButton.SetActive(false);

        Invoke("DisableLevelScreen", 0.5f);
    }

    void DisableLevelScreen()
    {
        IntrupptEvents.SetActive(false);
        LevelScreen.gameObject.SetActive(false);
        LvlBackButton.SetActive(true);
    }

    public void LogoTweek()
    {
        // The scale is reset first so that a tap during a running shake starts from 1, not from a
        // scale the shake has already changed.
        LogoAnim.transform.localScale = Vector3.one;
        // Negating the Animator parameter reverses the logo animation's playback direction on each
        // tap.
        LogoAnim.SetFloat("SpeedMultiplier", LogoAnim.GetFloat("SpeedMultiplier") * -1);

        // Shakes for 1 second with strength 0.5, 5 vibrations and randomness 40, and the shake
        // fades out toward the end.
        LogoAnim.transform.DOShakeScale(1, 0.5f, 5, 40, true);
    }

    #endregion

}
