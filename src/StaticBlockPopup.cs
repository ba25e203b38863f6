/*
 * StaticBlockOpt holds the shared turn option and its event; StaticBlockPopup hides its object 0.8
 * s after zen mode starts, shows it 0.2 s after it ends, and on each press steps the option
 * 0→1→2→3→0 before raising the event.
 */
using UnityEngine;

public static class StaticBlockOpt
{
    public static int Option = 0;
    public delegate void ClickAction();
    public static event ClickAction OnClicked;
    public static void ChangedVal()
    {
        // Does nothing when there are no subscribers.
        if (OnClicked != null) OnClicked();
    }
}

public class StaticBlockPopup : MonoBehaviour
{
    void Start()
    {
        OnChangeMode.OnClicked += ModeChanged;
    }

    void OnDestroy()
    {
        OnChangeMode.OnClicked -= ModeChanged;
    }

    void ModeChanged()
    {
        float Delay = OnChangeMode.IfZen ? 0.8f : .2f;
        Invoke("DoChange", Delay);
    }

    void DoChange()
    {
        gameObject.SetActive(!OnChangeMode.IfZen);
    }

    public void OnPressed()
    {
        Camera.main.GetComponent<LevelManager>().lastTapTime = 0;
        // Any value outside 0–3 is left as it is, but the event still fires.
        switch (StaticBlockOpt.Option)
        {
            case 0:
                StaticBlockOpt.Option = 1;
                break;
            case 1:
                StaticBlockOpt.Option = 2;
                break;
            case 2:
                StaticBlockOpt.Option = 3;
                break;
            case 3:
                StaticBlockOpt.Option = 0;
                break;
        }
        StaticBlockOpt.ChangedVal();
    }
}
