/*
 * Moves a block once to the world point TranslateValue with a DOTween tween tagged "Moving". By
 * default it carries the player who lands on it; with AfterMove set it moves after the player
 * steps off instead. Start prepares the rigidbody, works out the tween length and spawns a target
 * box and line that appear only in zen mode. ChangeVal, driven by OnChangeMode, pauses tweens and
 * pending moves in zen and resumes them afterwards. RevertChanges ends the move and sets
 * ifTranslated, which blocks any further move.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody))]

public class TranslateBlock : MonoBehaviour {

	[HideInInspector] public GameObject Shadow;
	[HideInInspector] public bool DontWork;

	[HideInInspector] public SpriteRenderer Ring;

	[HideInInspector] public Texture DropShadow;

	[HideInInspector] public Color ShadowColDark;
	[HideInInspector] public Color ShadowColLight;

	public Vector3 TranslateValue;
	public GameObject HelperBox;
	public GameObject HelperLine;
	public bool AfterMove;
	private Color InitMarkColor;

	/// <summary>
	/// This is the wait between contact and the start of the move. It is also used when a move
	/// cancelled by zen is scheduled again.
	/// </summary>
	private const float Delay = 0.15f;

	private bool MovingShad;
	/// <summary>
	/// The value is half the start-to-target distance, computed once in Start. For example, a block
	/// going from (0,1,0) to (0,1,4) covers 4 units in 2 s.
	/// </summary>
	private float Duration;

	private bool ifTranslated;

	private GameObject HelperB;
	private LineRenderer HelperL;

	private Rigidbody Rgd;
	private Transform Pl;

	/// <summary>
	/// Records that a move was still pending when zen began, so ChangeVal can schedule it again on
	/// leaving zen.
	/// </summary>
	private bool WasInvoking;

	void Start () {

		Rgd = GetComponent<Rigidbody>();
		Rgd.useGravity = false;
		Rgd.angularDrag = 0f;

		if (!AfterMove) {
			
			Rgd.isKinematic = true;
			
		}

		// Freezing Y and rotation leaves a non-kinematic block free only to slide in X and Z.
		Rgd.constraints = RigidbodyConstraints.FreezePositionY | 
		                  RigidbodyConstraints.FreezeRotation;

		OnChangeMode.OnClicked += ChangeVal;
		Duration = Vector3.Distance(transform.position, TranslateValue)*0.5f;

		InitMarkColor = GetComponent<PlatLookManager>().RingColor0;

		// The helpers sit at the target and are parented to the block's parent, so they stay put
		// while the block moves.
		HelperB = Instantiate(HelperBox, TranslateValue, Quaternion.identity);
		HelperL = Instantiate(HelperLine, TranslateValue, Quaternion.identity).GetComponent<LineRenderer>();

		HelperB.transform.parent = transform.parent;
		HelperL.transform.parent = transform.parent;
		HelperL.SetPosition (0, transform.position);
		HelperL.SetPosition (1, TranslateValue);

		HelperB.SetActive (false);
		HelperL.gameObject.SetActive (false);

	}

	void OnDestroy() {

		OnChangeMode.OnClicked -= ChangeVal;

	}

	void ActiateHelpers() {

		if (HelperB != null) {

			HelperB.SetActive (true);
			HelperL.gameObject.SetActive (true);
			// The line's start is refreshed because the block may have moved part way before zen
			// paused it.
			HelperL.SetPosition (0, transform.position);

		}

	}

	void DeActiateHelpers() {
		
		if (HelperB != null) {
			
			HelperB.SetActive (false);
			HelperL.gameObject.SetActive (false);
			
		}
		
	}

	void ChangeVal() {
		
		if (OnChangeMode.IfZen) {

			if (IsInvoking ("DoTranslate") || IsInvoking ("DoTranslateAfter")) {
				// CancelInvoke with no argument cancels every pending Invoke on this behaviour,
				// including helper show and hide calls.
				CancelInvoke();
				WasInvoking = true;
			} else {
				WasInvoking = false;
			}

			Invoke ("ActiateHelpers", 0.8f);
			// This pauses every tween with the id "Moving", including other blocks' moves. The
			// shadow tween has no id, so it keeps running.
			DOTween.Pause( "Moving" );
			Rgd.isKinematic = true;

		} else {

			if (WasInvoking) {

				if (AfterMove) {
					Invoke ("DoTranslateAfter", Delay);
				} else {
					Invoke ("DoTranslate", Delay);
				}

			}

			// If zen ends within 0.8 s, the pending helper activation is dropped before the
			// helpers are hidden.
			CancelInvoke ("ActiateHelpers");
			Invoke ("DeActiateHelpers", 0.05f);
			DOTween.Play( "Moving" );
			// Back to the state Start and RevertChanges give: only an AfterMove block that has not
			// moved yet is non-kinematic.
			Rgd.isKinematic = !AfterMove || ifTranslated;
		}
		
	}

	void Reset() {

		// The editor Reset default puts the target one unit forward of the current position.
		TranslateValue = transform.position + Vector3.forward;

	}

	void OnCollisionEnter (Collision coll) {

		if (coll.gameObject.tag == "Player" &&
		    !AfterMove && 
		    !ifTranslated &&
		    !DontWork &&
		    !OnChangeMode.IfZen) {

			Pl = coll.transform;

			// The AI is switched off at once, so the player stops walking during the Delay before
			// DoTranslate.
			Pl.GetComponent<CharacterMoveAI>().enabled = false;

			Invoke ("DoTranslate", Delay);


		}

	}

	void OnCollisionExit (Collision coll) {

		// Pl is set at the first step off, so the move is scheduled only once.
		if (coll.gameObject.tag == "Player" && AfterMove && Pl == null && !DontWork && !OnChangeMode.IfZen) {

			Pl = coll.transform;

			Invoke ("DoTranslateAfter", Delay);

		}

	}

	void DoTranslateAfter() {

		if (MenuUIHandler.HelpLvl2) {

			// Only in help level 2, and only for a block whose target is exactly (7,1,10),
			// LevelManager.DontDoZen is cleared as the move starts.
			if (TranslateValue == new Vector3(7, 1, 10)) {

				Camera.main.GetComponent<LevelManager>().DontDoZen = false;

			}

		}

		transform.DOMove(TranslateValue, Duration)
				 .SetId ("Moving")
				 .OnComplete(RevertChanges);

		// Child 0's sprite and the optional Ring go back to PlatLookManager.RingColor0, which was
		// read in Start.
		transform.GetChild(0).GetComponent<SpriteRenderer>().color = InitMarkColor;

		if (Ring != null) {
			Ring.color = InitMarkColor;
		}

		DrawShadow ();

	}

	void DrawShadow() {
		
		// A shadow is drawn only when the target is above y 0 and the block has a second child to
		// use as one.
		if (TranslateValue.y > 0 && transform.childCount > 1) {

			if (Shadow == null) {
				Shadow = transform.GetChild(1).gameObject;
			}

			// The shadow is detached from the block and pinned at y -0.53, then slides under the
			// target for the same Duration.
			Shadow.transform.parent = transform.parent;

			Shadow.GetComponent<MeshRenderer>().material.mainTexture = DropShadow;
			Shadow.transform.localScale = Vector3.one*3.5f;
			Vector3 tf = Shadow.transform.position;
			Shadow.transform.position = new Vector3 ( tf.x, -0.53f, tf.z );

			Shadow.transform.DOMove(new Vector3 ( TranslateValue.x, -0.53f, TranslateValue.z ), Duration).OnComplete(SetMovingShad);

			MovingShad = true;

		}

	}

	void Update(){

		if (MovingShad) {

			// For example, a block at y 3 gives 0.5, the colour halfway from dark to light. It
			// stays dark at y 0 or below and light at y 6 or above.
			float ShadowLerpValue = Mathf.Clamp01(transform.position.y/6f);
			Color NewCol = Color.Lerp(ShadowColDark, ShadowColLight, ShadowLerpValue);
			Shadow.GetComponent<MeshRenderer>().material.color = NewCol;

		}

	}

	void SetMovingShad() {

		MovingShad = false;

	}

	void DoTranslate() {

		// Parenting lets the player ride the block. Freezing every axis keeps physics from pushing
		// the player off. RevertChanges restores FreezeRotation only.
		Pl.parent = transform;
		Pl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | 
												   RigidbodyConstraints.FreezePositionY | 
												   RigidbodyConstraints.FreezePositionZ | 
												   RigidbodyConstraints.FreezeRotationX | 
												   RigidbodyConstraints.FreezeRotationY | 
												   RigidbodyConstraints.FreezeRotationZ;
		Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Pl.GetComponent<Animator>().enabled = false;

		transform.GetChild(0).GetComponent<SpriteRenderer>().color = InitMarkColor;

		if (Ring != null) {
			Ring.color = InitMarkColor;
		}
		
		transform.DOMove(TranslateValue, Duration)
				 .SetId ("Moving")
				 .OnComplete(RevertChanges);
		
		DrawShadow ();

	}

	void RevertChanges() {

		// An AfterMove block never took hold of the player, so only a carrying block releases it
		// here.
		if (!AfterMove) {

			Pl.parent = null;
			Pl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

			
			Pl.GetComponent<CharacterMoveAI>().enabled = true;
			Pl.GetComponent<Animator>().enabled = true;

		}

		Destroy (HelperB);
		Destroy (HelperL.gameObject);

		ifTranslated = true;
		// Once moved, the block stays kinematic, and ChangeVal keeps it so because ifTranslated is
		// now true.
		Rgd.isKinematic = true;

	}

}
