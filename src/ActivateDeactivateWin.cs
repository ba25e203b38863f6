using UnityEngine;

public static class ActivateDeactivateWin
{
	public static bool LevelWin = false;

	public delegate void ClickAction();
	public static event ClickAction OnClicked;

	public static void ChangedVal()
	{
		// Throws NullReferenceException when no handler is subscribed to OnClicked.
		OnClicked();
	}
}
