/*
 * Drives a character that runs forward by itself and turns when it reaches a wall or a ledge. Each
 * FixedUpdate checks small spheres around the body against a layer mask chosen by the character's
 * orientation, and stores the results in four flags. When the way ahead is blocked, a turn begins:
 * the visible Body tweens, controls pause, and the root transform is rotated a moment later. After
 * the character has run far enough, win triggers are spawned around its starting point. A delayed
 * check restarts the level if the character stays still after repeated turns, and the first
 * collision disables the component until OnTouchUp turns it back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;


[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Collider))]
public class CharacterMoveAI : MonoBehaviour {

	public LayerMask GroundLayer;
	public LayerMask GroundLayerTurned;

	public GameObject Shadow;
	public GameObject Body;
    public Transform PopupTween;
    public Transform Environment;

    [HideInInspector]
    public float DistanceTravelled;
    [HideInInspector]
    public bool IfRotating = false;
	[HideInInspector]
	public bool PlayerFail;
	[HideInInspector]
	public GameObject TriggerPrefab;
	[HideInInspector]
	public float ShadowGroundOffset;
    [HideInInspector]
    public bool StartControling;
    [HideInInspector]
    public bool PauseControls;
	[HideInInspector]
	public GameObject Shad;
	[HideInInspector]
	public GameObject[] WinTrigger = new GameObject[4];
	[HideInInspector]
	public Animator Ch_Anim;


	/// <summary>
	/// Used both as the velocity in units per second and as the amount added to DistanceTravelled
	/// on each physics step that moves.
	/// </summary>
	const float MoveSpeed = 3f;
	const float TriggerRadius = 0.3f;
	const float PlayerHeight = 1.6f;
	/// <summary>
	/// Forward and side probes sit this far out; floor probes sit one unit out and PlayerHeight *
	/// 0.6 = 0.96 below along -Up.
	/// </summary>
	const float TrigLength = 0.3f;

	/// <summary>
	/// Counts turns started while a stuck check is pending; it is reset when that check runs.
	/// </summary>
	int CheckingStuckTimesRotated = 0;
	Rigidbody RgdBody;
	Vector3 Pos;
	Vector3 Frw;
	Vector3 Rgt;
	Vector3 Up;
	Vector3 Forward;
	Vector3 ForwardFloor;
	Vector3 Ground;
	Vector3 Right;
	Vector3 RightFloor;
	Vector3 Left;
	Vector3 LeftFloor;

	/// <summary>
	/// Index meaning: 0 right blocked, 1 left blocked, 2 forward blocked, 3 grounded. FixedUpdate
	/// reads up to index 3, so the list must hold four entries.
	/// </summary>
	List<Trigger> Ch_Trigger = new List<Trigger> ();
    /// <summary>
    /// A far point until control starts, when it becomes the spot the win triggers are placed
    /// around.
    /// </summary>
    Vector3 InitPos = new Vector3(60.0f, 60.0f, 60.0f);
    LevelManager Manager;
    float InitialDistanceTravelled;
    [HideInInspector]
    public bool InitShake = false;

    void Awake()
	{
		Ch_Anim = gameObject.GetComponent<Animator> ();

		RgdBody = gameObject.GetComponent<Rigidbody> ();

		// Taken before the five-unit lift below, so the shadow sits 0.95 under the spawn height
		// and not under the lifted body.
		ShadowGroundOffset = transform.position.y - 0.95f;

		transform.position += Vector3.up * 5; //Needed so the other script can work

        Manager = Camera.main.GetComponent<LevelManager>();
	}

    bool CanRotate = true;
    /// <summary>
    /// Clears any turn in progress and rebuilds the four trigger flags; clearing first keeps the
    /// count at four rather than adding four more.
    /// </summary>
    public void RestartOrientation()
    {
        CanRotate = true;
        Body.transform.DOKill();
        Body.transform.localEulerAngles = Vector3.zero;
        if (Shad != null)
            Shad.SetActive(true);
        if (Ch_Anim != null)
            Ch_Anim.SetBool("Falling", false);
        Ch_Trigger.Clear();
        for (int i = 0; i <= 3; i++) //Cleaner Code
            Ch_Trigger.Add(new Trigger(false));
    }

    void Start() //Initialize important things that don't require to be reinitialized by OnEnable
	{
		for (int i = 0; i <= 3; i++) //Cleaner Code
			Ch_Trigger.Add (new Trigger (false));

		// Placed at the fixed ground height; the shadow is parented to the character once control
		// starts.
		if (Shadow != null)
			Shad = Instantiate (Shadow, new Vector3 (transform.position.x, ShadowGroundOffset, transform.position.z), Shadow.transform.rotation);
	}

	void OnDrawGizmosSelected() 
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (Forward, TriggerRadius);
		Gizmos.DrawSphere (ForwardFloor, TriggerRadius);

		Gizmos.color = Color.green;
		Gizmos.DrawSphere (Right, TriggerRadius);
		Gizmos.DrawSphere (RightFloor, TriggerRadius);

		Gizmos.color = Color.blue;
		Gizmos.DrawSphere (Left, TriggerRadius);
		Gizmos.DrawSphere (LeftFloor, TriggerRadius);

		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere (Ground, TriggerRadius);
    }

    Vector3 StuckCheckPos;
    Vector3 Final;
    void FixedUpdate() 
	{
		Pos = transform.position;
		Frw = transform.forward;
		Rgt = transform.right;
		Up = transform.up;

		// Example: at Pos (0, 5, 0) with Up pointing up, the ground probe is at (0, 4.04, 0).
		Ground = new Vector3 (Pos.x - Up.x * PlayerHeight * 0.6f, Pos.y - Up.y * PlayerHeight * 0.6f, Pos.z - Up.z * PlayerHeight * 0.6f);
		Ch_Trigger [3].isActive = CheckTrigger (Ground);
		Ch_Anim.SetBool ("Falling", !Ch_Trigger [3].isActive); //Better be false than Keep adding velocity

		if (PauseControls == false && !ActivateDeactivateWin.LevelWin) {
            
            Forward = new Vector3(Pos.x + Frw.x * TrigLength, Pos.y + Frw.y * TrigLength, Pos.z + Frw.z * TrigLength);
            ForwardFloor = new Vector3(Pos.x + Frw.x - Up.x * PlayerHeight * 0.6f, Pos.y + Frw.y - Up.y * PlayerHeight * 0.6f, Pos.z + Frw.z - Up.z * PlayerHeight * 0.6f);
            // Blocked if something fills the probe just ahead, or if no floor is found one unit
            // ahead; for example, stopping at the edge of a gap.
            Ch_Trigger[2].isActive = CheckTrigger(Forward) || !CheckTrigger(ForwardFloor);

            if (StartControling) //Avoiding Premature
            {
				if (!Ch_Trigger [2].isActive) { //No need for ground trigger because there is always a floor

					// Grows by 3 per moving physics step, not by the real distance covered.
					DistanceTravelled += MoveSpeed;

					RgdBody.velocity = transform.TransformDirection (MoveSpeed * Vector3.forward);

					// Example: with Pos.y = 3.6 the fraction 0.6 is over 0.49, so y is tweened to
					// 3.48 over 0.1 seconds.
					if (transform.up == Vector3.up) //Not needed when rotated
						if ((Pos.y - Mathf.Floor (Pos.y)) > 0.49f) //When By chance is higher than base
							RgdBody.DOMoveY (Mathf.Floor (Pos.y) + 0.48f, 0.1f);
                }
                else if (CanRotate)
                {
                    CheckLeftRightTrigger();

                    // Turns +90 when the right side is open; every other case turns -90.
                    if (!Ch_Trigger[0].isActive) //Standard
                    {
                        CanRotate = false;
                        RotatePlayer(90);
                    } 
                    else
                    {
                        CanRotate = false;
                        RotatePlayer(-90);
                    }
				}

				//+ Backup
				if (RgdBody.velocity == Vector3.zero && !IsInvoking("CheckIfPlayerIsStucked"))
				{
					// Records the distance and the place at the moment of standing still, so
					// CheckIfPlayerIsStucked can compare against them three seconds later.
					InitialDistanceTravelled = DistanceTravelled;
					StuckCheckPos = transform.localPosition;
					Invoke ("CheckIfPlayerIsStucked", 3.0f);
				}

				// Example: the character must move on more than 16 steps (17 × 3 = 51) before the
				// win triggers appear.
				if (RgdBody.velocity.magnitude > 1 && this.WinTrigger[0] == null) //Distance was previously tied to the level
				{
					if (DistanceTravelled > 50)
					{
						PrepareWinTrigger ();
					}
				}
            }
            else //Not Controling
            {
                // Control starts only once the animator has reached Run on the ground; from then
                // on gravity is off and movement comes from the set velocity.
                if (Ch_Anim.GetCurrentAnimatorStateInfo(0).IsName("Run") && !Ch_Anim.GetBool("Falling") && !StartControling)
                {
					RgdBody.useGravity = false;
					if (Shad != null)
						Shad.transform.parent = this.transform;

                    InitPos = Pos;

                    StartControling = true;
                    // Zooms the camera and fades in the restart and exit buttons as control
                    // begins.
                    Camera.main.DOOrthoSize(10.0f, 3.0f);
                    Manager.RestartBtn.DOFade(1.0f, 1.0f);
                    Manager.ExitBtn.DOFade(1.0f, 1.0f);
                }
            }
		}
    }


    void OnCollisionEnter()
    {
        // InitShake makes this run only on the first collision.
        if (!InitShake)
        {
            GetComponent<AudioSource>().Play();
            Camera.main.GetComponent<ProCamera2DShake>().Shake();
            PopupTween.DOScale(Vector3.one, 1.0f).SetDelay(2.0f).SetEase(Ease.OutElastic);

            Ch_Anim.SetBool("Null", true);
            // Disabling the component calls OnDisable, which cancels the pending stuck check and
            // finishes any turn in progress.
            gameObject.GetComponent<CharacterMoveAI>().enabled = false;
            InitShake = true;
            Manager.ApplyCamSmoothnes(); //Good Time

        }
    }

    public void PlayerWon()
    {
        // Turns off the button components as well as fading them, so clicks do nothing while the
        // buttons fade out.
        Manager.RestartBtn.gameObject.GetComponent<Button>().enabled = false;
        Manager.RestartBtn.DOFade(0.0f, 1.0f);

        Manager.ExitBtn.gameObject.GetComponent<Button>().enabled = false;
        Manager.ExitBtn.DOFade(0.0f, 1.0f);
    }

    public void ShowPopUp()
    {
        // Activates the popup's parent first, so the scale tween is visible.
        PopupTween.parent.gameObject.SetActive(true);
        PopupTween.DOScale(Vector3.one, 1.0f).SetDelay(0.5f).SetEase(Ease.OutElastic);
    }

    void DestroyLvlManTapsIns()
    {
        // Called by Invoke after the 0.5 second fades from OnTouchUp have finished.
        if (Manager.Gesture_DblTap != null)
            Destroy(Manager.Gesture_DblTap.gameObject);

        if (Manager.DblTapStartIns != null)
            Destroy(Manager.DblTapStartIns.gameObject);
    }

    public void OnTouchUp()
    {
        // Acts only while the component is disabled after a collision and the level is not won;
        // this reverses the pause set in OnCollisionEnter.
        if (gameObject.GetComponent<CharacterMoveAI>().enabled == false && !ActivateDeactivateWin.LevelWin)
        {
            PopupTween.DOScale(Vector3.zero, 1.0f).SetDelay(0.0f).SetEase(Ease.InElastic);
            Ch_Anim.SetBool("Null", false);
            gameObject.GetComponent<CharacterMoveAI>().enabled = true;
            gameObject.GetComponent<Animator>().enabled = true;

            // The double-tap hints are removed only on level index 4.
            if (Manager.DblTapStartIns != null && (Manager.CurLvlIndex == 4))
            {
                Manager.DblTapStartIns.DOFade(0.0f, 0.5f);
                Manager.Gesture_DblTap.DOFade(0.0f, 0.5f);

                Invoke("DestroyLvlManTapsIns", 0.5f);
            }
        }
    }


    void PrepareWinTrigger()
	{
		// Four triggers are placed 0.4 units out along ±x and ±z and 0.4 units below the spot
		// where control began; the two on the z axis are given a rotation about y.
		WinTrigger [0] = Instantiate (TriggerPrefab, new Vector3 (InitPos.x + 0.4f, InitPos.y - 0.4f, InitPos.z), Quaternion.identity);
		WinTrigger [1] = Instantiate (TriggerPrefab, new Vector3 (InitPos.x - 0.4f, InitPos.y - 0.4f, InitPos.z), Quaternion.identity);
		WinTrigger [2] = Instantiate (TriggerPrefab, new Vector3 (InitPos.x, InitPos.y - 0.4f, InitPos.z + 0.4f), new Quaternion (0, 1, 0, 1));
		WinTrigger [3] = Instantiate (TriggerPrefab, new Vector3 (InitPos.x, InitPos.y - 0.4f, InitPos.z - 0.4f), new Quaternion (0, 1, 0, 1));

		WinTrigger [0].transform.parent = Environment;
		WinTrigger [1].transform.parent = Environment;
		WinTrigger [2].transform.parent = Environment;
		WinTrigger [3].transform.parent = Environment;
	}

	void OnDisable()
	{
        // Moves the reference to a far point so a later check cannot match an old position.
        StuckCheckPos = new Vector3(60.0f, 60.0f, 60.0f);
        CancelInvoke("CheckIfPlayerIsStucked");
		DisablePauseControls ();
	}

	void CheckIfPlayerIsStucked()
	{
		// Restarts only if every condition holds: no velocity, within one unit of the recorded
		// spot, at most 200 added to the distance (about 67 moving steps), and more than three
		// turns during the three-second wait.
		if (RgdBody.velocity == Vector3.zero && 
			Vector3.Distance (transform.position, StuckCheckPos) <= 1.0f && //If client moves default position, a new one will be placed
			DistanceTravelled - InitialDistanceTravelled <= 200 &&
			CheckingStuckTimesRotated > 3) //If client gets many chances to get out, it will restart since probably he is not able to complete the level..
		{
			Manager.LevelLose.Play ();
			Manager.ReInstansiateLvl (false);

            CheckingStuckTimesRotated = 0;
        } else
		{
			// Resets the reference to a far point so a stale position cannot match the next check,
			// and the turn count, so only turns made during one check count.
			StuckCheckPos = new Vector3(60.0f, 60.0f, 60.0f);
			CheckingStuckTimesRotated = 0;
		}
	}

	int PendingRotateAngle = 0;
	void RotatePlayer(int Angle)
	{
        // IfRotating stays true until DisablePauseControls runs.
        IfRotating = true;
        if (IsInvoking("CheckIfPlayerIsStucked"))
            CheckingStuckTimesRotated++;

        // Cancels an earlier scheduled finish; the new angle then replaces the pending one.
        if (IsInvoking("DisablePauseControls"))
            CancelInvoke("DisablePauseControls");

		PendingRotateAngle = Angle;
		RgdBody.velocity = Vector3.zero;

		// Snaps to the integer grid on the two axes across the up direction and keeps the
		// coordinate along up, so the turn pivots on a grid cell.
		if (transform.up == Vector3.right || transform.up == -Vector3.right) {

			transform.position = new Vector3 (Pos.x, Mathf.RoundToInt (Pos.y), Mathf.RoundToInt (Pos.z));

		} else if (transform.up == Vector3.up || transform.up == -Vector3.up) {

			transform.position = new Vector3 (Mathf.RoundToInt (Pos.x), Pos.y, Mathf.RoundToInt (Pos.z));

		} else if (transform.up == Vector3.forward || transform.up == -Vector3.forward) {

			transform.position = new Vector3 (Mathf.RoundToInt (Pos.x), Mathf.RoundToInt (Pos.y), Pos.z);
		}

        // Only the visible Body turns here; the root keeps its facing until DisablePauseControls
        // runs.
        Body.transform.DOLocalRotate(Body.transform.localEulerAngles + new Vector3(0, Angle, 0), 0.25f);

		PauseControls = true;
		// Set a little longer than the 0.25 second body tween, so the visible turn finishes before
		// the root rotates.
		Invoke ("DisablePauseControls", 0.3f);
	}

	void DisablePauseControls()
	{
		// Pos and Up are the values cached by the latest FixedUpdate; with velocity zero during
		// the pause, this turns the root about its own up axis.
		transform.RotateAround (Pos, Up, PendingRotateAngle);

        Body.transform.DOKill();
        // The root now carries the turn, so Body goes back to zero to avoid turning twice.
        Body.transform.localEulerAngles = new Vector3(0, 0, 0);

        PauseControls = false; 
        CanRotate = true;

        PendingRotateAngle = 0;
        IfRotating = false;
    }

	void CheckLeftRightTrigger()
	{
		// Same layout as the forward probes: a near probe for walls and a probe one unit out and
		// 0.96 down for floor.
		Right = new Vector3 (Pos.x + Rgt.x * TrigLength, Pos.y + Rgt.y * TrigLength, Pos.z + Rgt.z * TrigLength);
		RightFloor = new Vector3 (Pos.x + Rgt.x - Up.x * PlayerHeight * 0.6f, Pos.y + Rgt.y - Up.y * PlayerHeight * 0.6f, Pos.z + Rgt.z - Up.z * PlayerHeight * 0.6f);

		Left = new Vector3 (Pos.x - Rgt.x * TrigLength, Pos.y - Rgt.y * TrigLength, Pos.z - Rgt.z * TrigLength);
		LeftFloor = new Vector3 (Pos.x - Rgt.x - Up.x * PlayerHeight * 0.6f, Pos.y - Rgt.y - Up.y * PlayerHeight * 0.6f, Pos.z - Rgt.z - Up.z * PlayerHeight * 0.6f);

		//Does not needs the ground trigger because there will always be floor, extra Floor Trigger might be useful for slobe paths
		Ch_Trigger[0].isActive = CheckTrigger (Right) || !CheckTrigger(RightFloor);
		Ch_Trigger[1].isActive = CheckTrigger (Left) || !CheckTrigger(LeftFloor);
	}

	bool CheckTrigger(Vector3 Position)
	{
		// Uses GroundLayer only when standing exactly upright; every other orientation checks
		// GroundLayerTurned.
		if (transform.up == Vector3.up)
			return Physics.CheckSphere (Position, TriggerRadius, GroundLayer);
		else
			return Physics.CheckSphere (Position, TriggerRadius, GroundLayerTurned);
	}
}

/// <summary>
/// Holds one flag in Ch_Trigger; FixedUpdate and CheckLeftRightTrigger overwrite it.
/// </summary>
[System.Serializable]
public class Trigger
{
	public bool isActive;

	public Trigger(bool Trigger_isActive)
	{
		isActive = Trigger_isActive;
	}
}
