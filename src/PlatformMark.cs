/*
 * Applies an effect to the player on contact. Reverse turns the player 180 degrees after a delay,
 * teleport moves them to TeleportPosition, and fast and slow scale Time.timeScale.
 * OnCollisionEnter stores the player in Pl and schedules delayed effects with Invoke, which
 * Teleport and EnableCharacterAI complete. A helper box and line to TeleportPosition are spawned,
 * and they are shown only on teleport marks while zen mode is on.
 */
using UnityEngine;

public class PlatformMark : MonoBehaviour
{
	public enum Mark {
		ReverseMark,
		TeleportMark,
		FastMark,
		SlowMark
	}

	Transform Pl;
	[HideInInspector]public bool DontWork=false;
	[HideInInspector]public Vector3 TeleportPosition;

	public GameObject HelperBox;
	public GameObject HelperLine;
	GameObject HelperB;
	LineRenderer HelperL;

	public Mark PlatMark = Mark.ReverseMark;
	Vector3 ReverseEuler;
	const float Delay = 0.15f;
	const float ReverseDuration = 0.2f;
	[HideInInspector]public float FastTimeScaleMultiplier = 1.2f;
	[HideInInspector]public float SlowTimeScaleMultiplier = 0.6f;

	void Reset () 
	{
		// Unity calls Reset when the component is added or reset in the editor, so the default
		// target is one unit above the block.
		TeleportPosition = transform.position + Vector3.up;
	}

	void Start () 
	{
		OnChangeMode.OnClicked += ChangeVal;
		HelperB = Instantiate(HelperBox, TeleportPosition, Quaternion.identity);
		HelperL = Instantiate(HelperLine, TeleportPosition, Quaternion.identity).GetComponent<LineRenderer>();
		HelperB.transform.parent = transform.parent;
		HelperL.transform.parent = transform.parent;
		// The line runs from the block to the target and is set only here, so moving either later
		// leaves it stale.
		HelperL.SetPosition(0,transform.position);
		HelperL.SetPosition(1,TeleportPosition);
		HelperB.SetActive(false);
		HelperL.gameObject.SetActive(false);
	}
	void OnDestroy () 
	{
		OnChangeMode.OnClicked -= ChangeVal;
	}
	void ActiateHelpers () {
		if (HelperB != null) {
			HelperB.SetActive(true);
			HelperL.gameObject.SetActive(true);
		}
	}
	void DeActiateHelpers () {
		if (HelperB != null) {
			HelperB.SetActive(false);
			HelperL.gameObject.SetActive(false);
		}
	}
	void ChangeVal () {
		if (PlatMark == Mark.TeleportMark)
		{
			if (OnChangeMode.IfZen)
			{
				// Helpers appear 0.8 s after entering zen mode. Leaving zen cancels a pending show
				// and hides them after 0.05 s.
				Invoke("ActiateHelpers",0.8f);
			}
			else
			{
				CancelInvoke("ActiateHelpers");
				Invoke("DeActiateHelpers",0.05f);
			}
		}
	}
	void OnCollisionEnter (Collision coll) 
	{
		// Pl doubles as a busy flag: later hits are ignored until Teleport or EnableCharacterAI
		// clears it. Fast and slow never clear it, so they act only once per block.
		if (coll.gameObject.tag=="Player" && Pl==null && !DontWork)
		{
			Pl = coll.transform;
			switch (PlatMark)
			{
			case Mark.ReverseMark:
				// For an upright player (up = 0,1,0) with yaw 30, this gives yaw 210.
				ReverseEuler = Pl.eulerAngles + Pl.up*180;
				Invoke("ReverseDir",Delay);
				break;
			case Mark.TeleportMark:
				Invoke("Teleport",Delay);
				break;
			case Mark.FastMark:
				// Multiplies instead of setting, so effects from different blocks stack: 1.0
				// becomes 1.2 after a fast block, then 0.72 after a slow one.
				Time.timeScale*=FastTimeScaleMultiplier;
				break;
			case Mark.SlowMark:
				Time.timeScale*=SlowTimeScaleMultiplier;
				break;
			}
		}
	}
	public void SetMark (int Index) 
	{
		// Only 1 and 2 are mapped; other values keep the current mark.
		if (Index==1)
		{
			PlatMark = Mark.TeleportMark;
		}
		else if (Index==2)
		{
			PlatMark = Mark.ReverseMark;
		}
	}
	void Teleport () 
	{
		// Places the player 0.48 above the target with rotation cleared, then frees the mark for
		// another hit.
		Pl.position = TeleportPosition + Vector3.up*0.48f;
		Pl.localEulerAngles=Vector3.zero;
		Pl = null;
	}
	public void SetTyp(int Val) 
	{
		// This order (fast, slow, reverse, teleport) differs from the enum's declaration order.
		switch (Val)
		{
		case 0:
			PlatMark = Mark.FastMark;
			break;
		case 1:
			PlatMark = Mark.SlowMark;
			break;
		case 2:
			PlatMark = Mark.ReverseMark;
			break;
		case 3:
			PlatMark = Mark.TeleportMark;
			break;
		}
	}
	void ReverseDir () 
	{
		// Movement AI and animator are paused and velocity zeroed so nothing overrides the new
		// facing; they are restored after ReverseDuration.
		Pl.gameObject.GetComponent<CharacterMoveAI>().enabled = false;
		Pl.gameObject.GetComponent<Animator>().enabled = false;
		Pl.gameObject.GetComponent<Rigidbody>().velocity=Vector3.zero;
		Pl.eulerAngles = ReverseEuler;
		Invoke("EnableCharacterAI",ReverseDuration);
	}
	void EnableCharacterAI () 
	{
		Pl.gameObject.GetComponent<CharacterMoveAI>().enabled = true;
		Pl.gameObject.GetComponent<Animator>().enabled = true;
		Pl = null;
	}
}
