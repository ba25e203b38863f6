/*
 * Runs play in this scene. It loads a level's code into Env and builds it, shows the level title,
 * reacts to wins, and restarts the level, advances to the next one or returns to the menu.
 * Progress goes through ReInstansiateLvl. It resets the player and the static switch flags, then
 * picks a tutorial, the next listed level or the menu, and calls OnStartLevel or Env.Generate. A
 * double tap in Update opens or closes an alternate view through DblTap, ZenModeActivated and
 * ZenModeDeactivated. State is shared through static flags on other classes and through
 * PlayerPrefs keys that store tutorial and level progress.
 */
using UnityEngine;
using TheNextFlow.UnityPlugins;
using System.Collections.Generic;
using DG;
using DG.Tweening;
using GameSparks.Core;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.SceneManagement;

/// <summary>
/// Must sit on the camera object, because Awake and ApplyCamSmoothnes read Camera, ProCamera2D and
/// ProCamera2DTransitionsFX from this same GameObject.
/// </summary>
public class LevelManager : MonoBehaviour {
    #region STUFF

    public Material ZenMat;
    /// <summary>
    /// FitTarget is what the camera follows while the alternate view is open. InvertColor is the
    /// transform that DblTap scales up and down as the transition effect for that view.
    /// </summary>
    public Transform FitTarget, InvertColor;
    public GameObject Player;
    public DrawEnvironment Env;
    public Image RestartBtn, Vignette, Gesture_DblTap;
    public Text ExitBtn;
    /// <summary>
    /// Maximum seconds between two clicks for Update to count a double tap. With 0.5, clicks at 3.0
    /// s and 3.4 s call DblTap, but clicks at 3.0 s and 3.6 s do not.
    /// </summary>
    public float tapSpeed = .5f;
    [HideInInspector]
    public float FitOrthoSize = 10;
    public GameObject ZenColliders;
    public LevelsHandler GameLevels;
    public Text LevelLabel, LevelSub, DblTapStartIns;
    /// <summary>
    /// ReInstansiateLvl picks from this array by level group, one color per nine levels. It needs
    /// an entry for every group in GameLevels.LevelsList.
    /// </summary>
    public Color[] BackgroundTransition;
    public AudioSource LevelWin, LevelLose, NextLevelTransition;
    public LevelEditor LevelEditorGb;
    public GameObject SmartEndLvl3;
    public Text GameObjTxt;
    public GameObject InstructionTxt, Button_Ins, HelpHighlighter;

    /// <summary>
    /// DblTap sets this when the player was already still and not rotating as the view opened.
    /// ZenModeDeactivated then leaves the movement AI and the animator disabled, and clears the
    /// flag.
    /// </summary>
    private bool IfNotStoppedByBlock;
    [HideInInspector]
    public bool HelpLvl;
    [HideInInspector]
    public int CurLvlIndex;
    [HideInInspector]
    public string CurLvlData, CurLvlName, CurLvlSub;
    /// <summary>
    /// Instruction objects made by the tutorial builders: InsLvl2 and Ins2Lvl2 come from HelpLvl3,
    /// InsDestroy from HelpLvl2.
    /// </summary>
    private GameObject InsLvl2;
    private TextMesh Ins2Lvl2;
    private GameObject InsDestroy;
    [HideInInspector]
    public float lastTapTime = 0;
    private Camera CurCam;
    private CharacterMoveAI PlayerCharAI;
    private Animator PlayerAnim;
    private Rigidbody PlayerRb;
    /// <summary>
    /// Time of the last accepted view change. DblTap ignores any call within one second of it.
    /// </summary>
    private float OldModeChangeTime;
    private ProCamera2DTransitionsFX CamTransition;
    /// <summary>
    /// FadeOutVignette starts the fade in FixedUpdate. DontFade makes a tutorial reload skip the
    /// camera enter transition once; HelpLvl2 or HelpLvl3 then clear it.
    /// </summary>
    private bool FadeOutVignette, DontFade;
    private float val;
    /// <summary>
    /// Counts physics steps since the vignette fade began; FixedUpdate derives val as Count / 200.
    /// </summary>
    private int Count;
    [HideInInspector]
    public bool SelfGenerated, DontDoZen, Lvl3SmartWin;

    #endregion

    #region UNITY_FUNCTIONS

    /// <summary>
    /// Subscribes to the static win and color-switch events, and OnDestroy removes both handlers so
    /// a destroyed instance is not left subscribed. It caches the player components that Update and
    /// the view methods use, and starts the camera at size 6, the size every reset tweens back to.
    /// </summary>
    void Awake () {

        Vignette.material.SetFloat ("_Power", .7f);
        ActivateDeactivateWin.OnClicked += ChangedWinVal;
        ActivateDeactivateColorTrig.OnClicked += ChangeVal;

        PlayerCharAI = Player.GetComponent<CharacterMoveAI> ();
        PlayerAnim = Player.GetComponent<Animator> ();
        PlayerRb = Player.GetComponent<Rigidbody> ();
        CamTransition = GetComponent<ProCamera2DTransitionsFX> ();
        CurCam = GetComponent<Camera> ();
        CurCam.orthographicSize = 6;
    }

