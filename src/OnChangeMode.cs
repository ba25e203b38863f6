/// <summary>
/// Holds the static Zen flag, and ChangedVal raises OnClicked for every subscriber.
/// </summary>
public static class OnChangeMode {
	public static bool IfZen ;	

	public delegate void ClickAction();
    public static event ClickAction OnClicked;
    
    public static void ChangedVal(){
        if (OnClicked != null) OnClicked();
    }
}
