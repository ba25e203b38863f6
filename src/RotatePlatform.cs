/*
 * Turns a block 90 degrees about its up axis when the player lands on it, carrying the player as a
 * child. When the player moves more than 2.2 away, the block turns back to its starting angles.
 * Start spawns a RotateBlockPopup whose Options choose the direction, or no turn for 2. Update
 * scales the popup in or out with DOTween as the player comes within or leaves 5 units.
 */
using UnityEngine;
using DG.Tweening;

public class RotatePlatform : MonoBehaviour 
{
	Vector3 InitAngles;
	public GameObject Popup;
	public Transform Player;
	Transform PopupObj;
	RotateBlockPopup PopupRot;
	const float Duration = 0.5f;
	Transform Pl;
	bool IfPoppedIn=false;

	void Start () 
	{
		InitAngles = transform.localEulerAngles;

		Vector3 TmpPos = transform.position;
		// The popup's child 0 holds RotateBlockPopup. The spawned root is reparented so it does
		// not move with this block.
		PopupObj = Instantiate(Popup,new Vector3(TmpPos.x+1f,TmpPos.y-0.5f,TmpPos.z-1.5f),Popup.transform.rotation).transform.GetChild(0);
		PopupRot = PopupObj.GetComponent<RotateBlockPopup>();
		PopupObj.parent.gameObject.transform.SetParent(transform.parent);
	}
	void OnCollisionEnter (Collision coll) 
	{
		if (coll.gameObject.tag=="Player" && Pl==null)
		{
			Pl = coll.transform;
			Pl.parent = transform;
			DoRotatePlatform();
		}
	}
	void Update () 
	{
		float dist = Vector3.Distance(transform.position,Player.position);
		// At a distance of exactly 5, neither branch runs and the popup keeps its state.
		if (!IfPoppedIn && dist<5)
		{
			PopupObj.DOScale(Vector3.one,1f).SetEase(Ease.OutElastic);
			IfPoppedIn = true;
		}
		else if (IfPoppedIn && dist>5)
		{
			PopupObj.DOScale(Vector3.zero,0.5f).SetEase(Ease.InElastic);
			IfPoppedIn = false;
		}
		if (Pl!=null)
		{
			float distPl = Vector3.Distance(transform.position,Pl.position);
			if (distPl>2.2f)
			{
				Pl.parent = null;
				transform.DOLocalRotate(InitAngles,Duration);
				Pl = null;
			}
		}
	}
	public void DoRotatePlatform () 
	{
		if (Pl!=null)
		{
			if (PopupRot.Options==0)
			{
				// With InitAngles 0,0,0 and up 0,1,0, option 0 turns to 0,90,0 and option 1 to
				// 0,-90,0.
				transform.DOLocalRotate(InitAngles + transform.up*90f,Duration);
			}
			else if (PopupRot.Options==1)
			{
				transform.DOLocalRotate(InitAngles + transform.up*-90f,Duration);
			}
		}
	}
}