    /// <summary>
    /// Handles changes of the color switches. During the second tutorial the green switch shows the
    /// double-tap instruction. With CurLvlIndex 6 the green switch forces a view toggle through
    /// DblTap and blocks manual double taps until OnStartLevel recomputes DontDoZen.
    /// </summary>
    private void ChangeVal () {
        // InsLvl2 is destroyed once the alternate view has been opened in the tutorial.
        if (ActivateDeactivateColorTrig.GreenSwitch && MenuUIHandler.HelpLvl2 && InsLvl2 != null) {
            InsLvl2.SetActive (true);
        }
        if (CurLvlIndex == 6 && ActivateDeactivateColorTrig.GreenSwitch) {
            DontDoZen = true;
            DblTap ();
        }
    }

    /// <summary>
    /// Has two entry paths. Custom code in CurLvlData is built directly with SelfGenerated set, and
    /// the sub label's fade-in chains into FadeOutLabels. Otherwise a nonzero CurLvlIndex starts
    /// that listed level, then moves this camera by the player's x and z.
    /// </summary>
    void OnEnable () {
        if (!string.IsNullOrEmpty (CurLvlData)) {
            Env.LevelCode = CurLvlData;

            if (!string.IsNullOrEmpty (CurLvlName)) {
                LevelLabel.text = CurLvlName;
                LevelLabel.DOFade (1, 3f);
            }

            if (!string.IsNullOrEmpty (CurLvlSub)) {
                LevelSub.text = CurLvlSub;
                LevelSub.DOFade (1, 2f).SetDelay (2f).OnComplete(FadeOutLabels);
            }

            SelfGenerated = true;
            Env.Generate ();
            Env.GenerateDecorations ();
        } else if (CurLvlIndex != 0) {
            OnStartLevel (CurLvlIndex);
            transform.position += new Vector3 (Player.transform.position.x, 0, Player.transform.position.z);
        }
    }

    public void ShowDblTapGesture () {
        if (Gesture_DblTap != null) {
            Gesture_DblTap.gameObject.SetActive (true);
            Gesture_DblTap.DOFade (1, .5f);
        }
    }

    public void ApplyCamSmoothnes () {
        GetComponent<ProCamera2D> ().HorizontalFollowSmoothness = .15f;
        GetComponent<ProCamera2D> ().VerticalFollowSmoothness = .15f;
    }

    void OnDestroy () {
        ActivateDeactivateWin.OnClicked -= ChangedWinVal;
        ActivateDeactivateColorTrig.OnClicked -= ChangeVal;
    }

    /// <summary>
    /// Runs on every change of the win flag but acts only once it is true.
    /// </summary>
    private void ChangedWinVal () {
        if (ActivateDeactivateWin.LevelWin) {

            // On the last listed level CurLvlIndex equals the list count. The music fades out over
            // 6 s, the last block's background fades out after a 4 s delay, and the first block's
            // background fades in after a 6 s delay.
            if (CurLvlIndex == GameLevels.LevelsList.Count) {
                Env.GetComponent<AudioSource> ().DOFade (0, 6f);
                Env.Blocks [Env.Blocks.Count - 1].Background.DOFade (0, 6f).SetDelay (4f);
                Env.Blocks [0].Background.DOFade (1, 3f).SetDelay (6f);
            }

            // During the initial help level the win sound is replaced. The music fades and
            // GameObjTxt fades in over 0.5 s, then fades out after a 6 s delay.
            if (!MenuUIHandler.InitHelpLvl) {
                LevelWin.Play ();
            }
            else {
                Env.GetComponent<AudioSource> ().DOFade (0, 6f);
                GameObjTxt.gameObject.SetActive(true);
                GameObjTxt.DOFade(1f, .5f);
                GameObjTxt.DOFade(0, .5f).SetDelay (6f);
            }

            InvertColor.gameObject.SetActive (false);
            // Running camera tweens are killed first so an earlier zoom cannot fight this one.
            CurCam.DOKill (false);
            // Tween time grows with the distance from size 6. From size 10 the zoom takes |10 − 6|
            // × 0.5 = 2 s, and at size 6 it takes 0 s.
            CurCam.DOOrthoSize (6, Mathf.Abs (CurCam.orthographicSize - 6f) * .5f);

            if (Env.OnlyFallBlock != null) {
                Vector3 _lastPos = Env.OnlyFallBlock.transform.localPosition;
                // SmartEndLvl3 appears only when CurLvlIndex is 4 and the falling block ends at a
                // local x and z that both round to 1.
                if (CurLvlIndex == 4 && Mathf.RoundToInt (_lastPos.x) == 1 && Mathf.RoundToInt (_lastPos.z) == 1) {
                    SmartEndLvl3.SetActive (true);
                }
            }
        }
    }

