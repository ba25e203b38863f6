/*
 * Keeps this object at Offset along Target's up each frame. After a mode change it hides 0.8 s
 * after entering zen mode and shows again 0.2 s after leaving it.
 */
using UnityEngine;

public class PopUpFollow : MonoBehaviour
{
	public float Offset;
	public Transform Target;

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
	void Update () 
	{
		transform.position = Target.position + Offset*Target.up;
	}
}
