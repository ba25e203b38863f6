/*
 * Shows or hides a coloured platform according to four global switch flags.
 * ActivateDeactivateColorTrig holds the flags and raises OnClicked. Each Platform maps its
 * PlatformTyp to one flag, then either toggles its Ring and walkable layer or hands off to
 * PlatLookManager.SwitchStyleChange when DontDisableRing is set. The flags must be set before
 * ChangedVal is called, because handlers read them during the event.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
	public enum PlatformColor {
		Red,
		Green,
		Blue,
		Yellow
	}
	public PlatformColor PlatformTyp = PlatformColor.Red;
	public bool DontDisableRing=false;

	[HideInInspector]public GameObject Ring;
	GameObject Mark;


	void Start () 
	{
		ActivateDeactivateColorTrig.OnClicked += ChangeVal;
		// Ring must already be set by PlatLookManager.MakeRing; otherwise the block starts
		// non-walkable until its switch turns on.
		if (DontDisableRing)
		{
			Ring.SetActive(true);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("NonWalkableBlock");
		}
	}
	public void SetPlatformTyp (int Typ) 
	{
		// Values outside 0 to 3 leave the current colour.
		switch (Typ) {
		case 0:
			PlatformTyp = PlatformColor.Red;
			break;
		case 1:
			PlatformTyp = PlatformColor.Green;
			break;
		case 2:
			PlatformTyp = PlatformColor.Blue;
			break;
		case 3:
			PlatformTyp = PlatformColor.Yellow;
			break;
		}
	}
	void OnDestroy () 
	{
		ActivateDeactivateColorTrig.OnClicked -= ChangeVal;
	}
	void ChangeVal () 
	{
		switch (PlatformTyp) {
		case PlatformColor.Red:
			ActivateDeactivate(ActivateDeactivateColorTrig.RedSwitch);
			break;
		case PlatformColor.Green:
			ActivateDeactivate(ActivateDeactivateColorTrig.GreenSwitch);
			break;
		case PlatformColor.Blue:
			ActivateDeactivate(ActivateDeactivateColorTrig.BlueSwitch);
			break;
		case PlatformColor.Yellow:
			ActivateDeactivate(ActivateDeactivateColorTrig.YellowSwitch);
			break;
		}
	}
	void ActivateDeactivate (bool val) 
	{
		// While Ring is null, neither state change has any effect.
		if (val)
		{
			if (Ring!=null) {
				if (!DontDisableRing)
				{
					Ring.SetActive (true);
					gameObject.layer = LayerMask.NameToLayer("Block");
				}
				else
				{
					GetComponent<PlatLookManager>().SwitchStyleChange(true);
				}
			}
		}
		else
		{
			if (Ring!=null) {
				if (!DontDisableRing)
				{
					Ring.SetActive (false);
					gameObject.layer = LayerMask.NameToLayer("NonWalkableBlock");
				}
				else
				{
					GetComponent<PlatLookManager>().SwitchStyleChange(false);
				}
			}
		}
	}
}
public static class ActivateDeactivateColorTrig
{
	public delegate void ClickAction ();
	public static event ClickAction OnClicked;

	public static bool RedSwitch=false;
	public static bool GreenSwitch=false;
	public static bool BlueSwitch=false;
	public static bool YellowSwitch=false;

	public static void ChangedVal()
	{
		// The null check skips raising the event when nothing is subscribed.
		if (OnClicked != null) OnClicked();
	}
}