    /// <summary>
    /// Clears the parsed custom level code, name and sub, and the second-tutorial flag. It then
    /// plays a black exit transition and reloads the scene once DurationExit seconds have passed.
    /// </summary>
    public void BackToMenu () {
        BackendHelper.ParsedCode = string.Empty;
        BackendHelper.ParsedName = string.Empty;
        BackendHelper.ParsedSub = string.Empty;
        MenuUIHandler.HelpLvl2 = false;
        CamTransition.BackgroundColorExit = Color.black;
        CamTransition.UpdateTransitionsColor ();
        CamTransition.TransitionExit ();
        Invoke ("ReloadScene", CamTransition.DurationExit);
    }

    /// <summary>
    /// Shows an interstitial only when ads are on and one is already loaded. Otherwise it does
    /// nothing.
    /// </summary>
    public void ShowInterAds () {
        if (BackendHelper.ShowAds && BackendHelper.Interstitial.IsLoaded ())
            BackendHelper.Interstitial.Show ();
    }
    public void UnfocusedShowPopup () {
        Player.GetComponent<CharacterMoveAI>().ShowPopUp();
    }

    #endregion

    #region OTHER_FUNCTIONS

    /// <summary>
    /// Tears the running level down without loading another. It closes the alternate view, detaches
    /// and hides the player, stops scheduled calls, removes the built blocks and decorations,
    /// destroys WinTrigger entries 0 to 3, clears the static mode and switch flags, and leaves the
    /// player AI disabled.
    /// </summary>
    public void UnfocusLvl () {
        ZenModeDeactivated ();
        Player.SetActive (false);
        Player.transform.SetParent (null);
        CharacterMoveAI _PlayerAI = Player.GetComponent<CharacterMoveAI> ();
        _PlayerAI.CancelInvoke ();
        _PlayerAI.DistanceTravelled = 0;
        _PlayerAI.IfRotating = false;
        Env.RevertGenerated ();
        Env.RevertDecorations ();
        // Stops this manager's own pending Invoke calls, such as a scheduled ZenModeActivated or
        // ZenModeDeactivated.
        base.CancelInvoke ();
        InvertColor.DOKill ();
        InvertColor.transform.localScale = Vector3.zero;
        _PlayerAI.StartControling = false;

        Destroy (_PlayerAI.WinTrigger[0]);
        Destroy (_PlayerAI.WinTrigger[1]);
        Destroy (_PlayerAI.WinTrigger[2]);
        Destroy (_PlayerAI.WinTrigger[3]);
        Player.GetComponent<Rigidbody> ().velocity = Vector3.zero;
        Player.GetComponent<Animator> ().SetBool ("Null", true);
        if (_PlayerAI.Shad != null)
            _PlayerAI.Shad.SetActive (false);
        _PlayerAI.Ch_Anim.SetBool ("Win", false);
        _PlayerAI.PauseControls = false;
        OnChangeMode.IfZen = false;
        ActivateDeactivateWin.LevelWin = false;
        ActivateDeactivateColorTrig.RedSwitch = false;
        ActivateDeactivateColorTrig.GreenSwitch = false;
        ActivateDeactivateColorTrig.BlueSwitch = false;
        ActivateDeactivateColorTrig.YellowSwitch = false;

        CurCam.DOKill (false);
        CurCam.DOOrthoSize (6, Mathf.Abs (CurCam.orthographicSize - 6f) * .5f);
        _PlayerAI.enabled = false;
    }

    /// <summary>
    /// Runs 4 s after the first-time player's first win. It sets MenuUIHandler.DontFade, then
    /// reloads the active scene.
    /// </summary>
    private void ShowMenu () {
        MenuUIHandler.DontFade = true;
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
    }
    
    /// <summary>
    /// The static flags are cleared before the reload because static fields keep their values
    /// across scene loads.
    /// </summary>
    private void ReloadScene () {
        OnChangeMode.IfZen = false;
        ActivateDeactivateWin.LevelWin = false;
        ActivateDeactivateColorTrig.RedSwitch = false;
        ActivateDeactivateColorTrig.GreenSwitch = false;
        ActivateDeactivateColorTrig.BlueSwitch = false;
        ActivateDeactivateColorTrig.YellowSwitch = false;
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
    }

    /// <summary>
    /// Called by the Show me button of the connect mode alert. It sets the static
    /// ShowConnectModeWin flag and reloads the scene.
    /// </summary>
    void PreviewConnectMode () {
        MenuUIHandler.ShowConnectModeWin = true;
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
    }

