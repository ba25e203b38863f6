/*
 * Popup button that cycles Options 0, 1, 2, which RotatePlatform reads to choose a rotation
 * direction or none. It hides after entering zen mode and reappears after leaving it, with the
 * same delays as other popups.
 */
using UnityEngine;

public class RotateBlockPopup : MonoBehaviour
{
	public UnityEngine.UI.Text Lbl;
	[HideInInspector]public int Options=0;

	void Start () 
	{
		OnChangeMode.OnClicked += ModeChanged;
	}
	void OnDestroy () 
	{
		OnChangeMode.OnClicked -= ModeChanged;
	}
	void ModeChanged () 
	{
		float DoWait = ((OnChangeMode.IfZen) ? 0.8f : 0.2f);
		Invoke("DoChange",DoWait);
	}
	void DoChange () 
	{
		gameObject.SetActive(!OnChangeMode.IfZen);
	}
	public void OnPressed() 
	{
		Camera.main.GetComponent<LevelManager>().lastTapTime = 0;
		// Each press advances one step and wraps from 2 back to 0; the label shows the new option.
		switch (Options)
		{
		case 0:
			Options = 1;
			Lbl.text = "↷";
			break;
		case 1:
			Options = 2;
			Lbl.text = "OFF";
			break;
		case 2:
			Options = 0;
			Lbl.text = "↶";
			break;
		}
	}
}
