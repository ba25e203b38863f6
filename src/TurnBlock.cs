/*
 * Rotates a block 90° about X or Z while carrying the player, then turns it back after the player
 * leaves. Start wraps the block in a new pivot object, Rotater, which the tweens rotate. It also
 * spawns a popup whose TurnBlockPopup.Options chooses clockwise, counterclockwise or off. After
 * each mode change, CheckMoveAlong probes four neighbouring points to pick the axis. A collision
 * with the player parents the player to the block and starts the rotation after Delay.
 * RotationComplete releases the player, and OnCollisionExit rotates the pivot back and clears Pl.
 */
using UnityEngine;
using DG.Tweening;

public class TurnBlock : MonoBehaviour {

	private enum Dir {
		Clockwise,
		CounterClockwise,
		Off
	}

	public GameObject Popup;

	public Sprite PopupSprite;

	/// <summary>
	/// This is not assigned in this class, yet Update reads its position every frame.
	/// </summary>
	[HideInInspector] public Transform Player;

	private const float Delay = 0.15f;
	private const float Duration = 0.5f;

	private Dir Direction;


	private Transform Pl;
	private int Angle;

	public bool MoveAlongZ;
	public bool MoveAlongX;

	private Transform PopupObj;
	private TurnBlockPopup PopupTurn;

	/// <summary>
	/// The pivot sits at the block's position. Rotations are applied to it rather than to the
	/// block.
	/// </summary>
	private GameObject Rotater;

	private bool ZenLock;

	private bool IfPoppedIn;
	private Vector3 RotDir;

	/// <summary>
	/// This is set only after a turn finishes. A player leaving mid-turn therefore does not trigger
	/// the return rotation.
	/// </summary>
	private bool Completed;

	void Start () {

		CheckMoveAlong ();
		OnChangeMode.OnClicked += CheckMoveAlong;

		Rotater = new GameObject("TurnBlock");
		Rotater.transform.position = transform.position;
		Rotater.transform.parent = transform.parent;
		transform.parent = Rotater.transform;

		Vector3 pos = transform.position;

		// The popup is spawned offset by (+1, -0.5, -1.5). Child 0 holds TurnBlockPopup and the
		// Image. The root is reparented to the block's original parent, so it does not turn with
		// the pivot.
		PopupObj = Instantiate(Popup, 
								 new Vector3(pos.x + 1f, 
								 			 pos.y - 0.5f, 
								 			 pos.z - 1.5f),
																			 Popup.transform.rotation).transform.GetChild(0);

		PopupTurn = PopupObj.GetComponent<TurnBlockPopup>();
		PopupObj.parent.gameObject.transform.SetParent(transform.parent.parent);

		PopupObj.GetComponent<UnityEngine.UI.Image>().sprite = PopupSprite;

		if (MoveAlongZ) {

			// When MoveAlongZ is set in the inspector, child 0 is tilted 90° about X.
			transform.GetChild (0).eulerAngles += Vector3.right*90f;

		}

	}

	void CheckMoveAlong() {

		if (OnChangeMode.IfZen) {

			StopCoroutine("RotateHandle");

			ZenLock = true;

		} else {

			// ZenLock blocks collisions for 0.1 s after leaving zen, the same delay used before
			// probing the neighbours.
			Invoke ("DisableZenLock", 0.1f);
			Invoke ("CheckRotateTrigger", 0.1f);

		}

	}