    /// <summary>
    /// Restarts the current level when NextLevel is false, or moves on after a win when it is true.
    /// </summary>
    public void ReInstansiateLvl (bool NextLevel = false) {
        // On the first win while NewPlayer is still 0, the camera rises 16 units over 5 s, the
        // vignette starts fading, NewPlayer becomes 1, and ShowMenu reloads the scene 4 s later.
        // No other branch runs.
        if (PlayerPrefs.GetInt ("NewPlayer", 0) == 0 && NextLevel) {
            transform.DOLocalMoveY (transform.localPosition.y + 16f, 5).SetEase (Ease.InOutSine);
            FadeOutVignette = true;
            PlayerPrefs.SetInt ("NewPlayer", 1);
            MenuUIHandler.InitHelpLvl = false;
            Invoke ("ShowMenu", 4f);
        } else {
            if (NextLevel) {
                if (HelpLvl || MenuUIHandler.HelpLvl2) {
                    // Help levels reload CurLvlIndex from the saved CurLvl before the increment
                    // below. For example, with CurLvl 2 after the first tutorial, the index
                    // becomes 2, CurLvl is then saved as 3, and the increment gives 3. That is not
                    // above CurLvl, so level 3 loads normally.
                    CurLvlIndex = PlayerPrefs.GetInt ("CurLvl");
                    RestartBtn.gameObject.SetActive (true);
                    ExitBtn.gameObject.SetActive (true);
                }
                // A won custom level never advances. If the editor is open its upload UI appears;
                // otherwise AttemptedALevel is called with true for another user's level and the
                // scene goes back to the menu.
                if (SelfGenerated) {
                    if (LevelEditorGb.gameObject.activeSelf)
                        LevelEditorGb.DoBringUploadUI ();
                    else {
                        if (BackendHelper.ParsedSub != BackendHelper.UserName)
                            BackendHelper.AttemptedALevel (BackendHelper.ParsedCode, true);
                        BackToMenu ();
                    }
                } else {
                    if (HelpLvl) {
                        Destroy (InsDestroy);
                        HelpLvl = false;
                        PlayerPrefs.SetInt ("PlayedHelpB", 1);
                        PlayerPrefs.SetInt ("CurLvl", 3);
                    }
                    else if (MenuUIHandler.HelpLvl2) {
                        MenuUIHandler.HelpLvl2 = false;
                        PlayerPrefs.SetInt ("PlayedHelp2", 1);
                        PlayerPrefs.SetInt ("CurLvl", 5);
                    }
                    CurLvlIndex++;
                }
            }
            // Once the index passes the end of LevelsList, a listed level returns to the menu.
            if (CurLvlIndex > GameLevels.LevelsList.Count && !SelfGenerated)
                BackToMenu ();
            else {
                // This equals !(SelfGenerated && NextLevel). The reset runs for every restart and
                // every listed level, but not for a won custom level, which already left above.
                if (SelfGenerated && !NextLevel || !SelfGenerated) {
                    // Every running tween stops, including label and camera fades, before the
                    // reset starts new ones.
                    DOTween.KillAll ();
                    ZenModeDeactivated ();
                    Player.SetActive (false);
                    Player.transform.SetParent (null);
                    CharacterMoveAI _PlayerAI = Player.GetComponent<CharacterMoveAI> ();
                    _PlayerAI.CancelInvoke ();
                    _PlayerAI.DistanceTravelled = 0;
                    _PlayerAI.IfRotating = false;
                    Env.RevertGenerated ();
                    base.CancelInvoke ();
                    InvertColor.DOKill ();
                    InvertColor.transform.localScale = Vector3.zero;
                    _PlayerAI.StartControling = false;

                    Destroy (_PlayerAI.WinTrigger[0]);
                    Destroy (_PlayerAI.WinTrigger[1]);
                    Destroy (_PlayerAI.WinTrigger[2]);
                    Destroy (_PlayerAI.WinTrigger[3]);
                    Player.GetComponent<Rigidbody> ().velocity = Vector3.zero;
                    Player.GetComponent<Animator> ().SetBool ("Null", true);
                    Player.GetComponent<CapsuleCollider> ().enabled = true;
                    _PlayerAI.PauseControls = false;
                    OnChangeMode.IfZen = false;
                    ActivateDeactivateWin.LevelWin = false;
                    ActivateDeactivateColorTrig.RedSwitch = false;
                    ActivateDeactivateColorTrig.GreenSwitch = false;
                    ActivateDeactivateColorTrig.BlueSwitch = false;
                    ActivateDeactivateColorTrig.YellowSwitch = false;
                    // ShowPopUp is skipped while DontFade is set for a tutorial reload.
                    if (!DontFade)
                        _PlayerAI.ShowPopUp ();

                    // Both labels drop to zero alpha at once, so the next fade-in starts from
                    // invisible.
                    LevelLabel.color = new Color (LevelLabel.color.r, LevelLabel.color.g, LevelLabel.color.b, 0);
                    LevelSub.color = new Color (LevelSub.color.r, LevelSub.color.g, LevelSub.color.b, 0);

                    CurCam.DOKill (false);
                    CurCam.DOOrthoSize (6, Mathf.Abs (CurCam.orthographicSize - 6f) * .5f);
                    _PlayerAI.enabled = false;

                    // When another user's custom level is restarted, AttemptedALevel is called
                    // without the second argument.
                    if (SelfGenerated && BackendHelper.ParsedSub != BackendHelper.UserName)
                        BackendHelper.AttemptedALevel (BackendHelper.ParsedCode);
                }

                if (NextLevel) {
                    if (!SelfGenerated) {
                        bool _TutorialLoaded = false;
                        // Acts only when the index first goes beyond the saved CurLvl. Because &&
                        // binds tighter than ||, index 3 pairs with PlayedHelpB and index 5 with
                        // PlayedHelp2; a value other than 1 loads the tutorial in place of the
                        // level.
                        if (CurLvlIndex > PlayerPrefs.GetInt ("CurLvl")) {
                            if (CurLvlIndex == 3 && PlayerPrefs.GetInt ("PlayedHelpB") != 1 || CurLvlIndex == 5 && PlayerPrefs.GetInt ("PlayedHelp2") != 1) {
                                OnChangeMode.IfZen = false;
                                ActivateDeactivateWin.LevelWin = false;
                                ActivateDeactivateColorTrig.RedSwitch = false;
                                ActivateDeactivateColorTrig.GreenSwitch = false;
                                ActivateDeactivateColorTrig.BlueSwitch = false;
                                ActivateDeactivateColorTrig.YellowSwitch = false;
                                Env.RevertDecorations ();
                                _TutorialLoaded = true;
                                ActivateDeactivateWin.LevelWin = false;
                                InvertColor.gameObject.SetActive (true);
                                if (!DontFade) {
                                    CamTransition.BackgroundColorExit = BackgroundTransition[0];
                                    CamTransition.UpdateTransitionsColor ();
                                    CamTransition.TransitionEnter ();
                                    NextLevelTransition.Play ();
                                }

                                if (CurLvlIndex == 3)
                                    HelpLvl2 ();
                                else if (CurLvlIndex == 5)
                                    HelpLvl3 ();
                            } else {
                                // With no tutorial due, the new index is saved as progress.
                                // Reaching index 10 opens a native alert whose Show me button
                                // calls PreviewConnectMode.
                                PlayerPrefs.SetInt ("CurLvl", CurLvlIndex);
                                if (CurLvlIndex == 10) {
                                    MobileNativePopups.OpenAlertDialog ("Connect Mode Unlocked", "You've just unlocked the connect mode now you can create and share your custom levels and even try others' aswell.", "Show me", "Okay", () => PreviewConnectMode (), delegate { });
                                }
                            }
                        }
                        // _TutorialLoaded is set when a tutorial replaced the normal next level. In
                        // that case the normal level load is skipped.
                        if (!_TutorialLoaded) {
                            // Runs for both new and already reached levels, but not when a
                            // tutorial was loaded above.
                            NextLevelTransition.Play ();
                            // Interstitials appear on indexes above 5 that divide by 3, so 6, 9,
                            // 12 and so on, if ads are on and one is loaded.
                            if (CurLvlIndex > 5 && CurLvlIndex % 3 == 0 && BackendHelper.ShowAds && BackendHelper.Interstitial.IsLoaded ())
                                BackendHelper.Interstitial.Show ();
                            // Integer division groups levels by nine. Levels 1–9 give 0 and 10–18
                            // give 1; level 12 gives 11 / 9 = 1, which picks the enter color.
                            int _LevelMapIndex = Mathf.FloorToInt ((CurLvlIndex - 1) / 9);
                            CamTransition.BackgroundColorEnter = BackgroundTransition[_LevelMapIndex];
                            CamTransition.UpdateTransitionsColor ();
                            CamTransition.TransitionEnter ();
                            Env.RevertDecorations ();
                            OnStartLevel (CurLvlIndex);
                            ActivateDeactivateWin.LevelWin = false;
                            InvertColor.gameObject.SetActive (true);
                            RestartBtn.gameObject.GetComponent<Button>().enabled = true;
                            ExitBtn.gameObject.GetComponent<Button>().enabled = true;
                        }
                    }
                } else {
                    // Restart path: on index 4 the double-tap hints are hidden, then Env rebuilds
                    // the level code it already holds.
                    if (CurLvlIndex == 4 && Gesture_DblTap != null && DblTapStartIns != null) {
                        Gesture_DblTap.gameObject.SetActive (false);
                        DblTapStartIns.gameObject.SetActive (false);
                    }
                    Env.Generate ();
                }
            }
        }
    }

