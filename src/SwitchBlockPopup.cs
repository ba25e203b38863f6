/*
 * A UI popup that toggles one of four shared color switch flags on ActivateDeactivateColorTrig,
 * picked by Type: 0 red, 1 green, 2 blue, 3 yellow. OnPressed flips Options. SetSwitch updates the
 * label and calls TriggerSwitch, which writes the matching static flag and calls ChangedVal.
 * ActSwitch runs on the shared OnClicked event and brings Options back in line with that flag.
 * ModeChanged hides the popup in zen mode and shows it again afterwards.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SwitchBlockPopup : MonoBehaviour {

	public Text Lbl;
	public int Type;
	public Image Skin;

	[HideInInspector] public bool Options;

	private bool DoneGazing;

	void Start() {

		OnChangeMode.OnClicked += ModeChanged;
		ActivateDeactivateColorTrig.OnClicked += ActSwitch;

	}

	/// <summary>
	/// The inequality check means SetSwitch, and so ChangedVal, runs only for a popup whose Options
	/// differs from the shared flag. A Type outside 0 to 3 does nothing.
	/// </summary>
	private void ActSwitch() {

		switch (Type) {

		case 0:
			if (Options != ActivateDeactivateColorTrig.RedSwitch) {
				SetSwitch (ActivateDeactivateColorTrig.RedSwitch);
			}
			break;
		case 1:
			if (Options != ActivateDeactivateColorTrig.GreenSwitch) {
				SetSwitch (ActivateDeactivateColorTrig.GreenSwitch);
			}
			break;
		case 2:
			if (Options != ActivateDeactivateColorTrig.BlueSwitch) {
				SetSwitch (ActivateDeactivateColorTrig.BlueSwitch);
			}
			break;
		case 3:
			if (Options != ActivateDeactivateColorTrig.YellowSwitch) {
				SetSwitch (ActivateDeactivateColorTrig.YellowSwitch);
			}
			break;

		}

	}

	void OnDestroy() {

		OnChangeMode.OnClicked -= ModeChanged;
		ActivateDeactivateColorTrig.OnClicked -= ActSwitch;

	}

	void ModeChanged() {

		// Entering zen waits 0.8 s before DoChange hides the popup. Leaving zen waits 0.2 s before
		// it shows again.
		float Delay = OnChangeMode.IfZen ? 0.8f : 0.2f;
		Invoke ("DoChange", Delay);

	}

	void DoChange() {

		gameObject.SetActive (!OnChangeMode.IfZen);

	}

	public void OnPressed() {

		// A press toggles only while Skin's raycastTarget is false.
		if (!Skin.raycastTarget) {

			Camera.main.GetComponent<LevelManager>().lastTapTime = 0f;

			if (!Options) {
				
				SetSwitch (true);

			} else {
				
				SetSwitch (false);

			}
			
		}

	}

	void SetSwitch(bool val) {
		
		if (val) {

			Options = true;
			// The label mapping is inverted: Options true shows "OFF" and false shows "ON".
			Lbl.text = "OFF";

			// The camera pan runs only for the red popup in help level 2. DoneGazing is set only
			// after the 1.5 s return, so a second press within that window pans again.
			if (!DoneGazing && MenuUIHandler.HelpLvl2 && Type == 0) {

				Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>().enabled = false;
				// The camera moves to a fixed point and zooms to size 5 over 0.5 s, with
				// ProCamera2D disabled so the two do not compete.
				Camera.main.transform.DOMove(new Vector3(17, 26, -7), 0.5f);
				Camera.main.DOOrthoSize(5, 0.5f);
				Invoke ("ReturnBackGaze", 1.5f);

			}

			TriggerSwitch (true);

		} else {
			
			Options = false;
			Lbl.text = "ON";
			TriggerSwitch (false);
			
		}

	}

	void ReturnBackGaze() {

		// Only the zoom is tweened back here. The camera position is not reset by this method.
		Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>().enabled = true;
		Camera.main.DOOrthoSize(10, 0.5f);

		DoneGazing = true;

	}

	/// <summary>
	/// For a Type outside 0 to 3 no flag is written, but ChangedVal is still called.
	/// </summary>
	void TriggerSwitch(bool val) {
		
		switch (Type) {
		
		case 0:
			ActivateDeactivateColorTrig.RedSwitch = val;
			break;
		case 1:
			ActivateDeactivateColorTrig.GreenSwitch = val;
			break;
		case 2:
			ActivateDeactivateColorTrig.BlueSwitch = val;
			break;
		case 3:
			ActivateDeactivateColorTrig.YellowSwitch = val;
			break;

		}
		
		ActivateDeactivateColorTrig.ChangedVal();
		
	}
}
