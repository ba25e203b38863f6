using UnityEngine;

public static class ActivateDeactivateWin
{
	public static bool LevelWin = false;

	public delegate void ClickAction();
	public static event ClickAction OnClicked;

	public static void ChangedVal()
	{
		// Does nothing when no handler is subscribed to OnClicked.
		if (OnClicked != null) OnClicked();
	}
}