    /// <summary>
    /// Builds the first tutorial from a fixed level code in place of a listed level. PlayedHelpB is
    /// 2 while it runs and becomes 1 when it is won, so OnStartLevel can tell it was started but
    /// not finished. Restart and exit are hidden, and its instruction object is kept in InsDestroy
    /// for ZenModeActivated to update.
    /// </summary>
    void HelpLvl2 () {
        PlayerPrefs.SetInt ("PlayedHelpB", 2);
        if (!DontFade) {
            CamTransition.BackgroundColorEnter = new Color (.894f, 1, 1);
            CamTransition.UpdateTransitionsColor ();
            CamTransition.TransitionEnter ();
        } else
            DontFade = false;

        DontDoZen = true;
        Env.LevelCode = "1000 000 001 002 003 004 005 006 0000703017 107 207 307 407 607 707 706 705 704 703 702 701 700 600 500 400 300 200 100 050068";
        Env.Generate ();
        Env.GenerateDecorations ();
        RestartBtn.gameObject.SetActive (false);
        ExitBtn.gameObject.SetActive (false);
        // Moves the fit target 5 units on x and z, which shifts where the camera centers in the
        // alternate view.
        FitTarget.localPosition += new Vector3 (5, 0, 5);
        InstructionTxt _Ins = Instantiate (InstructionTxt, new Vector3 (5, 7, 8), InstructionTxt.transform.rotation).GetComponent<InstructionTxt> ();
        _Ins.Player = Player.transform;
        _Ins.Text = "A trip to alternate\nreality might help\n*Double Tap*";
        _Ins.ExitDuration = -1;
        _Ins.ToggleZen = true;
        HelpLvl = true;
        InsDestroy = _Ins.gameObject;
    }

