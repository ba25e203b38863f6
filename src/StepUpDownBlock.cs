/*
 * Lifts or lowers a player standing on top by scaling the block along local Z from InitUnits to
 * Units. Once the ride ends and the player leaves, the two values are swapped so the next ride
 * goes back the other way. Tweens tagged "Stepping" pause while zen mode is on.
 */
using DG.Tweening;
using UnityEngine;

public class StepUpDownBlock : MonoBehaviour
{
    [HideInInspector]
    public bool DontWork;
    public LayerMask PlayerLayer;
    public int InitUnits;
    public int Units;
    GameObject Pl;
    const float Delay = .2f;
    float InitPosY;
    bool Triggered;
    bool Done = false;

    public void InstanceStart()
    {
        transform.localScale = new Vector3(1, 1, InitUnits);
    }

    void Awake()
    {
        OnChangeMode.OnClicked += ChangeVal;
    }
    void OnDestroy()
    {
        OnChangeMode.OnClicked -= ChangeVal;
    }

    void OnCollisionEnter(Collision coll)
    {
        if (coll.gameObject.tag == "Player" && !OnChangeMode.IfZen && Pl == null && !DontWork && !Done)
        {
            // A 0.5 radius sphere centred half a unit above the block's top tells a landing on top
            // from a touch on the side.
            Triggered = Physics.CheckSphere(transform.position + Vector3.up * (InitUnits + 0.5f), 0.5f, PlayerLayer);
            if (Triggered)
            {
                Pl = coll.gameObject;
                InitPosY = Pl.transform.position.y;
                Pl.GetComponent<CharacterMoveAI>().enabled = false;
                Invoke("DoStep", Delay);
            }
        }
    }

    /// <summary>
    /// Only after a finished ride; swapping makes InitUnits 3 and Units 1 after a 1→3 ride.
    /// </summary>
    void OnCollisionExit(Collision coll)
    {
        if (coll.gameObject.tag == "Player" && !OnChangeMode.IfZen && Pl != null && !DontWork && Done)
        {
            int Ini = InitUnits;
            InitUnits = Units;
            Units = Ini;
            Pl = null;
            Done = false;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position + Vector3.up * Units / 2, new Vector3(1, Units, 1));
    }

    void ChangeVal()
    {
        // Done is false only while a ride is pending or running, so only that tween is paused or
        // resumed.
        if (!Done)
        {
            if (OnChangeMode.IfZen)
            {
                DOTween.Pause("Stepping");
            }
            else
            {
                DOTween.Play("Stepping");
            }
        }
    }

    void DoStep()
    {
        // Half a second per unit: 1 to 3 units takes 1 s.
        float Duration = Mathf.Abs(Units - InitUnits) / 2f;
        transform.DOScaleZ(Units, Duration).SetId("Stepping").OnComplete(SetDone);
        // The player moves by the same amount, e.g. +2 from its recorded height, over the same
        // time.
        Pl.transform.DOMoveY(InitPosY + Units - InitUnits, Duration).SetId("Stepping");
        Pl.GetComponent<Animator>().enabled = false;
        // The player's collider is off during the ride and is turned back on in SetDone when the
        // scale tween completes.
        Pl.GetComponent<CapsuleCollider>().enabled = false;
        Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    void SetDone()
    {
        Pl.GetComponent<CharacterMoveAI>().enabled = true;
        Pl.GetComponent<Animator>().enabled = true;
        Pl.GetComponent<CapsuleCollider>().enabled = true;
        Done = true;
    }
}
