/*
 * Runs an in-game level editor. The user pans a selection cube over a 30-by-30 grid, places a
 * start block, and then stacks blocks whose type A and type B come from toolbar buttons. Each
 * placed block is recorded in LvlData, and its EditorPlatLookManager keeps its list index; most
 * attribute controls edit only the newest entry. Action switches between editing and playing:
 * entering play compiles LvlData into a space-separated level code, hands it to the LevelManager's
 * environment and later captures a screenshot, while leaving play restores the editor.
 * BackendHelper events are subscribed in Awake and removed in OnDestroy; they fill the user-level
 * list and report upload results. Most transitions are DOTween tweens, and whether an input panel
 * is open is tracked through its raycastTarget flag.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.Advertisements;
using TheNextFlow.UnityPlugins;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using GameSparks.Core;
using System.Collections.Generic;
using System.Text;

public class LevelEditor : MonoBehaviour
{
	public RectTransform              Toolbar;
	public RectTransform              EraserTool;          
	public RectTransform              ActionRect;
	public Text                       ActionTxt;
	public CameraPan                  Pan;
	public Transform                  CameraPanTarget;
	public Transform                  Loop_Bot;
	/// <summary>
	/// Every placed block in placement order, with entry 0 as the start block. An entry's list
	/// position matches its manager's Index, and most edit handlers act on the last entry.
	/// </summary>
	[HideInInspector]
	public List<EditorLvlInfo>        LvlData = new List<EditorLvlInfo>();
	/// <summary>
	/// ChangeDir cycles this 1→2→3→0→1, and Action writes it as the third character of the level
	/// code header.
	/// </summary>
	private    int                    Dir     = 1; //0 = bot, 1 = left, 2 = top, 3 = right
	/// <summary>
	/// Indexed by type A minus one, so the selected type A value n lights BtnsTypeA[n - 1].
	/// </summary>
	public Image[]                    BtnsTypeA;
	/// <summary>
	/// Indexed by type B minus one; entries 3 and 4 are enabled or greyed by
	/// TypeBElementsDisableControl.
	/// </summary>
	public Image[]                    BtnsTypeB;
	public Image                      BtnTypeARotate_Icon;
	public Image                      BtnTypeATurn_Icon;
	public Image[]                    BtnsTypeB_Icons;
	public Sprite                     RotateIconGreyscale;
	public Sprite                     RotateIconNormal;
	public Sprite                     TurnIconGreyscale;
	public Sprite                     TurnIconNormal;
	public Sprite                     SwitchIconGreyscale;
	public Sprite                     SwitchIconNormal;
	public Sprite                     StepUpDownIconGreyscale;
	public Sprite                     StepUpDownIconNormal;
	public Transform                  SelectionCube;
	public Transform                  SelectionTargetCube;
	public GameObject                 Block;
	public GameObject                 StartBlock;
	public RectTransform              InputPos;
	public Image                      InputDestination;
	public RectTransform              InputDestinationStickXYZ;
	public RectTransform              InputBeforeAfterToggle;
	public GameObject                 BeforeAfterToggleFill;
	public Image                      InputRGBY;
	public Image                      InputRGBYIcon;
	public Image                      InputAttrBX;
	public Text                       InputAttrBXInfo;
	public Image                      InputAttrBY;
	public Text                       InputAttrBYInfo;
	/// <summary>
	/// Indexed by AttrA, which cycles 0 to 3, so at least four sprites are needed.
	/// </summary>
	public Sprite[]                   RGBYIcons;
	/// <summary>
	/// These only accept raycasts while the enlarged position input is open, from ClickedInputPos
	/// until ClickedInputPosDisable.
	/// </summary>
	public Image[]                    GridBtns;
	public RectTransform              Canvas;
	public Transform                  EditorLvl;
	/// <summary>
	/// One background per world theme, indexed by CurWorld; OnEnable makes all of them transparent
	/// and Action fades in only the current one.
	/// </summary>
	public Image[]                    Background;
	public GameObject                 Vignette;
	public LevelManager               LvlMan;
	public GameObject                 ParentCanvasEditor;
	public Text                       InstructionTxt;
	public GameObject                 PlayerStartMarker;
	public GameObject                 InitDirectionMan;
	public Transform                  InitAngleMark;
	public Image                      InputSwitchBtnPanel;
	public Text                       InputSwitchBtnTxt;
	public Image                      MenuPanel;
	public Transform                  MenuPanelRect;
	public Image[]                    MenuPanelImgs;
	public GameObject                 LevelEditorVisuals;
	/// <summary>
	/// Indexed by world number; the current theme's button is shown at full scale and the others at
	/// 0.9.
	/// </summary>
	public Transform[]                WorldThemesBtns;
	/// <summary>
	/// Zero-based world theme; Action writes (CurWorld + 1) * 10 at the start of the level code.
	/// </summary>
	[HideInInspector] 
	public int                        CurWorld;
	/// <summary>
	/// Resting colour of type A buttons; DefaultBtnColor2 is the resting colour of type B buttons,
	/// and SelectedBtnColor marks the chosen one in either row.
	/// </summary>
	private Color                     DefaultBtnColor  = new Color(0.976f, 0.980f, 0.984f);
	private Color                     DefaultBtnColor2 = new Color(0.121f, 0.262f, 0.376f);
	private Color                     SelectedBtnColor = new Color(0.388f, 0.560f, 0.698f);
	// Private Variables
	private ProCamera2D               Cam;
	private Image                     InputPosImg;
	/// <summary>
	/// Slot 0 holds the selected type A and slot 1 the selected type B, both 1-based, with 0
	/// meaning nothing is selected.
	/// </summary>
	private int[]                     SelectedIndices = new int[2];
	private bool                      IfPlaying;
	private bool                      IfSelected;
	/// <summary>
	/// While either of these flags is set, SelectionNavigate moves the cubes and SelectionMoveTap
	/// does not place or erase blocks.
	/// </summary>
	private bool                      IfPosInputToggled;
	private bool                      IfDestinationInputToggled;
	private bool                      IfInitialized;
	private bool                      IfAfterMoving;
	/// <summary>
	/// Keeps UpdateSelectionCube from snapping the cube to the pan position while an input is open.
	/// AllowPanAndSelection clears it only after the eraser's scale-up tween completes.
	/// </summary>
	private bool                      DontPanFollow;
	/// <summary>
	/// The eraser's resting Y. The toolbar counts as unfolded when the eraser sits here and as
	/// folded when it sits 80 units lower.
	/// </summary>
	private float                     InitEraserAnchorPosY;
	private Vector2                   InitGridAnchorPos;
	private bool                      EraserSelected;
	/// <summary>
	/// MousePos and begin_time are recorded by SelectionMoveTapBegin. SelectionMoveTap treats a
	/// pointer that moved less than 10 pixels as a tap, and a tap shorter than 0.5 seconds as a
	/// short tap.
	/// </summary>
	private Vector3                   MousePos;
	private float                     begin_time;
	public GameObject                 UserLevelPanel;
	public GameObject                 Loading;
	public GameObject                 LoadingError;
	public GameObject                 UserLevelsGb;
	public RectTransform              UserLevelsScrollRect;
	public DrawEnvironment            Env;
	public Transform                  UploadDialog;
	public Image                      UploadDialogBtn;
	public Text                       UploadNameTxt;
	public GameObject                 CollPlane;
	public GameObject                 TapHoldInstruction;
	/// <summary>
	/// Stays false until the first switch to play. Every later switch to play calls
	/// UnfocusedShowPopup.
	/// </summary>
	private bool                      FirstTimeAction;

	/// <summary>
	/// Turns the start-direction marker 90 degrees and advances Dir so the new angle matches the
	/// new value. For example, from Dir 1 the marker turns to z = 135 and Dir becomes 2; the cycle
	/// returns to z = 225 with Dir 1, the pair RevertEditor restores.
	/// </summary>
	public void ChangeDir()
	{
		Vector3 Ang = Vector3.zero;
		switch (Dir)
		{
			case 1: 
				Ang = new Vector3(45f, 0, 135f); 
				Dir = 2;
				break;
			case 2:
				Ang = new Vector3(45f, 0, 45f);
				Dir = 3;
				break;
			case 3:
				Ang = new Vector3(45f, 0, 315f);
				Dir = 0;
				break;
			case 0:
				Ang = new Vector3(45f, 0, 225f);
				Dir = 1;
				break;
		}
		InitAngleMark.DOLocalRotate(Ang, 0.5f);
	}

	/// <summary>
	/// OnEnable reads Cam.CameraTargets, and Unity runs Awake before OnEnable, so the camera and
	/// the resting UI positions are cached here first.
	/// </summary>
	private void Awake()
	{
		Cam                  = Camera.main.GetComponent<ProCamera2D>();
		InitEraserAnchorPosY = EraserTool.anchoredPosition.y;
		InputPosImg          = InputPos.GetComponent<Image>();
		InitGridAnchorPos    = InputPos.anchoredPosition;

		// Event Listener
		BackendHelper.OnUserLevelsFetched += UserLevelsFetched;
		BackendHelper.OnUserLevelsFailed  += UserLevelsFailed;
		BackendHelper.OnUploadCompleted   += UserUploadCompleted;
		BackendHelper.OnUploadFailed      += UserUploadFailed;
	}

	/// <summary>
	/// The events are static on BackendHelper, so removing the handlers here stops callbacks into a
	/// destroyed editor after a scene reload.
	/// </summary>
	private void OnDestroy()
	{
		BackendHelper.OnUserLevelsFetched -= UserLevelsFetched;
		BackendHelper.OnUserLevelsFailed  -= UserLevelsFailed;
		BackendHelper.OnUploadCompleted   -= UserUploadCompleted;
		BackendHelper.OnUploadFailed      -= UserUploadFailed;
	}

	private void UserUploadCompleted()
	{
		// LoadScene only finishes on a later frame, so the alert below still opens and reports the
		// name and URI held by BackendHelper.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		MobileNativePopups.OpenAlertDialog("Level Added", "Your level " + BackendHelper.UploadName + " (" + BackendHelper.LastUploadURI + ") has successfully been uploaded!", "Okay", () => {});
	}

	private void UserUploadFailed()
	{
		LoadingError.SetActive(true);
	}

	/// <summary>
	/// Puts the UI into its pre-start state: the action button sits offscreen, the toolbar is
	/// lowered, the tools are scaled to zero, and the camera follows the pan target at size 6 with
	/// panning clamped to 29. MenuButtonRestartLevelCreation calls this directly after
	/// RevertEditor.
	/// </summary>
	private void OnEnable()
	{
		for (int i = 0; i < Background.Length; i++)
		{
			Background[i].color = new Color(Background[i].color.r, Background[i].color.g, Background[i].color.b, 0);
		}
		PlayerStartMarker.SetActive(false);
		ActionRect.anchoredPosition = new Vector2(-128, -128);
		Toolbar.anchoredPosition    = new Vector2(Toolbar.anchoredPosition.x, 80);
		EraserTool.localScale       = Vector3.zero;
		InputPos.localScale         = Vector3.zero;
		Cam.CameraTargets[0].TargetTransform = CameraPanTarget;
		Camera.main.orthographicSize         = 6f;
		Pan.RestrictNegativ                  = true;
		Pan.ClampBound                       = Vector2.one * 29f;
		Pan.DoPan                            = true;           
		InstructionTxt.text                  = "Tap to place your start block";
		// The tap-and-hold hint stays visible until the PlayerPrefs key "DoneHoldIns" holds 1.
		if (PlayerPrefs.GetInt("DoneHoldIns") == 1) TapHoldInstruction.SetActive(false);
		else TapHoldInstruction.SetActive(true);
	}

	public void NavigationStickUp()
	{

	}

	/// <summary>
	/// Slides the edit UI in and sets IfInitialized, so later short taps place normal blocks
	/// instead of a start block.
	/// </summary>
	private void DoAfterEnabled()
	{	
		ActionRect.DOAnchorPos(new Vector2(10, 10), 0.5f);
		Toolbar.DOAnchorPosY(0f, 0.5f);
		InputPos.DOScale(Vector3.one, 0.5f);
		EraserTool.DOScale(Vector3.one, 0.5f);
		InstructionTxt.text = string.Empty;
		IfInitialized = true;
		// Panning was turned off when the start block was placed; it comes back after 0.5 seconds,
		// the length of the slide-in tweens above.
		Invoke("StartPanning", 0.5f);
	}

	private void StartPanning()
	{
		Pan.DoPan = true;
	}

	/// <summary>
	/// Returns the editor to the no-level state. It clears LvlData and destroys the placed blocks,
	/// resets Dir, the marker and the cubes, and closes whichever input panels are open, detected
	/// by their raycastTarget flags. If play mode was active, it also restores the edit view.
	/// </summary>
	private void RevertEditor()
	{
		PlayerStartMarker.SetActive(true);
		Cam.CameraTargets[0].TargetTransform = Loop_Bot;
		Pan.RestrictNegativ                  = false;
		Pan.DoPan                            = false;
		Pan.transform.localPosition          = Vector3.zero;
		IfInitialized                        = false;
		// The block GameObjects under EditorLvl are destroyed separately below, so clearing the
		// list only drops the records.
		LvlData.Clear();
		InitDirectionMan.SetActive(false);
		InitAngleMark.localEulerAngles       = new Vector3(45, 0, 225);
		Dir                                  = 1;
		InputPos.anchoredPosition            = new Vector2(50, -160);
		EraserTool.anchoredPosition          = new Vector2(-60, -160);
		CameraPanTarget.position             = new Vector3(1, -1, 0);
		SelectionCube.localPosition          = Vector3.zero;
		UnSelect();
		UnFoldTollbar();
		IfDestinationInputToggled            = false;
		// Destroy takes effect at the end of the frame, so destroying each child while iterating
		// EditorLvl is allowed.
		foreach (Transform Child in EditorLvl)
		{
			if (Child.gameObject != null)
			{
				Destroy(Child.gameObject);
			}
		}
		if (InputDestination.raycastTarget)
		{
			InputDestination.DOFade(0.0f, 0.2f);
			InputDestination.raycastTarget = false;
		}

		Image InputDestinationStickXYZ_Img = InputDestinationStickXYZ.GetComponent<Image>();
		if (InputDestinationStickXYZ_Img.raycastTarget)
		{
			InputDestinationStickXYZ.DOScale(0f, 0.2f);
			InputBeforeAfterToggle.DOScale(0f, 0.2f);
			InputDestinationStickXYZ_Img.raycastTarget = false;
			SelectionTargetCube.gameObject.SetActive(false);
		}
		if (InputRGBY.raycastTarget)
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}
		if (InputAttrBY.raycastTarget)
		{
			InputAttrBX.DOFade(0.0f, 0.5f);
			InputAttrBXInfo.DOFade(0.0f, 0.5f);
			InputAttrBY.DOFade(0.0f, 0.5f);
			InputAttrBYInfo.DOFade(0.0f, 0.5f);
			InputAttrBX.raycastTarget = false;
			InputAttrBY.raycastTarget = false;
		}
		// The menu is closed at once, without the fade used by MenuButtonPressedDisable, so it is
		// fully hidden before OnEnable runs.
		if (MenuPanel.gameObject.activeSelf)
		{
			MenuPanelRect.localScale = Vector3.one;
			MenuPanel.gameObject.SetActive(false);
			MenuPanel.color = new Color(MenuPanel.color.r, MenuPanel.color.g, MenuPanel.color.b, 0);
			for (int i = 0; i < MenuPanelImgs.Length; i++)
			{
				MenuPanelImgs[i].color = new Color(MenuPanelImgs[i].color.r, MenuPanelImgs[i].color.g, MenuPanelImgs[i].color.b, 0);
			}
		}

		// Rectify action button & toolbar
		if (IfPlaying)
		{
			// Mirrors the edit branch of Action, so a restart from play mode lands back in the
			// editor with LvlMan disabled and its level unfocused.
			IfPlaying                       = false;
			ActionTxt.text                  = "PLAY";
			LevelEditorVisuals.SetActive(true);
			EditorLvl.gameObject.SetActive(true);
			ParentCanvasEditor.SetActive(true);
			SelectionCube.gameObject.SetActive(true);
			Vignette.SetActive(false);
			DOTween.Kill(Camera.main);
			Camera.main.DOOrthoSize(6f, 0.5f);
			ActionRect.anchoredPosition     = new Vector2(10, 10);
			Toolbar.anchoredPosition        = Vector2.zero;
			InputPos.anchoredPosition       = new Vector2(50, -160);
			EraserTool.anchoredPosition     = new Vector2(-60, -160);
			InputPos.localScale             = Vector3.one;
			EraserTool.localScale           = Vector3.one;
			PlayerStartMarker.SetActive(false);
			Cam.HorizontalFollowSmoothness  = 0f;
			Cam.VerticalFollowSmoothness    = 0f;
			LvlMan.enabled                  = false;
			LvlMan.UnfocusLvl();
			Pan.RestrictNegativ             = true;
			Pan.ClampBound                  = Vector2.one * 29f;
		}
	}

	/// <summary>
	/// Opens the destination picker for the newest block. It hides the tools and any type-specific
	/// panels, shows the XYZ stick and places SelectionTargetCube at the stored target relative to
	/// the block.
	/// </summary>
	public void ClickedInputDestination()
	{
		// Hide stuff	
		InputPos.DOScale(Vector3.zero, 0.2f);
		EraserTool.DOScale(Vector3.zero, 0.25f);
		Toolbar.DOAnchorPosY(160f, 0.25f);

		DOTween.Kill(InputDestination);
		InputDestination.DOFade(0f, 0.2f);
		InputDestination.raycastTarget = false;
		DontPanFollow = true;
		// Type A 3 and type B 5 each have their own panel, which would otherwise stay on screen
		// over the picker.
		if (SelectedIndices[0] == 3)
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}
		if (SelectedIndices[1] == 5)
		{
			InputAttrBX.DOFade(0.0f, 0.5f);
			InputAttrBXInfo.DOFade(0.0f, 0.5f);
			InputAttrBY.DOFade(0.0f, 0.5f);
			InputAttrBYInfo.DOFade(0.0f, 0.5f);
			InputAttrBX.raycastTarget = false;
			InputAttrBY.raycastTarget = false;
		}

		// Show position stick
		InputDestinationStickXYZ.DOScale(Vector3.one, 0.2f);
		IfDestinationInputToggled = true;
		SelectionTargetCube.gameObject.SetActive(true);
		// A zero Target is treated as unset, so the target cube stays on the selection cube.
		if (LvlData[LvlData.Count - 1].Target != Vector3.zero)
		{
			// Level space is (x, height, z) and cube space is (x, z, -height). The +1 compensates
			// for the selection cube sitting one level above the newest block. For example, a
			// block at (3,0,4) with Target (5,2,4) gives an offset of (2,2,0), so the target cube
			// goes to (2,0,-1).
			Vector3 TargetPos = LvlData[LvlData.Count - 1].Target - LvlData[LvlData.Count - 1].Position;
			SelectionTargetCube.localPosition = new Vector3(TargetPos.x, TargetPos.z, -TargetPos.y + 1);
		}

		// Only type B 3 has the before/after choice. It appears 0.4 seconds late and starts from
		// the stored AfterMove value.
		if (SelectedIndices[1] == 3)
		{
			// Show and set bool on flip type
			InputBeforeAfterToggle.DOScale(Vector3.one, 0.2f).SetDelay(0.4f);
			bool AfterMove = LvlData[LvlData.Count - 1].AfterMove;
			BeforeAfterToggleFill.SetActive(AfterMove);
			IfAfterMoving = AfterMove;
		}
	}

	/// <summary>
	/// Closes the destination picker, brings the tools back and stores the chosen target on the
	/// newest entry. AllowPanAndSelection runs only when the eraser's 0.5-second scale-up
	/// completes.
	/// </summary>
	private void ClickedInputDestinationDisable()
	{
		// Show stuff
		InputPos.DOScale(Vector3.one, 0.2f);
		EraserTool.DOScale(Vector3.one, 0.5f).OnComplete(AllowPanAndSelection);
		Toolbar.DOAnchorPosY(0f, 0.25f);
		if (InputDestination.transform.localScale == Vector3.zero)
		{
			InputDestination.transform.DOScale(Vector3.one, 0.2f);
		}
		InputDestination.DOFade(1f, 0.2f);
		InputDestination.raycastTarget = true;

		// Hide and change position
		InputDestinationStickXYZ.DOScale(Vector3.zero, 0.2f);
		Vector3 SelectedPos = (SelectionTargetCube.localPosition + SelectionCube.localPosition);
		// Sums the two cube positions and converts them back to level space. For example, a
		// selection cube at (3,4,-1.01) plus a target cube at (2,0,-1) gives (5,4,-2.01), which
		// becomes Target (5,2,4).
		LvlData[LvlData.Count - 1].Target = new Vector3(Mathf.Round(SelectedPos.x), -Mathf.Round(SelectedPos.z), Mathf.Round(SelectedPos.y));
		SelectionTargetCube.localPosition = Vector3.zero;
		SelectionTargetCube.gameObject.SetActive(false);

		// Bounds control
		if (SelectedIndices[1] == 3)
		{
			// The toggle's value is written back only for type B 3, the only type that shows it.
			InputBeforeAfterToggle.DOScale(Vector3.zero, 0.2f);
			LvlData[LvlData.Count - 1].AfterMove = IfAfterMoving;
		}
	}

	/// <summary>
	/// Changes only the local flag; ClickedInputDestinationDisable copies it to the newest entry
	/// when the picker closes.
	/// </summary>
	public void SwitchAfterMoving()
	{
		IfAfterMoving = !IfAfterMoving;
		BeforeAfterToggleFill.SetActive(IfAfterMoving);
	}

	/// <summary>
	/// Grows the position input into a 200-by-200 pad at half the canvas width and a quarter of its
	/// height down. It hides the other tools and panels, clears the selection and lets GridBtns
	/// receive taps so SelectionNavigate can move the cube.
	/// </summary>
	public void ClickedInputPos()
	{
		InputPos.DOAnchorPos(new Vector2(Canvas.sizeDelta.x / 2f, -Canvas.sizeDelta.y / 4f), 0.5f);
		InputPos.DOSizeDelta(new Vector2(200f, 200f), 0.5f);
		InputPosImg.DOFade(1f, 0.5f);

		// Hide stuff
		EraserTool.DOScale(Vector3.zero, 0.25f);
		Toolbar.DOAnchorPosY(80f, 0.25f);

		IfPosInputToggled = true;
		DontPanFollow     = true;

		if (InputRGBY.raycastTarget)
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}
		if (InputDestination.raycastTarget)
		{
			InputDestination.DOFade(0.0f, 0.2f);
			InputDestination.raycastTarget = false;
		}
		if (SelectedIndices[0] == 3)
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}
		if (SelectedIndices[1] == 5)
		{
			InputAttrBX.DOFade(0.0f, 0.5f);
			InputAttrBXInfo.DOFade(0.0f, 0.5f);
			InputAttrBY.DOFade(0.0f, 0.5f);
			InputAttrBYInfo.DOFade(0.0f, 0.5f);
			InputAttrBX.raycastTarget = false;
			InputAttrBY.raycastTarget = false;
		}
		UnSelect();
		UnFoldTollbar();
		// ClickedInputPosDisable turns these back off when the pad closes.
		for (int i = 0; i < GridBtns.Length; i++)
		{
			GridBtns[i].raycastTarget = true;
		}
	}

	/// <summary>
	/// Toggles eraser mode. While it is on, SelectionMoveTap removes the tapped block instead of
	/// placing one; turning it on clears the selection and hides the other tools, and turning it
	/// off puts them back at their resting positions.
	/// </summary>
	public void EraserBtnPressed()
	{
		EraserSelected = !EraserSelected;
		if (EraserSelected)
		{
			// Raise eraser
			UnFoldTollbar();
			UnSelect();
			InputPos.DOScale(Vector3.zero, 0.2f);
			EraserTool.GetComponent<Image>().DOFade(0.2f, 0.5f);
			InputDestination.rectTransform.DOScale(Vector3.zero, 0.25f);
			Toolbar.DOAnchorPosY(160f, 0.25f).SetDelay(0.5f);
			SelectionCube.GetComponent<SpriteRenderer>().DOFade(0f, 0.2f);
			// -240 is where a folded toolbar parks the eraser, so the eraser is brought back to
			// its -160 resting height.
			if (EraserTool.anchoredPosition.y == -240)
			{
				EraserTool.DOAnchorPosY(-160, 0.5f);
			}
			if (InputSwitchBtnPanel.raycastTarget)
			{
				InputRGBY.DOFade(0.0f, 0.5f);
				InputRGBYIcon.DOFade(0.0f, 0.5f);
				InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
				InputRGBY.raycastTarget = false;
				InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
				InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
				InputSwitchBtnPanel.raycastTarget = false;
			}
			if (InputAttrBY.raycastTarget)
			{
				InputAttrBX.DOFade(0.0f, 0.5f);
				InputAttrBXInfo.DOFade(0.0f, 0.5f);
				InputAttrBY.DOFade(0.0f, 0.5f);
				InputAttrBYInfo.DOFade(0.0f, 0.5f);
				InputAttrBX.raycastTarget = false;
				InputAttrBY.raycastTarget = false;
			}
		}
		else
		{
			// Switching the eraser off snaps the position input and eraser to their resting
			// anchors before scaling them back in.
			SelectionCube.GetComponent<SpriteRenderer>().DOFade(1f, 0.2f);
			ActionRect.DOAnchorPos(new Vector2(10, 10), 0.5f);
			Toolbar.DOAnchorPosY(0f, 0.5f);
			InputPos.anchoredPosition           = new Vector2(50, -160);
			EraserTool.anchoredPosition         = new Vector2(-60, -160);
			InputPos.DOScale(Vector3.one, 0.5f);
			EraserTool.GetComponent<Image>().DOFade(1f, 0.5f);
		}
	}

	/// <summary>
	/// Shrinks the position pad back to its cached anchor at 80 by 80 and half opacity, then
	/// rechecks which type A tools the cube's new cell allows.
	/// </summary>
	public void ClickedInputPosDisable()
	{
		InputPos.DOAnchorPos(InitGridAnchorPos, 0.5f);
		InputPos.DOSizeDelta(new Vector2(80f, 80f), 0.5f);
		InputPosImg.DOFade(0.5f, 0.5f);

		// Rest E raised
		EraserTool.anchoredPosition = new Vector2(EraserTool.anchoredPosition.x, InitEraserAnchorPosY);

		// Show stuff
		EraserTool.DOScale(Vector3.one, 0.5f).OnComplete(AllowPanAndSelection);
		// The eraser Y was reset above without a tween because the pad had hidden it at scale
		// zero.
		Toolbar.DOAnchorPosY(0f, 0.25f);

		DoChekDisableEnableTools(SelectionCube.localPosition);
		for (int i = 0; i < GridBtns.Length; i++)
		{
			GridBtns[i].raycastTarget = false;
		}
	}
	/// <summary>
	/// OnComplete target of the eraser scale-up tween. The input flags clear only after it
	/// finishes, so taps during the animation are not treated as placements.
	/// </summary>
	private void AllowPanAndSelection()
	{
		IfPosInputToggled         = false;
		IfDestinationInputToggled = false;
		DontPanFollow             = false;
	}

	/// <summary>
	/// In position mode the cube moves one cell, with local x and y clamped to 0..29 and local z
	/// (minus the height) clamped to -9..0. In destination mode the target cube is an offset, so
	/// each bound is shifted by the cube's rounded position to keep the sum in the same range. For
	/// example, with the cube at x = 5, the target x is clamped to -5..24.
	/// </summary>
	public void SelectionNavigate(int Control)
	{
		// 0 = right, 1 = front, 2 = top, 3 = left, 4 = back, 5 = bottom
		switch (Control)
		{
			case 0:
				if (IfPosInputToggled)
				{
					SelectionCube.DOLocalMoveX(Mathf.Clamp(SelectionCube.localPosition.x + 1, 0, 29), 0.1f);
				}
				else if (IfDestinationInputToggled)
				{
					float MinX = Mathf.Round(SelectionCube.localPosition.x);
					SelectionTargetCube.DOLocalMoveX(Mathf.Clamp(SelectionTargetCube.localPosition.x + 1, -MinX, 29f - MinX), 0.1f);
				}
				break;
			case 1:
				if (IfPosInputToggled)
				{
					SelectionCube.DOLocalMoveZ(Mathf.Clamp(SelectionCube.localPosition.z - 1, -9, 0), 0.1f);
				}
				else if (IfDestinationInputToggled)
				{
					float MinZ = Mathf.Round(SelectionCube.localPosition.z);
					SelectionTargetCube.DOLocalMoveZ(Mathf.Clamp(SelectionTargetCube.localPosition.z - 1, -9f - MinZ, 0f - MinZ), 0.1f);
				}
				break;
			case 2:
				if (IfPosInputToggled)
				{
					SelectionCube.DOLocalMoveY(Mathf.Clamp(SelectionCube.localPosition.y + 1, 0, 29), 0.1f);
				}
				else if (IfDestinationInputToggled)
				{
					float MinY = Mathf.Round(SelectionCube.localPosition.y);
					SelectionTargetCube.DOLocalMoveY(Mathf.Clamp(SelectionTargetCube.localPosition.y + 1, -MinY, 29f - MinY), 0.1f);
				}
				break;
			case 3:
				if (IfPosInputToggled)
				{
					// The cube may not step left from (1,0), and case 5 stops it stepping down
					// from (0,1). Together they keep navigation off cell (0,0), which
					// SelectionMoveTap also refuses.
					if (SelectionCube.localPosition.x != 1 || SelectionCube.localPosition.y != 0)
					{
						SelectionCube.DOLocalMoveX(Mathf.Clamp(SelectionCube.localPosition.x - 1, 0, 29), 0.1f);
					}
				}
				else if (IfDestinationInputToggled)
				{
					float MinX = Mathf.Round(SelectionCube.localPosition.x);
					SelectionTargetCube.DOLocalMoveX(Mathf.Clamp(SelectionTargetCube.localPosition.x - 1, -MinX, 29f - MinX), 0.1f);
				}
				break;
			case 4:
				if (IfPosInputToggled)
				{
					SelectionCube.DOLocalMoveZ(Mathf.Clamp(SelectionCube.localPosition.z + 1, -9, 0), 0.1f);
				}
				else if (IfDestinationInputToggled)
				{
					// The upper bound keeps the summed local z at or below -ZOffset, so the target
					// height is at least 1 for every type B except 2, which may reach height 0.
					// Type 3 later writes Trg.y - 1 into the code, so its minimum encodes as 0.
					int ZOffset = SelectedIndices[1] == 2 ? 0 : 1;
					float MinZ = Mathf.Round(SelectionCube.localPosition.z);
					SelectionTargetCube.DOLocalMoveZ(Mathf.Clamp(SelectionTargetCube.localPosition.z + 1, -9f - MinZ, -MinZ -ZOffset), 0.1f);
				}
				break;
			case 5:
				if (IfPosInputToggled)
				{
					if (SelectionCube.localPosition.y != 1 || SelectionCube.localPosition.x != 0)
					{
						SelectionCube.DOLocalMoveY(Mathf.Clamp(SelectionCube.localPosition.y - 1, 0, 29), 0.1f);
					}
				}
				else if (IfDestinationInputToggled)
				{
					float MinY = Mathf.Round(SelectionCube.localPosition.y);
					SelectionTargetCube.DOLocalMoveY(Mathf.Clamp(SelectionTargetCube.localPosition.y - 1, -MinY, 29f - MinY), 0.1f);
				}
				break;
		}
	}

	/// <summary>
	/// Snaps the selection cube to the pan position while nothing is being edited. The pan's x and
	/// z are rounded and clamped to 0..29, and the height is stacked above existing blocks by
	/// AlignNewPos.
	/// </summary>
	public void UpdateSelectionCube()
	{
		if (!DontPanFollow)
		{
			Vector3 PanTrgBlockPos       = Pan.transform.position;
			Vector3 FinalPos             = new Vector3(Mathf.Clamp(Mathf.RoundToInt(PanTrgBlockPos.x), 0, 29), Mathf.Clamp(Mathf.RoundToInt(PanTrgBlockPos.z) , 0, 29), PanTrgBlockPos.y);
			FinalPos                     = AlignNewPos(new Vector3(FinalPos.x, FinalPos.z, FinalPos.y));
			// Converts level space (x, height, z) into the cube's local space (x, z, -height),
			// minus a further 0.01.
			FinalPos                     = new Vector3(FinalPos.x, FinalPos.z, -FinalPos.y - 0.01f);
			SelectionCube.DOLocalMove(FinalPos, 0.5f);
			DoChekDisableEnableTools(FinalPos);
		}
	}

	/// <summary>
	/// Pos is in cube space (x, grid z, -height). Type A 7 needs an interior cell with x and y in
	/// 1..28 and a height of at least 1, while type A 4 needs only the interior cell. For example,
	/// a cube at (0,5,-1.01) greys out both.
	/// </summary>
	private void DoChekDisableEnableTools(Vector3 Pos)
	{
		if (Pos.x >= 1 && Pos.y >= 1 && Pos.x <= 28 && Pos.y <= 28 && Pos.z <= -1)
		{
			BtnsTypeA[6].color = new Color(BtnsTypeA[6].color.r,
										   BtnsTypeA[6].color.g,
										   BtnsTypeA[6].color.b, 1f);
			BtnsTypeA[6].raycastTarget = true;
			BtnTypeATurn_Icon.sprite = TurnIconNormal;
		}
		else
		{
			BtnsTypeA[6].color = new Color(BtnsTypeA[6].color.r,
									       BtnsTypeA[6].color.g,
									       BtnsTypeA[6].color.b, 0.2f);
			BtnsTypeA[6].raycastTarget = false;
			BtnTypeATurn_Icon.sprite = TurnIconGreyscale;
			// Unselect if selected
			if (SelectedIndices[0] == 7)
			{
				// A type A that has just become unavailable is deselected, and the folded toolbar
				// is collapsed back to resting height.
				UnSelect();
				UnFoldTollbar();
				EraserTool.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
				InputPos.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
			}
		}
		if (Pos.x >= 1 && Pos.y >= 1 && Pos.x <= 28 && Pos.y <= 28)
		{
			BtnsTypeA[3].color = new Color(BtnsTypeA[3].color.r,
										   BtnsTypeA[3].color.g,
										   BtnsTypeA[3].color.b, 1f);
			BtnsTypeA[3].raycastTarget = true;
			BtnTypeARotate_Icon.sprite = RotateIconNormal;
		}
		else
		{
			BtnsTypeA[3].color = new Color(BtnsTypeA[3].color.r,
										   BtnsTypeA[3].color.g,
										   BtnsTypeA[3].color.b, 0.2f);
			BtnsTypeA[3].raycastTarget = false;
			BtnTypeARotate_Icon.sprite = RotateIconGreyscale;
			// Unselect if selected
			if (SelectedIndices[0] == 4)
			{
				UnSelect();
				UnFoldTollbar();
				EraserTool.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
				InputPos.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
			}
		}
	}

	/// <summary>
	/// Start of a grid press; SelectionMoveTap later compares against this position and time.
	/// </summary>
	public void SelectionMoveTapBegin()
	{
		MousePos   = Input.mousePosition;
		begin_time = Time.time;
	}

	/// <summary>
	/// Public entry for finishing the start step, which hands over to DoAfterEnabled.
	/// </summary>
	public void DoneInitializing()
	{
		DoAfterEnabled();
	}

	/// <summary>
	/// Invoked 0.5 seconds after the start block is placed. It steps the cube one cell along x, and
	/// at x = 29 it moves along Vector3.left instead when local z is below 29.
	/// </summary>
	private void InitialMoveSelectionCube()
	{
		Vector3 CurPos = SelectionCube.localPosition;
		if (CurPos.x < 29)
		{
			CurPos += Vector3.right;
		}
		else if (CurPos.z < 29)
		{
			CurPos += Vector3.left;
		}
		SelectionCube.DOLocalMove(CurPos, 0.2f);
	}

	// MENU FUNCTIONALITY
	public void MenuButtonRestartLevelCreation()
	{
		// Wipes the level via RevertEditor and then replays the first-run setup in OnEnable.
		RevertEditor();
		OnEnable();
	}

	/// <summary>
	/// The result arrives later through UserLevelsFetched or UserLevelsFailed.
	/// </summary>
	public void MenuButtonShowLevels()
	{
		Loading.SetActive(true);
		BackendHelper.GetUserLevels();
	}

	/// <summary>
	/// Rebuilds the user-level list from BackendHelper.LastUserLevelInfo. It destroys the old
	/// panels and creates one panel per entry of "upload_Collection", stacked downward in the
	/// scroll content.
	/// </summary>
	private void UserLevelsFetched()
	{
		// Clear current buttons
		Loading.SetActive(false);
		UserLevelsGb.SetActive(true);
		foreach (Transform Child in UserLevelsScrollRect)
		{
			Destroy(Child.gameObject);
		}

		// Create new content
		List<GSData> UserLevelList = BackendHelper.LastUserLevelInfo.GetGSDataList("upload_Collection");		
		// Counts the panels; it drives both each panel's row position and the final content
		// height.
		int LevelsCount            = 0;
		foreach (GSData LvLGsData in UserLevelList)
		{
			string LvlID            = LvLGsData.GetString("LvlID");
			string LvlName          = LvLGsData.GetString("LvlName");
			string LvlShortID       = LvLGsData.GetString("ShortID");
			string LvlThumblink     = LvLGsData.GetString("Thumbnail");

			// Instantiate UserLevelPanel
			GameObject UserLevelPanelGb      = Instantiate(UserLevelPanel, UserLevelPanel.transform.position, Quaternion.identity);
			RectTransform UserLevelPanelInst = UserLevelPanelGb.GetComponent<RectTransform>();
			UserLevelPanelInst.SetParent(UserLevelsScrollRect);
			UserLevelPanelInst.localPosition    = Vector3.zero;
			UserLevelPanelInst.localEulerAngles = Vector3.zero;
			UserLevelPanelInst.localScale       = Vector3.one;
			UserLevelPanelInst.offsetMax        = new Vector2(-20, 116.5f);
			UserLevelPanelInst.offsetMin        = new Vector2(20, 0f);
			// Each row sits 20 units of gap plus 116.5 of panel height below the last. For
			// example, rows 0, 1 and 2 land at y = -20, -156.5 and -293.
			UserLevelPanelInst.anchoredPosition = new Vector2(0f, (-20 * (LevelsCount + 1)) - (116.5f * LevelsCount));
			UserLevelPanelInst.GetComponent<UserLevelsPrefabBlock>().RefreshBlock(LvlID, LvlThumblink, LvlName, LvlShortID, Loading);
			LevelsCount++;
		}

		// The content height allows 180 units per level, which is more than the 136.5-unit row
		// pitch, leaving room at the end.
		UserLevelsScrollRect.sizeDelta = new Vector2(1, 180*LevelsCount);
	}

	/// <summary>
	/// Shows the error overlay; the loading overlay from MenuButtonShowLevels is not hidden here.
	/// </summary>
	private void UserLevelsFailed()
	{
		LoadingError.SetActive(true);
	}

	// Function called when pressing Exit on the ACTION button
	public void MenuButtonClickedExit()
	{
		// Reloading the active scene discards every unsaved block in LvlData.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	// Functions called from Pressing Menu button 
	public void MenuButtonPressed()
	{
		// Panning stops while the menu is open so drags on the menu do not move the camera.
		Pan.DoPan = false;
		MenuPanel.gameObject.SetActive(true);
		MenuPanelRect.DOScale(Vector3.one * 0.8f, 0.2f);
		MenuPanel.DOFade(0.8f, 0.2f);
		for (int i = 0; i < MenuPanelImgs.Length; i++)
		{
			MenuPanelImgs[i].DOFade(1.0f, 0.2f);			
		}
	}

	// Functions called from Pressing Menu button to Close
	public void MenuButtonPressedDisable()
	{
		Pan.DoPan = true;
		MenuPanelRect.DOScale(Vector3.one, 0.2f);
		// The panel is deactivated only after its fade-out completes, so the fade stays visible.
		MenuPanel.DOFade(0f, 0.2f).OnComplete(DisableMenuPanel);
		for (int i = 0; i < MenuPanelImgs.Length; i++)
		{
			MenuPanelImgs[i].DOFade(0.0f, 0.2f);			
		}
	}

	private void DisableMenuPanel()
	{
		MenuPanel.gameObject.SetActive(false);
	}

	// Function called from Pressing Selection on Grid
	public void SelectionMoveTap()
	{
		// Main grid tap handler, active only while no position or destination input is open. A tap
		// raycasts from the pointer's world point along the camera's forward. Eraser mode removes
		// the hit block, a short tap moves the cube or places a block, and a long press calls the
		// hit block's PointerDown. A miss clears the selection and panels.
		float TapDuration = Time.time - begin_time;

		// The type-specific controls are reset to their defaults: AttrB "1" and "2", switch mode,
		// and colour icon 0.
		if (!IfPosInputToggled && !IfDestinationInputToggled)
		{
			// Reset input arrow attr
			InputAttrBXInfo.text = "1";
			InputAttrBYInfo.text = "2";
			BeforeAfterToggleFill.SetActive(false);
			InputRGBYIcon.sprite = RGBYIcons[0];
			InputSwitchBtnTxt.text = "Switch";

			// Tap instanced block
			if (Vector3.Distance(Input.mousePosition, MousePos) < 10)
			{
				// With an orthographic main camera, the pointer's world point plus the camera's
				// forward gives a parallel ray into the grid.
				Vector3 TargetPos  = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Vector3 CamForward = Camera.main.transform.forward;
				RaycastHit HitInfo;
				Ray       Ray      = new Ray(TargetPos, CamForward);
				float     Dist     = 0f;
				// Instantiate selected plat
				if (Physics.Raycast(Ray, out HitInfo))
				{
					if (EraserSelected)
					{
						EditorPlatLookManager EditorManager = HitInfo.collider.gameObject.GetComponent<EditorPlatLookManager>();
						if (EditorManager != null)
						{
							// Entry 0 is the start block, which is added without a Gb, so
							// renumbering starts at 1. Every later manager's Index is rewritten to
							// match its list position after the removal.
							LvlData.RemoveAt(EditorManager.Index);
							for (int i = 1; i < LvlData.Count; i++)
							{
								LvlData[i].Gb.Index = i;
							}
							EditorManager.PointerDestroy();
						}
					}
					else
					{
						if (TapDuration < 0.5f)
						{
							Dist = HitInfo.distance;
							Vector3 TargetBlockPos = TargetPos + CamForward * Dist;
							// Rounds the hit point to a cell and takes the height as hit y + 0.5.
							// For example, a hit at (3.4, 0.5, 6.6) gives OldPos (3,1,7). If
							// nothing is stacked there, the cube goes to (3,7,-1.01).
							Vector3 FinalPos       = new Vector3(Mathf.Floor(TargetBlockPos.x + 0.5f), Mathf.Floor(TargetBlockPos.z + 0.5f), TargetBlockPos.y + 0.5f);
							Vector3 OldPos = new Vector3(FinalPos.x, FinalPos.z, FinalPos.y);
							FinalPos       = AlignNewPos(OldPos);
							FinalPos       = new Vector3(FinalPos.x, FinalPos.z, -FinalPos.y - 0.01f);
							DoChekDisableEnableTools(FinalPos);
							if (!IfInitialized)
							{
								// The first short tap before initialization places the start
								// block. Its x and z are already whole numbers and its height is
								// rounded, and it is recorded with types 0 and 0.
								Vector3 StartPos        = new Vector3(OldPos.x, Mathf.RoundToInt(OldPos.y), OldPos.z);
								GameObject Placed       = Instantiate(StartBlock, StartPos, Block.transform.rotation);
								LvlData.Add(new EditorLvlInfo(StartPos, 0, 0));
								Placed.transform.parent = EditorLvl;
								Pan.DoPan               = false;
								InitDirectionMan.SetActive(true);
								Invoke("InitialMoveSelectionCube", 0.5f);
								InstructionTxt.text     = "Tap to choose direction & also select level theme";
							}
							// Taps on cell (0,0) never move the cube.
							if (FinalPos.x != 0 || FinalPos.y != 0)
							{
								// Without a selected type, the cube only glides to the cell. With
								// one, the cube jumps there at once so DrawGameElement reads its
								// final position.
								if (!IfSelected)
								{
									SelectionCube.DOLocalMove(FinalPos, 0.5f);
								}
								else
								{
									SelectionCube.localPosition = FinalPos;
									// Place new block here
									DrawGameElement();
								}
							}
						}
						else
						{
							// A press of 0.5 seconds or longer goes to the hit block's own
							// PointerDown instead of placing anything.
							EditorPlatLookManager EditorManager = HitInfo.collider.gameObject.GetComponent<EditorPlatLookManager>();
							if (EditorManager != null)
							{
								EditorManager.PointerDown();
							}
						}
					}
				}
				else
				{
					// Tapping empty space closes the colour and switch panel, used by type A 3 and
					// type B 4, and the attribute B panel of type B 5.
					if (SelectedIndices[0] == 3 || SelectedIndices[1] == 4)
					{
						InputRGBY.DOFade(0.0f, 0.5f);
						InputRGBYIcon.DOFade(0.0f, 0.5f);
						InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
						InputRGBY.raycastTarget = false;
						InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
						InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
						InputSwitchBtnPanel.raycastTarget = false;
					}
					if (SelectedIndices[1] == 5)
					{
						InputAttrBX.DOFade(0.0f, 0.5f);
						InputAttrBXInfo.DOFade(0.0f, 0.5f);
						InputAttrBY.DOFade(0.0f, 0.5f);
						InputAttrBYInfo.DOFade(0.0f, 0.5f);
						InputAttrBX.raycastTarget = false;
						InputAttrBY.raycastTarget = false;
					}
					// If you click outside the grid
					UnSelect();
					// The toolbar counts as folded whenever the eraser is away from its resting Y.
					if (EraserTool.anchoredPosition.y != InitEraserAnchorPosY)
					{
						UnFoldTollbar();
						if (InputDestination.raycastTarget)
						{
							InputDestination.DOFade(0f, 0.2f);
							InputDestination.raycastTarget = false;					
						}
						EraserTool.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
						InputPos.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
					}
				}
			}
		}

		// Disable any input control
		if (Vector3.Distance(Input.mousePosition, MousePos) < 10)
		{
			// Any tap while an input is open closes it. The position pad is checked first;
			// otherwise the destination picker closes and commits the target.
			if (IfPosInputToggled)
			{
				ClickedInputPosDisable();
			}
			else if (IfDestinationInputToggled)
			{
				ClickedInputDestinationDisable();
			}
		}
	}

	// Disable non-existent Type B element choices according to selected element (always reversible)
	private void TypeBElementsDisableControl()
	{
		// Type B buttons 4 and 5 are shown greyed at alpha 0.2 depending on the chosen type A:
		// type A 4 disables both, type A 3 allows only 5, and type A 1 allows both. Any other type
		// A leaves them unchanged.
		if (SelectedIndices[0] == 4) // flip step
		{
			BtnsTypeB[3].raycastTarget    = false;
			BtnsTypeB[4].raycastTarget    = false;
			Color tmpcolor                      = BtnsTypeB[3].color;
			BtnsTypeB[3].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 0.2f);
			BtnsTypeB[4].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 0.2f);
			BtnsTypeB_Icons[3].sprite     = SwitchIconGreyscale;
			BtnsTypeB_Icons[4].sprite     = StepUpDownIconGreyscale;
		}
		else if (SelectedIndices[0] == 3) //flip normal
		{
			BtnsTypeB[3].raycastTarget    = false;
			BtnsTypeB[4].raycastTarget    = true;
			Color tmpcolor                      = BtnsTypeB[3].color;
			BtnsTypeB[3].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 0.2f);
			BtnsTypeB[4].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 1f);
			BtnsTypeB_Icons[3].sprite     = SwitchIconGreyscale;
			BtnsTypeB_Icons[4].sprite     = StepUpDownIconNormal;
		}
		else if (SelectedIndices[0] == 1)
		{
			BtnsTypeB[3].raycastTarget    = true;
			BtnsTypeB[4].raycastTarget    = true;
			Color tmpcolor                      = BtnsTypeB[3].color;
			BtnsTypeB[3].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 1f);
			tmpcolor                            = BtnsTypeB[4].color;
			BtnsTypeB[4].color                  = new Color(tmpcolor.r, tmpcolor.g, tmpcolor.b, 1f);
			BtnsTypeB_Icons[3].sprite     = SwitchIconNormal;
			BtnsTypeB_Icons[4].sprite     = StepUpDownIconNormal;
		}
	}

	/// <summary>
	/// Only type A 1, 3 and 4 offer type B choices. For them the toolbar folds out and the eraser
	/// and position input move 80 units lower; any other type collapses it and clears type B on the
	/// newest entry. Afterwards stale panels are hidden, and for type A 3 the colour picker is
	/// shown.
	/// </summary>
	private void CheckIfCouldFoldUnFoldToolbar()
	{
		int SelectedA = SelectedIndices[0];
		if (SelectedA == 1 || SelectedA == 3 || SelectedA == 4)
		{
			// Folding happens only once: if the eraser is already at least 80 units below rest,
			// nothing moves.
			if (EraserTool.anchoredPosition.y > InitEraserAnchorPosY - 80)
			{
				EraserTool.DOAnchorPosY(InitEraserAnchorPosY - 80, 0.5f);
				InputPos.DOAnchorPosY(InitEraserAnchorPosY - 80, 0.5f);
				TypeBElementsDisableControl();
				FoldTollbar();
			}
		}
		else
		{
			if (EraserTool.anchoredPosition.y != InitEraserAnchorPosY)
			{
				UnFoldTollbar();
				UnSelectB();
				InputDestination.DOFade(0f, 0.2f);
				InputDestination.raycastTarget = false;
				// Clearing type B here keeps the newest entry's data and manager in step with the
				// deselected type B row.
				LvlData[LvlData.Count - 1].TypeB = 0;
				LvlData[LvlData.Count - 1].Gb.TypB = 0;
				EraserTool.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
				InputPos.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
			}
		}
		if (InputRGBY.raycastTarget && SelectedA != 3)
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}
		if (InputDestination.raycastTarget)
		{
			InputDestination.DOFade(0f, 0.2f);
			InputDestination.raycastTarget = false;					
		}
		if (InputAttrBX.raycastTarget)
		{
			InputAttrBX.DOFade(0.0f, 0.5f);
			InputAttrBXInfo.DOFade(0.0f, 0.5f);
			InputAttrBY.DOFade(0.0f, 0.5f);
			InputAttrBYInfo.DOFade(0.0f, 0.5f);
			InputAttrBX.raycastTarget = false;
			InputAttrBY.raycastTarget = false;
		}
		// The colour picker opens without the switch panel, which belongs only to type B 4.
		if (SelectedA == 3)
		{
			InputRGBY.DOFade(1f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-240, 0.5f);
			InputRGBYIcon.DOFade(1f, 0.5f);
			InputRGBY.raycastTarget = true;
		}
	}

	/// <summary>
	/// Cycles AttrB.x through 1..9: the value is incremented, Repeat wraps 10 to 0, and 0 becomes
	/// 1. For example, 9 becomes 1 and 3 becomes 4. Both the entry and its manager are updated
	/// before redrawing, and AlignNewPos also uses AttrB.x as the stacking height for the cell.
	/// </summary>
	public void OnPressedInputAttrBX()
	{
		float AttrBX = LvlData[LvlData.Count - 1].AttrB.x;
		AttrBX++;
		AttrBX = Mathf.Repeat(AttrBX, 10);
		AttrBX = AttrBX == 0 ? 1 : AttrBX;
		Vector2 Attr = new Vector2(AttrBX, LvlData[LvlData.Count - 1].AttrB.y);
		LvlData[LvlData.Count - 1].AttrB = Attr;
		LvlData[LvlData.Count - 1].Gb.AttrB = Attr;
		LvlData[LvlData.Count - 1].Gb.DrawType();
		InputAttrBXInfo.text = AttrBX.ToString();
	}

	/// <summary>
	/// Same 1..9 cycle as OnPressedInputAttrBX, applied to AttrB.y.
	/// </summary>
	public void OnPressedInputAttrBY()
	{
		float AttrBY = LvlData[LvlData.Count - 1].AttrB.y;
		AttrBY++;
		AttrBY = Mathf.Repeat(AttrBY, 10);
		AttrBY = AttrBY == 0 ? 1 : AttrBY;
		Vector2 Attr = new Vector2(LvlData[LvlData.Count - 1].AttrB.x, AttrBY);
		LvlData[LvlData.Count - 1].AttrB = Attr;
		LvlData[LvlData.Count - 1].Gb.AttrB = Attr;
		LvlData[LvlData.Count - 1].Gb.DrawType();
		InputAttrBYInfo.text = AttrBY.ToString();
	}

	/// <summary>
	/// Cycles AttrA 0→1→2→3→0 and shows the matching icon. Any other value is left unchanged and
	/// must still be a valid RGBYIcons index.
	/// </summary>
	public void OnPressedInputRGBY()
	{
		int AttrA = LvlData[LvlData.Count - 1].AttrA;
		switch(AttrA)
		{
			case 0: AttrA = 1; break;
			case 1: AttrA = 2; break;
			case 2: AttrA = 3; break;
			case 3: AttrA = 0; break;
		}
		LvlData[LvlData.Count - 1].AttrA = AttrA;
		LvlData[LvlData.Count - 1].Gb.AttrA = AttrA;
		InputRGBYIcon.sprite = RGBYIcons[AttrA];
		LvlData[LvlData.Count - 1].Gb.DrawType();
	}

	/// <summary>
	/// Pressing with nothing selected picks the type and places a block at the cube immediately.
	/// Pressing the selected type deselects it and closes its panels. Pressing a different type
	/// retypes the newest block instead of adding one.
	/// </summary>
	public void ToolbarBtnPressed(int A)
	{
		// To select
		if (!IfSelected)
		{			
			// SelectA must run first, because CheckIfCouldFoldUnFoldToolbar and DrawGameElement
			// both read SelectedIndices[0].
			SelectA(A);			
			CheckIfCouldFoldUnFoldToolbar();
			DrawGameElement();
			// Reset input arrow attr
			InputAttrBXInfo.text = "1";
			InputAttrBYInfo.text = "2";
			BeforeAfterToggleFill.SetActive(false);
			InputRGBYIcon.sprite = RGBYIcons[0];
		}
		else // to deselect or select another
		{
			if (SelectedIndices[0] == A)
			{				
				UnSelect();
				InputRGBY.DOFade(0.0f, 0.5f);
				InputRGBYIcon.DOFade(0.0f, 0.5f);
				InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
				InputRGBY.raycastTarget = false;
				InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
				InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
				InputSwitchBtnPanel.raycastTarget = false;
				if (EraserTool.anchoredPosition.y != InitEraserAnchorPosY)
				{
					UnFoldTollbar();
					InputDestination.DOFade(0f, 0.2f);
					InputDestination.raycastTarget = false;					
					EraserTool.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
					InputPos.DOAnchorPosY(InitEraserAnchorPosY, 0.5f);
				}
				if (InputAttrBX.raycastTarget)
				{
					InputAttrBX.DOFade(0.0f, 0.5f);
					InputAttrBXInfo.DOFade(0.0f, 0.5f);
					InputAttrBY.DOFade(0.0f, 0.5f);
					InputAttrBYInfo.DOFade(0.0f, 0.5f);
					InputAttrBX.raycastTarget = false;
					InputAttrBY.raycastTarget = false;
				}
			}
			else // select different type A
			{
				// Type B 2 and 3 have a destination; it is hidden because UnSelectB below clears
				// type B.
				if (SelectedIndices[1] == 2 || SelectedIndices[1] == 3)
				{
					InputDestination.DOFade(0f, 0.2f);					
					InputDestination.raycastTarget = false;
				}
				UnSelectB();
				SelectA(A);
				TypeBElementsDisableControl();				
				CheckIfCouldFoldUnFoldToolbar();
				LvlData[LvlData.Count - 1].TypeA = A;
				LvlData[LvlData.Count - 1].Gb.TypA = A;
				LvlData[LvlData.Count - 1].Gb.TypB = SelectedIndices[1];
				LvlData[LvlData.Count - 1].Gb.DrawType();
			}
		}
	}

	public void SelectTypeB(int B)
	{
		// Pressing the selected type B deselects it and stores 0. Deselecting type B 5 also raises
		// the newest block's transform by one unit.
		if (SelectedIndices[1] == B)
		{
			if (B == 5)
			{
				LvlData[LvlData.Count - 1].Gb.transform.position += Vector3.up;
			}
			UnSelectB();
			InputDestination.DOFade(0f, 0.2f);
			InputDestination.raycastTarget = false;
			SelectedIndices[1] = 0;
			B = 0;
		}
		else 
		{
			SelectB(B);
		}

		// Type B 2 and 3 need a destination, and the input is scaled back in if the eraser had
		// shrunk it.
		if (SelectedIndices[1] == 2 || SelectedIndices[1] == 3)
		{
			if (InputDestination.transform.localScale == Vector3.zero)
			{
				InputDestination.transform.DOScale(Vector3.one, 0.2f);
			}
			InputDestination.DOFade(1f, 0.2f);
			InputDestination.raycastTarget = true;
		}
		else
		{			
			InputDestination.DOFade(0.0f, 0.2f);
			InputDestination.raycastTarget = false;
		}

		// Attribute B
		if (SelectedIndices[1] == 5)
		{
			// Type B 5 exposes its two AttrB counters.
			InputAttrBX.DOFade(1f, 0.5f);
			InputAttrBXInfo.DOFade(1f, 0.5f);
			InputAttrBY.DOFade(1f, 0.5f);
			InputAttrBYInfo.DOFade(1f, 0.5f);
			InputAttrBX.raycastTarget = true;
			InputAttrBY.raycastTarget = true;
		}
		else
		{
			InputAttrBX.DOFade(0.0f, 0.5f);
			InputAttrBXInfo.DOFade(0.0f, 0.5f);
			InputAttrBY.DOFade(0.0f, 0.5f);
			InputAttrBYInfo.DOFade(0.0f, 0.5f);
			InputAttrBX.raycastTarget = false;
			InputAttrBY.raycastTarget = false;
		}

		// Type B 4 gets the colour picker plus the switch panel, while type A 3 gets only the
		// colour picker.
		if (SelectedIndices[1] == 4) // Show RGBY
		{
			InputRGBY.DOFade(1f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-240, 0.5f);
			InputRGBYIcon.DOFade(1f, 0.5f);
			InputRGBY.raycastTarget = true;

			InputSwitchBtnPanel.DOFade(1f, 0.5f);
			InputSwitchBtnTxt.DOFade(1f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = true;
		}
		else if (SelectedIndices[0] == 3) // flip normal
		{
			InputRGBY.DOFade(1f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-240, 0.5f);
			InputRGBYIcon.DOFade(1f, 0.5f);
			InputRGBY.raycastTarget = true;
		}
		else
		{
			InputRGBY.DOFade(0.0f, 0.5f);
			InputRGBYIcon.DOFade(0.0f, 0.5f);
			InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
			InputRGBY.raycastTarget = false;
			InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
			InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
			InputSwitchBtnPanel.raycastTarget = false;
		}

		// B is 0 here when the press deselected, so the stored type and the drawing match the
		// button state.
		LvlData[LvlData.Count - 1].TypeB = B;
		LvlData[LvlData.Count - 1].Gb.TypB = B;
		LvlData[LvlData.Count - 1].Gb.DrawType();
	}

	/// <summary>
	/// Flips between button and switch; in the level code this is the trailing 1 or 0 of the type B
	/// 4 suffix.
	/// </summary>
	public void OnPressedInputBtnSwitch()
	{
		LvlData[LvlData.Count - 1].IfBtn = !LvlData[LvlData.Count - 1].IfBtn;
		InputSwitchBtnTxt.text = LvlData[LvlData.Count - 1].IfBtn ? "Button" : "Switch";
	}

	/// <summary>
	/// Adds a block at the selection cube using the current type selection, and then moves the cube
	/// to the next free cell above the new block.
	/// </summary>
	private void DrawGameElement()
	{
		// Converts cube space (x, z, -height) back to level space (x, height, z) before stacking.
		Vector3 FinalPos             = new Vector3(SelectionCube.localPosition.x, -SelectionCube.localPosition.z, SelectionCube.localPosition.y);
		FinalPos                     = AlignNewPos(FinalPos);
		// Only heights 0..9 are accepted; a full column adds nothing.
		if (FinalPos.y < 10)
		{
			GameObject NewBlock          = Instantiate(Block, FinalPos, Block.transform.rotation);
			LvlData.Add(new EditorLvlInfo(FinalPos, SelectedIndices[0], SelectedIndices[1]));
			NewBlock.transform.parent    = EditorLvl;
			// The cube is re-stacked after the new entry exists, so AlignNewPos lifts it above the
			// new block.
			Vector3 NewPos               = SelectionCube.localPosition;
			Vector3 NewCubePos           = new Vector3(NewPos.x, -NewPos.z, NewPos.y);
			NewPos                       = AlignNewPos(NewCubePos);
			NewPos                       = new Vector3(NewPos.x, NewPos.z, -NewPos.y - 0.01f);
			SelectionCube.localPosition  = NewPos;

			// Assign variables
			EditorPlatLookManager EditMan = NewBlock.GetComponent<EditorPlatLookManager>();
			EditMan.Index                 = LvlData.Count - 1;
			EditMan.TypA                  = SelectedIndices[0];
			EditMan.TypB                  = SelectedIndices[1];
			// The manager starts with AttrB (1,2), the same values SelectionMoveTap and
			// ToolbarBtnPressed reset the counter labels to.
			EditMan.AttrB                 = new Vector2(1, 2);
			EditMan.TaphHoldIns           = TapHoldInstruction;
			LvlData[LvlData.Count - 1].Gb = EditMan;
		}
		
	}

	/// <summary>
	/// Rounds Pos to whole numbers, then lifts it until no entry in LvlData occupies it. Each
	/// occupied cell adds that entry's AttrB.x when above 1, or else 1. For example, with blocks at
	/// (2,0,3) and (2,1,3), an input of (2,0,3) becomes (2,2,3); if the first block had AttrB.x 3,
	/// it would become (2,3,3).
	/// </summary>
	private Vector3 AlignNewPos(Vector3 Pos)
	{
		Pos                 = new Vector3(Mathf.RoundToInt(Pos.x), Mathf.RoundToInt(Pos.y), Mathf.RoundToInt(Pos.z));
		for (int i = 0; i < LvlData.Count; i++)
		{
			if (LvlData[i].Position == Pos)
			{
				if (LvlData[i].AttrB.x > 1f)
				{
					Pos += Vector3.up * LvlData[i].AttrB.x;
				}
				else
				{
					Pos += Vector3.up;
				}
				// Restarts the scan after each lift, because the new height can collide with an
				// entry already passed.
				i = -1;
			}
		}
		return Pos;
	}

	/// <summary>
	/// Shrinks the old theme button to 0.9 and grows the new one to full scale. Choosing the
	/// current world does nothing.
	/// </summary>
	public void UpdateCurWorld(int World)
	{
		if (CurWorld != World)
		{
			WorldThemesBtns[CurWorld].DOScale(Vector3.one*0.9f, 0.5f);
			WorldThemesBtns[World].DOScale(Vector3.one, 0.5f);
			CurWorld = World;
		}
	}
		
	/// <summary>
	/// Re-arms the action button, which Action disables for one second.
	/// </summary>
	private void EnableAction()
	{
		ActionRect.GetComponent<Image>().raycastTarget = true;
	}

	/// <summary>
	/// Activates the upload dialog and rotates it into place.
	/// </summary>
	public void DoBringUploadUI()
	{
		UploadDialog.gameObject.SetActive(true);
		UploadDialog.DOLocalRotate(Vector3.zero, 0.5f);
	}

	public void ValidateUploadBtn()
	{
		// The upload button becomes active once a name has been typed.
		if (!string.IsNullOrEmpty(UploadNameTxt.text))
		{			
			// Becoming active is one-way here; clearing the name later does not disable the button
			// again.
			UploadDialogBtn.raycastTarget = true;
			UploadDialogBtn.DOFade(1f, 0.5f);
		}
	}

	public void DoUpload()
	{
		string DataToBeUploaded = UploadNameTxt.text;
		// '|' is removed from the name before upload. The level code is sent as ASCII bytes, and
		// the result arrives through UserUploadCompleted or UserUploadFailed.
		DataToBeUploaded = DataToBeUploaded.Replace("|", string.Empty); 
		Loading.SetActive(true);
		BackendHelper.UploadData(DataToBeUploaded, Encoding.ASCII.GetBytes(Env.LevelCode));
	}

	/// <summary>
	/// Toggles between editing and playing. Entering play closes every input, compiles LvlData into
	/// a level code, generates it through LvlMan and schedules a screenshot. Returning to edit
	/// restores the editor UI and cancels a pending screenshot.
	/// </summary>
	public void Action()
	{
		IfPlaying = !IfPlaying;		

		// Disable action rect raycast temporarily
		ActionRect.GetComponent<Image>().raycastTarget = false;
		// The button ignores taps for one second so a double tap cannot toggle twice while tweens
		// are running.
		Invoke("EnableAction", 1f);

		// CollPlane is active only while playing.
		CollPlane.SetActive(IfPlaying);

		if (IfPlaying)
		{
			// The first switch to play skips the popup; every later one shows it.
			if (FirstTimeAction)
			{
				LvlMan.UnfocusedShowPopup();
			}
			else
			{
				FirstTimeAction = true;
			}
		
			ActionTxt.text = "EDIT";
			UnFoldTollbar();
			UnSelect();
			IfDestinationInputToggled = false;
			InputPos.DOScale(Vector3.zero, 0.2f);
			EraserTool.DOScale(Vector3.zero, 0.25f);

			// Tweens still running on the destination input and stick are killed before they are
			// shrunk, so a pending fade-in cannot reopen them.
			DOTween.Kill(InputDestination);
			InputDestination.rectTransform.DOScale(Vector3.zero, 0.25f);
			Toolbar.DOAnchorPosY(160f, 0.25f).SetDelay(0.5f).OnComplete(DisableEditor);

			if (InputDestination.raycastTarget)
			{
				InputDestination.DOFade(0f, 0.2f);
				InputDestination.raycastTarget = false;
			}
			Image InputDestinationStickXYZ_Img = InputDestinationStickXYZ.GetComponent<Image>();
			DOTween.Kill(InputDestinationStickXYZ);
			DOTween.Kill(InputBeforeAfterToggle);
			InputDestinationStickXYZ.DOScale(0f, 0.2f);
			InputBeforeAfterToggle.DOScale(0f, 0.2f);
			InputDestinationStickXYZ_Img.raycastTarget = false;
			// Commits the target with the same cube-space-to-level-space formula as
			// ClickedInputDestinationDisable, then resets the target cube.
			Vector3 SelectedPos = (SelectionTargetCube.localPosition + SelectionCube.localPosition);
			LvlData[LvlData.Count - 1].Target = new Vector3(Mathf.Round(SelectedPos.x), -Mathf.Round(SelectedPos.z), Mathf.Round(SelectedPos.y));
			SelectionTargetCube.localPosition = Vector3.zero;
			SelectionTargetCube.gameObject.SetActive(false);
			if (InputRGBY.raycastTarget)
			{
				InputRGBY.DOFade(0.0f, 0.5f);
				InputRGBYIcon.DOFade(0.0f, 0.5f);
				InputRGBY.rectTransform.DOAnchorPosY(-160, 0.5f);
				InputRGBY.raycastTarget = false;
				InputSwitchBtnPanel.DOFade(0.0f, 0.5f);
				InputSwitchBtnTxt.DOFade(0.0f, 0.5f);
				InputSwitchBtnPanel.raycastTarget = false;
			}
			if (InputAttrBY.raycastTarget)
			{
				InputAttrBX.DOFade(0.0f, 0.5f);
				InputAttrBXInfo.DOFade(0.0f, 0.5f);
				InputAttrBY.DOFade(0.0f, 0.5f);
				InputAttrBYInfo.DOFade(0.0f, 0.5f);
				InputAttrBX.raycastTarget = false;
				InputAttrBY.raycastTarget = false;
			}

			// COMPILE LEVEL CODE AND LOAD LEVEL
			string LvlStr    = (CurWorld + 1)*10 + "" + Dir + "0";
			for (int i = 0; i < LvlData.Count; i++)
			{
				LvlStr     += " ";
				// Each block follows a space, and a starred block is prefixed with ".". The start
				// block has no Gb, so it is never starred.
				if (LvlData[i].Gb != null && LvlData[i].Gb.Starred)
				{
					LvlStr += ".";
				}
				Vector3 PosBlock     = LvlData[i].Position;
				int     TypA         = LvlData[i].TypeA; 
				int     TypB         = LvlData[i].TypeB;
				// Short form: a plain block (type A 0 or 1, type B 0) with x and z below 10 is
				// written as bare x, y and z. For example, (3,0,7) becomes "307".
				if (PosBlock.x < 10 && PosBlock.z < 10)
				{
					if (TypA == 1 || TypA == 0)
					{
						if (TypB == 0)
						{
							LvlStr += PosBlock.x + "" + PosBlock.y + "" + PosBlock.z;
							continue;
						}
					}
				}

				// Long form: x and z are padded to two digits around y, and the type A and type B
				// suffixes follow. For example, x 12, y 1, z 4 gives "12104".
				string FormBlockX    = PosBlock.x < 10 ? "0" + PosBlock.x : "" + PosBlock.x;
				string FormBlockZ    = PosBlock.z < 10 ? "0" + PosBlock.z : "" + PosBlock.z;
				// For type A 2 and up, the A suffix is TypA + AttrA - 1, with AttrA forced to 3
				// above type 3. For example, type 3 with AttrA 2 gives "4", and type 4 always
				// gives "6".
				int    AttrA         = TypA > 3 ? 3 : LvlData[i].AttrA;
				string AdditBlockA   = TypA == 0 || TypA == 1 ? string.Empty : "" + (TypA + AttrA - 1) ;
				string AdditBlockB   = string.Empty;
				Vector2 AttrB        = LvlData[i].AttrB;
				Vector3 Trg          = LvlData[i].Target;
				// Type B suffixes: 1 is "0", 2 is "1" plus the target, 3 is "2" or "3" (after
				// move) plus the target with height - 1, 4 is 4 + AttrA plus the switch flag, 5 is
				// "8" plus both AttrB values, and 6 is "9".
				switch (TypB)
				{
					case 1:
						AdditBlockB = "0";
						break;
					case 2:
						string  TrgX = string.Empty;
						string  TrgZ = string.Empty;
						// The target's x and z are both padded to two digits only when either
						// exceeds 9. For example, a type B 2 target of (5,2,12) gives "105212",
						// while (5,2,4) gives "1524".
						if (Trg.x > 9 || Trg.z > 9)
						{
							TrgX = Trg.x > 9 ? "" + Trg.x : "0" + Trg.x;
							TrgZ = Trg.z > 9 ? "" + Trg.z : "0" + Trg.z;
						}
						else
						{
							TrgX = Trg.x + "";
							TrgZ = Trg.z + "";
						}
						AdditBlockB = "1" + TrgX + "" + Trg.y + "" + TrgZ;
						break;
					case 3:
						string TrgFlpX = string.Empty;
						string TrgFlpZ = string.Empty;
						if (Trg.x > 9 || Trg.z > 9)
						{
							TrgFlpX = Trg.x > 9 ? "" + Trg.x : "0" + Trg.x;
							TrgFlpZ = Trg.z > 9 ? "" + Trg.z : "0" + Trg.z;
						}
						else
						{
							TrgFlpX = Trg.x + "";
							TrgFlpZ = Trg.z + "";
						}
						AdditBlockB =  LvlData[i].AfterMove ? ("3" + TrgFlpX + "" + (Trg.y - 1) + "" + TrgFlpZ) : ("2" + TrgFlpX + "" + (Trg.y - 1) + "" + TrgFlpZ);
						break;
					case 4:
						AdditBlockB = "" + (4 + AttrA);
						if (LvlData[i].IfBtn) { AdditBlockB += "1"; }
						else { AdditBlockB += "0"; }
						break;
					case 5:
						AdditBlockB = "8" + AttrB.x + "" + AttrB.y;
						break;
					case 6:
						AdditBlockB = "9";
						break;
				}
				// A type B suffix is always preceded by one type A digit, so "0" fills in for
				// plain type A. For example, type A 1 and type B 5 at (2,0,3) with AttrB (1,2)
				// encode as "020030812".
				if (string.IsNullOrEmpty(AdditBlockA) && !string.IsNullOrEmpty(AdditBlockB))
				{
					AdditBlockA = "0";
				}
				LvlStr += FormBlockX + "" + PosBlock.y + "" + FormBlockZ + AdditBlockA + AdditBlockB;
			}

			// SelfGenerated and the code are set before Generate(false) builds the level;
			// decorations and the character shadow are set up afterwards.
			LvlMan.enabled                     = true;
			LvlMan.SelfGenerated                = true;
			LvlMan.Env.LevelCode                = LvlStr;
			LvlMan.Env.Generate(false);
			LvlMan.Env.GenerateDecorations();
			LvlMan.CalibrateLvlCharShadow();

			Color BgColor                      = Background[CurWorld].color;
			LevelEditorVisuals.SetActive(false);
			Background[CurWorld].color          = new Color(BgColor.r, BgColor.g, BgColor.b, 0);
			Background[CurWorld].DOFade(1f, 1f);
			Cam.CameraTargets[0].TargetTransform = Loop_Bot;
			EditorLvl.gameObject.SetActive(false);
			SelectionCube.gameObject.SetActive(false);
			Vignette.SetActive(true);
			Pan.RestrictNegativ                 = false;
			PlayerStartMarker.SetActive(true);

			// The player's shadow object is re-enabled when it exists.
			CharacterMoveAI CharMve = LvlMan.Player.GetComponent<CharacterMoveAI>();
			if (CharMve.Shad != null) { CharMve.Shad.SetActive(true); }
			// Captures a thumbnail four seconds into play; the edit branch cancels it if the user
			// returns first.
			Invoke("BeginTakingScreenshot", 4f);
		}
		else
		{
			// Edit branch: smoothing goes back to 0 (DisableEditor sets 0.15 for play), the editor
			// objects return, and the camera follows the pan target again from (1,-1,0).
			ActionTxt.text                  = "PLAY";
			Cam.HorizontalFollowSmoothness  = 0f;
			Cam.VerticalFollowSmoothness    = 0f;
			EditorLvl.gameObject.SetActive(true);
			ParentCanvasEditor.SetActive(true);
			SelectionCube.gameObject.SetActive(true);
			Vignette.SetActive(false);
			DOTween.Kill(Camera.main);
			Camera.main.DOOrthoSize(6f, 0.5f);
			ActionRect.DOAnchorPos(new Vector2(10, 10), 0.5f);
			Toolbar.DOAnchorPosY(0f, 0.5f);
			InputPos.anchoredPosition       = new Vector2(50, -160);
			EraserTool.anchoredPosition     = new Vector2(-60, -160);
			InputPos.DOScale(Vector3.one, 0.5f);
			EraserTool.DOScale(Vector3.one, 0.5f);
			PlayerStartMarker.SetActive(false);
			LvlMan.enabled                  = false;
			LvlMan.SelfGenerated             = false;
			LvlMan.UnfocusLvl();
			Color BgColor                   = Background[CurWorld].color;
			LevelEditorVisuals.SetActive(true);
			Background[CurWorld].color       = new Color(BgColor.r, BgColor.g, BgColor.b, 0);
			Cam.CameraTargets[0].TargetTransform = CameraPanTarget;
			CameraPanTarget.position        = new Vector3(1, -1, 0);
			Pan.RestrictNegativ             = true;
			Pan.ClampBound                  = Vector2.one * 29f;

			// Cancel take screeshot if invoked
			if (IsInvoking("BeginTakingScreenshot"))
			{
				// Without this, a capture could fire while the editor is showing.
				CancelInvoke("BeginTakingScreenshot");
			}
		}
	}

	private void BeginTakingScreenshot()
	{
		StartCoroutine(CaptureScreenshot());
	}

	/// <summary>
	/// Saves the middle half of the screen as the level thumbnail and stores it on BackendHelper
	/// for a later upload.
	/// </summary>
	IEnumerator CaptureScreenshot()
	{
		// ReadPixels needs the finished frame, so the read waits for the end of the frame.
		yield return new WaitForEndOfFrame();
		int Width   = Screen.width;
		int Height  = Screen.height;
		Texture2D Tex = new Texture2D(Width, Height / 2, TextureFormat.RGB24, false);
		// Reads rows from Height / 4 up to Height * 3 / 4. For example, on a 1080x1920 screen this
		// is a 1080x960 strip starting at y = 480.
		Tex.ReadPixels(new Rect(0, Height/4, Width, Height / 2), 0, 0);
		Tex.Apply();
		// The previous thumbnail texture is destroyed before it is replaced.
		if (BackendHelper.LastScreenshot != null) { Destroy(BackendHelper.LastScreenshot); }
		BackendHelper.LastScreenshot = Tex;
	}

	/// <summary>
	/// Runs when the toolbar finishes sliding away on entering play. It adds 0.15 follow smoothing
	/// and hides the editor canvas.
	/// </summary>
	private void DisableEditor()
	{
		Cam.HorizontalFollowSmoothness = 0.15f;
		Cam.VerticalFollowSmoothness   = 0.15f;
		ParentCanvasEditor.SetActive(false);
	}

	/// <summary>
	/// Grows the toolbar to 160 units high and fades in the type B row. BtnsTypeB_Icons must be at
	/// least as long as BtnsTypeB.
	/// </summary>
	public void FoldTollbar()
	{	
		Toolbar.DOSizeDelta(new Vector2(Toolbar.sizeDelta.x, 160), 0.5f);
		for (int i = 0; i < BtnsTypeB.Length; i++)
		{
			BtnsTypeB[i].DOFade(1f, 0.5f);
			BtnsTypeB_Icons[i].DOFade(1f, 0.5f); 
		}

	}

	/// <summary>
	/// Shrinks the toolbar back to 80 units and fades out the type B row and its icons.
	/// </summary>
	public void UnFoldTollbar()
	{

		Toolbar.DOSizeDelta(new Vector2(Toolbar.sizeDelta.x, 80), 0.5f);
		for (int i = 0; i < BtnsTypeB.Length; i++)
		{
			BtnsTypeB[i].DOFade(0f, 0.5f);
			BtnsTypeB_Icons[i].DOFade(0f, 0.5f); 
		}
	}

	/// <summary>
	/// TypeA is 1-based. The previously selected button returns to its default colour, and
	/// IfSelected switches ToolbarBtnPressed into deselect or replace mode.
	/// </summary>
	public void SelectA(int TypeA)
	{
		if (SelectedIndices[0] > 0)
		{			
			BtnsTypeA[SelectedIndices[0] - 1].DOColor(DefaultBtnColor, 0.2f);
		}
		BtnsTypeA[TypeA - 1].DOColor(SelectedBtnColor, 0.2f);
		SelectedIndices[0] = TypeA;
		IfSelected         = true; 
	}

	/// <summary>
	/// Same as SelectA for the type B row, but it does not touch IfSelected.
	/// </summary>
	public void SelectB(int TypeB)
	{
		if (SelectedIndices[1] > 0)
		{			
			BtnsTypeB[SelectedIndices[1] - 1].DOColor(DefaultBtnColor2, 0.2f);
		}
		BtnsTypeB[TypeB - 1].DOColor(SelectedBtnColor, 0.2f);
		SelectedIndices[1] = TypeB;
	}

	/// <summary>
	/// Clears both selections and restores both buttons' colours.
	/// </summary>
	public void UnSelect()
	{
		if (SelectedIndices[0] > 0)
		{
			BtnsTypeA[SelectedIndices[0] - 1].DOColor(DefaultBtnColor, 0.2f);
		}
		IfSelected = false;
		if (SelectedIndices[1] != 0) 
		{
			BtnsTypeB[SelectedIndices[1] - 1].DOColor(DefaultBtnColor2, 0.2f);
		}
		SelectedIndices[0] = 0; 
		SelectedIndices[1] = 0;
	}

	/// <summary>
	/// Clears only type B, setting the colour directly instead of tweening it.
	/// </summary>
	public void UnSelectB()
	{
		if (SelectedIndices[1] != 0)
		{
			BtnsTypeB[SelectedIndices[1] - 1].color = DefaultBtnColor2;
		}
		SelectedIndices[1] = 0;
	}
}