    /// <summary>
    /// Builds the second tutorial the same way, with PlayedHelp2 following the same 2-then-1
    /// scheme. It sets MenuUIHandler.HelpLvl2 so the switch and view methods run their tutorial
    /// steps. It creates two instructions under Env: Ins2Lvl2, whose text ZenModeActivated
    /// rewrites, and InsLvl2, which ChangeVal activates and ZenModeActivated destroys.
    /// </summary>
    public void HelpLvl3 () {
        PlayerPrefs.SetInt ("PlayedHelp2", 2);
        if (SmartEndLvl3.activeSelf)
            SmartEndLvl3.SetActive (false);
        if (!DontFade) {
            CamTransition.BackgroundColorEnter = new Color (.894f, 1, 1);
            CamTransition.UpdateTransitionsColor ();
            CamTransition.TransitionEnter ();
        } else
            DontFade = false;

        DontDoZen = true;
        Env.LevelCode = "1000 100 0100103011 102 103 104 105 106 202 0300204 000000821 012 010072 010082 010092 010102 0201005 03010 04010 05010 06010 070100307110 709 708 707 706 705 704 703 702 701 700 600 500 400 300 020003 #503 #603 #703 #803 #502 #602 #702 #802 #501 #601 #701 #801";
        Env.Generate ();
        Env.GenerateDecorations ();
        RestartBtn.gameObject.SetActive (false);
        ExitBtn.gameObject.SetActive (false);
        MenuUIHandler.HelpLvl2 = true;
        InstructionTxt _Ins = Instantiate (InstructionTxt, new Vector3 (5, -3.5f, 0), InstructionTxt.transform.rotation).GetComponent<InstructionTxt> ();
        _Ins.Player = Player.transform;
        _Ins.Text = "\n\nAnother block with\n*same mark* will interact";
        _Ins.ExitDuration = -1;
        _Ins.transform.SetParent (Env.transform);
        Ins2Lvl2 = _Ins.gameObject.GetComponent<TextMesh> ();
        InstructionTxt _InsZen = Instantiate (InstructionTxt, new Vector3 (2, 5, 12), InstructionTxt.transform.rotation).GetComponent<InstructionTxt> ();
        _InsZen.Player = Player.transform;
        _InsZen.NonRanged = true;
        _InsZen.ToggleZen = true;
        _InsZen.DoStart();
        _InsZen.Text = "Double tap to see which\nblock it triggered";
        _InsZen.ExitDuration = -1;
        _InsZen.transform.SetParent (Env.transform);
        InsLvl2 = _InsZen.gameObject;
    }

    /// <summary>
    /// Puts the shadow under the player at the fixed ShadowGroundOffset height, keeping the
    /// player's x and z.
    /// </summary>
    public void CalibrateLvlCharShadow () {
        if (PlayerCharAI.Shad != null) {
            Vector3 _CharPos = PlayerCharAI.transform.position;
            PlayerCharAI.Shad.transform.position = new Vector3 (_CharPos.x, PlayerCharAI.ShadowGroundOffset, _CharPos.z);
        }
    }

