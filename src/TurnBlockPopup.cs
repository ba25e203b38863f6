/*
 * A popup button that cycles Options 0, 1, 2, which TurnBlock reads as clockwise, counterclockwise
 * and off. The label is updated to show the new state. ModeChanged hides the popup in zen mode and
 * shows it again afterwards.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TurnBlockPopup : MonoBehaviour {

	public Text Lbl;

	[HideInInspector] public int Options;

	void Start() {

		OnChangeMode.OnClicked += ModeChanged;

	}

	void OnDestroy() {
		
		OnChangeMode.OnClicked -= ModeChanged;
		
	}
	
	void ModeChanged() {
		
		float Delay = OnChangeMode.IfZen ? 0.8f : 0.2f;
		Invoke ("DoChange", Delay);
		
	}
	
	void DoChange() {
		
		gameObject.SetActive (!OnChangeMode.IfZen);
		
	}

	public void OnPressed() {

		Camera.main.GetComponent<LevelManager>().lastTapTime = 0f;

		// The label shows the state just entered: 1 shows "↶", 2 shows "OFF" and 0 shows "↷".
		switch (Options) {

			case 0:
				
				Options = 1;
				Lbl.text = "↶";
				break;

			case 1:
				
				Options = 2;
				Lbl.text = "OFF";
				break;

			case 2:
				
				Options = 0;
				Lbl.text = "↷";
				break;

		}

	}

}