	void CheckRotateTrigger() {
		
		// Each probe is a sphere of radius 0.1, 0.7 units from the centre. For example, occupied
		// left and right with empty front and back selects X. Any neighbour on the other axis
		// clears that choice, so an axis is chosen only when exactly one opposite pair is
		// occupied.
		bool Right = CheckTrigger (transform.position + Vector3.right*0.7f);
		bool Left = CheckTrigger (transform.position - Vector3.right*0.7f);
		bool Up = CheckTrigger (transform.position + Vector3.forward*0.7f);
		bool Down = CheckTrigger (transform.position - Vector3.forward*0.7f);

		MoveAlongX = Right && Left;
		MoveAlongZ = Up && Down;

		if (MoveAlongX) {
			if (Up || Down) {
				MoveAlongX = false;
			}
		}

		if (MoveAlongZ) {
			if (Right || Left) {
				MoveAlongZ = false;
			}
		}

		if (MoveAlongX && MoveAlongZ) {

			MoveAlongX = false;
			MoveAlongZ = false;

		}
		
		// With no axis, the component is disabled and the popup hidden. Collision callbacks still
		// run but cannot start a rotation. An axis found again enables both.
		if (!MoveAlongX && !MoveAlongZ) {
			
			enabled = false;
			PopupObj.gameObject.SetActive (false);

		} else {

			enabled = true;
			PopupObj.gameObject.SetActive (true);

		}
		
	}

	void Update() {

		float dist = Vector3.Distance(transform.position, Player.position);

		// The popup springs in when the player is closer than 5 and shrinks beyond 5. At exactly 5
		// nothing changes. This stops while the component is disabled.
		if (!IfPoppedIn && dist < 5f) {

			PopupObj.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic);
			IfPoppedIn = true;

		} else if (IfPoppedIn && dist > 5f) {

			PopupObj.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InElastic);
			IfPoppedIn = false;

		}

	}

	bool CheckTrigger(Vector3 Position) {

		return Physics.CheckSphere (Position, 0.1f);

	}

	void OnDestroy() {

		OnChangeMode.OnClicked -= CheckMoveAlong;

	}

	void DisableZenLock() {

		ZenLock = false;

	}

	void OnCollisionEnter (Collision coll) {
		
		// The direction is read from the popup at each contact, so a change on the popup takes
		// effect at the next landing.
		switch (PopupTurn.Options) {
				
			case 0:
				Direction = Dir.Clockwise;
				break;
	
			case 1:
				Direction = Dir.CounterClockwise;
				break;
	
			case 2:
				Direction = Dir.Off;
				break;
				
		}

		// Requiring Pl to be null blocks a second turn until OnCollisionExit clears it.
		if (coll.gameObject.tag == "Player" &&
		    !OnChangeMode.IfZen &&
		    !ZenLock &&
		    Pl == null &&
		    Direction != Dir.Off) {

			if (MoveAlongX || MoveAlongZ) {

				if (Direction == Dir.Clockwise) {
				
					Angle = 90;
				
				} else if (Direction == Dir.CounterClockwise) {
				
					Angle = -90;
				
				}

				Pl = coll.transform;
				Pl.parent = transform;

				if (MoveAlongX) {

					RotDir = Vector3.right;

				} else if (MoveAlongZ) {
					
					RotDir = Vector3.forward;
					
				}

				Invoke ("StartRotating", Delay);

			}

		}

	}

	void StartRotating() {

		Pl.GetComponent<CharacterMoveAI>().enabled = false;
		Pl.GetComponent<Animator>().enabled = false;
		Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;
		
		// The target is an absolute Euler angle. For example, Vector3.right times 90 gives
		// (90,0,0).
		Rotater.transform.DORotate(RotDir*Angle, Duration).OnComplete(RotationComplete);

	}

	void RotationComplete() {
		
		Pl.parent = null;
		Pl.GetComponent<Animator>().enabled = true;
		Pl.GetComponent<CharacterMoveAI>().enabled = true;
		Completed = true;

	}

	void OnCollisionExit (Collision coll) {
		
		if (coll.gameObject.tag == "Player" && Completed && Pl != null && !OnChangeMode.IfZen) {

			// The pivot returns to zero over 0.15 s after a 0.1 s delay. Clearing Pl lets the next
			// contact turn the block again.
			Rotater.transform.DORotate(Vector3.zero, Delay)
											.SetDelay(0.1f);
			Completed = false;
			Pl = null;

		}

	}

}