    /// <summary>
    /// Level is one-based and Level − 1 indexes LevelsList, so 0 or a value above the list count
    /// makes the list lookup throw.
    /// </summary>
    public void OnStartLevel (int Level) {
        Analytics.CustomEvent ("OnStartLevel", new Dictionary<string, object> {
            { "currentlevel", CurLvlIndex }
        });

        int _Ind = Level - 1;
        // The first two levels, indexes 0 and 1, block the double-tap toggle.
        if(_Ind < 2)
            DontDoZen = true;
        else
            DontDoZen = false;
        
		Env.LevelCode = GameLevels.LevelsList[_Ind].LevelCode;
        LevelLabel.text = GameLevels.LevelsList[_Ind].Label;
        LevelSub.text = GameLevels.LevelsList[_Ind].Sub;
        LevelLabel.DOFade (1, 3f);
        LevelSub.DOFade(1, 2f).SetDelay(2f).OnComplete(FadeOutLabels);
        SelfGenerated = false;
        Env.Generate ();
        Env.GenerateDecorations ();
        if (SmartEndLvl3.activeSelf)
            SmartEndLvl3.SetActive (false);
        // This resumes an unfinished tutorial. If PlayedHelpB is still 2 on level 2, or
        // PlayedHelp2 is still 2 on level 4, the level just built is skipped at once with DontFade
        // set, so ReInstansiateLvl can load the tutorial without the camera transition.
        if (_Ind == 1 && PlayerPrefs.GetInt ("PlayedHelpB") == 2) {
            DontFade = true;
            ReInstansiateLvl (true);
        }
        else if (_Ind == 3) {
            if (PlayerPrefs.GetInt ("PlayedHelp2") == 2) {
                DontFade = true;
                ReInstansiateLvl (true);
            }
            else {
                // Otherwise level 4 shows the double-tap gesture and its instruction text.
                Gesture_DblTap.GetComponent<Image> ().enabled = true;
                Gesture_DblTap.gameObject.SetActive (true);
                Gesture_DblTap.DOFade (1, .5f);
                DblTapStartIns.gameObject.SetActive (true);
                DblTapStartIns.DOFade (1, .5f);
            }
        }
    }
    /// <summary>
    /// Runs when the sub label finishes fading in. The title fades out over 3 s after 1 s, and the
    /// sub over 2 s after 2 s.
    /// </summary>
    private void FadeOutLabels () {
        LevelLabel.DOFade (0, 3f).SetDelay (1);
        LevelSub.DOFade (0, 2f).SetDelay (2);
    }
    #endregion

    /// <summary>
    /// Escape shows an interstitial if ready, then returns to the menu.
    /// </summary>
    void Update () {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            ShowInterAds ();
            BackToMenu ();
        }
        // A click counts only before a win, after PlayerCharAI.InitShake is set, and while
        // DontDoZen is clear. lastTapTime updates on every counted click, so a third quick click
        // forms another double tap, which DblTap's one-second limit may reject.
        if (!ActivateDeactivateWin.LevelWin && PlayerCharAI.InitShake && !DontDoZen && Input.GetMouseButtonDown (0)) {
            if (Time.time - lastTapTime < tapSpeed)
                DblTap ();
            lastTapTime = Time.time;
        }
        // During a win the player is shown again if the alternate view hid it.
        if (ActivateDeactivateWin.LevelWin && !Player.activeSelf)
            Player.SetActive (true);
    }
    /// <summary>
    /// Power is 1 − Count/200, clamped between 0 and 0.7. It stays 0.7 up to step 60, reaches 0.35
    /// at step 130 and 0 at step 200, then stays at 0.
    /// </summary>
    private void FixedUpdate () {
        if (FadeOutVignette) {
            Count++;
            val = Count / 200f;
            Vignette.material.SetFloat ("_Power", Mathf.Clamp (1 - val, 0, .7f));
        }
    }

    /// <summary>
    /// Toggles the alternate view at most once per second. The effect is centered on the tap: the
    /// screen point is turned into a world point and pushed 20 units along InvertColor's forward
    /// axis.
    /// </summary>
    private void DblTap () {
        if (Time.time - OldModeChangeTime > 1f) {
            InvertColor.position = Camera.main.ScreenToWorldPoint (Input.mousePosition) + InvertColor.forward * 20;
            InvertColor.DOKill ();
            // Closing: the effect shrinks over 0.5 s and ZenModeDeactivated runs after 0.2 s.
            if (OnChangeMode.IfZen) {
                InvertColor.DOScale (new Vector3 (0, 0, 1), .5f);
                Invoke ("ZenModeDeactivated", .2f);
            }
            else {
                // Opening: a player that is already still is remembered in IfNotStoppedByBlock. A
                // controlled player is frozen by turning off its AI and animator and zeroing its
                // velocity. The effect grows over 2 s, IfZen is set and broadcast, and
                // ZenModeActivated runs 0.8 s later.
                if (PlayerRb.velocity.magnitude == 0 && !Player.GetComponent<CharacterMoveAI> ().IfRotating)
                    IfNotStoppedByBlock = true;
                if (PlayerCharAI.StartControling) {
                    PlayerCharAI.enabled = false;
                    PlayerAnim.enabled = false;
                    PlayerRb.velocity = Vector3.zero;
                }
                InvertColor.DOScale (new Vector3 (60, 60, 1), 2f).SetEase (Ease.InOutBack);
                OnChangeMode.IfZen = true;
                OnChangeMode.ChangedVal ();
                Invoke ("ZenModeActivated", .8f);
            }
            OldModeChangeTime = Time.time;
        }
    }

    /// <summary>
    /// Finishes opening the view. The camera follows FitTarget, tutorial texts switch to their
    /// alternate versions, the music pitch tweens to −1, decorations and the player are hidden,
    /// ZenColliders turn on, the buttons turn white, and the camera zooms to FitOrthoSize.
    /// </summary>
    void ZenModeActivated () {
        Camera.main.GetComponent<ProCamera2D> ().CameraTargets[0].TargetTransform = FitTarget;
        if(MenuUIHandler.HelpLvl2) {
            HelpHighlighter.SetActive (true);
            if (InsLvl2 != null) {
                Destroy (InsLvl2);
                Gesture_DblTap.gameObject.SetActive (false);
            }
            if (Ins2Lvl2 != null) {
                Ins2Lvl2.text = "\n\nOther block with same\nX Mark has been triggered";
            }
        }
        if (CurLvlIndex == 6) {
            Button_Ins.SetActive (true);
        }
        if (HelpLvl) {
            // On the first visit the InstructionTxt component has its pending calls cancelled and
            // is disabled, then its text is rewritten and it moves. Later visits only show it
            // again.
            InstructionTxt _Ins = InsDestroy.GetComponent<InstructionTxt> ();
            if (_Ins.enabled) {
                _Ins.CancelInvoke ();
                _Ins.enabled = false;
                InsDestroy.GetComponent<TextMesh> ().text = "Time freezes in this reality\nand the highlighted blocks\ncan be dragged around";
                InsDestroy.transform.position = new Vector3 (0, 2, 11);
            }
            if (InsDestroy != null)
                InsDestroy.gameObject.SetActive (true);
        }
        if (Gesture_DblTap != null) {
            if (CurLvlIndex == 4 || HelpLvl) {
                Gesture_DblTap.GetComponent<Image> ().enabled = false;
                if (CurLvlIndex == 4 && DblTapStartIns != null) {
                    DblTapStartIns.text = "The alternate reality unfolds\nevery secret of the level";
                    DblTapStartIns.DOColor (Color.white, .5f);
                    RectTransform _RT = DblTapStartIns.GetComponent<RectTransform> ();
                    _RT.DOAnchorPosY (_RT.anchoredPosition.y + 80, .5f);
                }
            }
        }
        Env.BGMSource.DOPitch (-1, 1.5f);
        Env.DecorationsParent.gameObject.SetActive (false);
        ZenColliders.SetActive (true);
        Player.SetActive (false);
        RestartBtn.color = Color.white;
        ExitBtn.color = Color.white;
        CurCam.DOKill (false);
        CurCam.DOOrthoSize (FitOrthoSize, Mathf.Abs (CurCam.orthographicSize - FitOrthoSize) * .5f);
    }

    /// <summary>
    /// Reverses ZenModeActivated. The AI and animator come back only for a controlled player that
    /// DblTap froze. A player that was already still stays disabled, and the flag is cleared for
    /// the next toggle.
    /// </summary>
    void ZenModeDeactivated () {
        OnChangeMode.IfZen = false;
        OnChangeMode.ChangedVal ();
        Env.BGMSource.DOPitch (1, 1.5f);
        Env.DecorationsParent.gameObject.SetActive (true);
        if (CurLvlIndex == 6)
            Button_Ins.SetActive (false);
        if (HelpLvl && InsDestroy != null)
            InsDestroy.SetActive (false);
        if (MenuUIHandler.HelpLvl2)
            HelpHighlighter.SetActive (false);
        if (PlayerCharAI.StartControling && !IfNotStoppedByBlock) {
            PlayerCharAI.enabled = true;
            PlayerAnim.enabled = true;
        }
        if (IfNotStoppedByBlock)
            IfNotStoppedByBlock = false;
        ZenColliders.SetActive (false);
        Player.SetActive (true);
        RestartBtn.color = new Color (.235f, .235f, .235f);
        ExitBtn.color = new Color (.235f, .235f, .235f);
        Camera.main.GetComponent<ProCamera2D> ().CameraTargets[0].TargetTransform = Player.transform;
        CurCam.DOKill (false);
        // A controlled player gets size 10, otherwise 6. Both durations use the distance from 6:
        // from size 14 the size-10 zoom takes 8 × 0.2 = 1.6 s.
        if (PlayerCharAI.StartControling)
            CurCam.DOOrthoSize (10, Mathf.Abs (CurCam.orthographicSize - 6f) * .2f);
        else
            CurCam.DOOrthoSize (6, Mathf.Abs (CurCam.orthographicSize - 6f) * .5f);
    }
}
