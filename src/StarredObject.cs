/*
 * Makes a block draggable in zen mode with the mouse, then lets it fall and snaps it to whole X/Z
 * cells. Pointer down raises the block, locks its height and turns on four wall colliders around
 * it. On the press frame Update raycasts from the mouse; if the hit is this block's non-kinematic
 * body, a spring joint on a kinematic helper object is attached, and DragObject moves it along the
 * camera ray until release and then calls SnapPos. Pointer up restores gravity with X/Z frozen,
 * Update watches for ground below, and PointerUpCond makes the body kinematic and lines the walls
 * up with its height. OnChangeMode.OnClicked swaps material and collider size on a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody))]
public class StarredObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Material InitMat;
    MeshRenderer Rend;
    LevelManager LvlMan;

    void Start()
    {
        // Unsubscribed in OnDestroy so the static event holds no reference to a destroyed block.
        OnChangeMode.OnClicked += ChangeVal;
        Rend = gameObject.GetComponent<MeshRenderer>();
        LvlMan = Camera.main.GetComponent<LevelManager>();
        Rgd = GetComponent<Rigidbody>();
        InitMat = Rend.material;
        // Rotation stays frozen in every state; only the position constraints change later.
        Rgd.constraints = RigidbodyConstraints.FreezeRotation;
        Rgd.useGravity = false;
        Rgd.angularDrag = 0;
        GbBC = GetComponent<BoxCollider>();

        // Each wall sits 2 units from the block on one side and is parented to the block's parent,
        // so it does not follow the block while dragged; the forward and back walls are 3 wide on
        // X and the left and right walls 3 deep on Z.
        Gb1 = new GameObject("Starred Object Collider");
        Gb1.transform.parent = transform.parent;
        BoxCollider Gb1BC = Gb1.AddComponent<BoxCollider>();
        Gb1BC.size = new Vector3(3, 1, 1);
        Gb1.transform.position = transform.position + Vector3.forward * 2;

        Gb2 = new GameObject("Starred Object Collider");
        Gb2.transform.parent = transform.parent;
        BoxCollider Gb2BC = Gb2.AddComponent<BoxCollider>();
        Gb2BC.size = new Vector3(3, 1, 1);
        Gb2.transform.position = transform.position + Vector3.back * 2;

        Gb3 = new GameObject("Starred Object Collider");
        Gb3.transform.parent = transform.parent;
        BoxCollider Gb3BC = Gb3.AddComponent<BoxCollider>();
        Gb3BC.size = new Vector3(1, 1, 3);
        Gb3.transform.position = transform.position + Vector3.left * 2;

        Gb4 = new GameObject("Starred Object Collider");
        Gb4.transform.parent = transform.parent;
        BoxCollider Gb4BC = Gb4.AddComponent<BoxCollider>();
        Gb4BC.size = new Vector3(1, 1, 3);
        Gb4.transform.position = transform.position + Vector3.right * 2;

        // Walls start disabled and are enabled only for the length of a drag.
        Gb1.layer = LayerMask.NameToLayer("StarredWall");
        Gb1.SetActive(false);
        Gb2.layer = LayerMask.NameToLayer("StarredWall");
        Gb2.SetActive(false);
        Gb3.layer = LayerMask.NameToLayer("StarredWall");
        Gb3.SetActive(false);
        Gb4.layer = LayerMask.NameToLayer("StarredWall");
        Gb4.SetActive(false);
    }

    /// <summary>
    /// Ignored outside zen mode.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnChangeMode.IfZen)
        {
            CameraPan.DraggingBlock = true;
            // The 0.1 lift plus the frozen Y keeps the drag in a horizontal plane.
            transform.position += Vector3.up*.1f;
            Rgd.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
            // Drops a settle still pending from the previous drop, so it cannot make the body
            // kinematic mid-drag.
            CancelInvoke("PointerUpCond");
            PointerUpCondition = false;
            Rgd.isKinematic = false;
            Rgd.useGravity = false;

            Gb1.SetActive(true);
            Gb2.SetActive(true);
            Gb3.SetActive(true);
            Gb4.SetActive(true);
        }
    }

    /// <summary>
    /// Gravity on with X and Z frozen makes the block fall straight down; PointerUpCondition lets
    /// Update watch for the landing.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnChangeMode.IfZen)
        {
            CameraPan.DraggingBlock = false;
            Rgd.useGravity = true;
            Rgd.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            PointerUpCondition = true;

            Gb1.SetActive(false);
            Gb2.SetActive(false);
            Gb3.SetActive(false);
            Gb4.SetActive(false);
        }
    }

    /// <summary>
    /// Run 0.8 s after zen mode starts; shrinks the block's own collider to 0.95 of a unit.
    /// </summary>
    void ChangeApper()
    {
        Rend.material = LvlMan.ZenMat;
        Rgd.isKinematic = false;
        Rgd.useGravity = true;
        PointerUpCondition = true;
        GbBC.size = Vector3.one * 0.95f;
    }

    /// <summary>
    /// After the level is won, mode changes no longer touch the block.
    /// </summary>
    void ChangeVal()
    {
        if (!ActivateDeactivateWin.LevelWin)
        {
            if (OnChangeMode.IfZen)
            {
                Invoke("ChangeApper", 0.8f);
            }
            else
            {
                // Cancelling first stops a quick zen toggle from applying the zen look after
                // leaving zen.
                CancelInvoke("ChangeApper");
                Rend.material = InitMat;
                GbBC.size = Vector3.one;
                Rgd.isKinematic = false;
                Rgd.useGravity = true;
            }
        }
    }

    /// <summary>
    /// Settles a dropped block and clears PointerUpCondition so Update stops scheduling it.
    /// </summary>
    void PointerUpCond()
    {
        Rgd.isKinematic = true;
        PointerUpCondition = false;
        Rgd.constraints = RigidbodyConstraints.FreezeRotation;

        // Walls take the block's current local height so the next drag blocks it at the level it
        // now rests on.
        Gb1.transform.localPosition = new Vector3(Gb1.transform.localPosition.x, transform.localPosition.y, Gb1.transform.localPosition.z);
        Gb2.transform.localPosition = new Vector3(Gb2.transform.localPosition.x, transform.localPosition.y, Gb2.transform.localPosition.z);
        Gb3.transform.localPosition = new Vector3(Gb3.transform.localPosition.x, transform.localPosition.y, Gb3.transform.localPosition.z);
        Gb4.transform.localPosition = new Vector3(Gb4.transform.localPosition.x, transform.localPosition.y, Gb4.transform.localPosition.z);

        Vector3 Pos = transform.position;
        // On the HelpLvl2 level a block whose height rounds below 1 is put back at (3, 1, 7).
        if (MenuUIHandler.HelpLvl2 && Mathf.RoundToInt(Pos.y) < 1)
        {
            transform.position = new Vector3(3, 1, 7);
        }
    }

    void Update()
	{
        if (PointerUpCondition)
        {
            // Tiny sphere half a unit below the centre; while PointerUpCondition holds, a hit
            // schedules PointerUpCond 0.2 s later.
            bool ObjDown = Physics.CheckSphere(transform.position - Vector3.up / 2, 0.01f, LayerMask.NameToLayer("IgnoreRaycast"));
            if (ObjDown)
            {
                Invoke("PointerUpCond", .2f);
            }
        }

        // Make sure the user pressed the mouse down
        if (OnChangeMode.IfZen)
        {
            // Only the frame the left button goes down starts a drag.
            if (!Input.GetMouseButtonDown(0)) return;

            var mainCamera = FindCamera();

            // We need to actually hit an object
            RaycastHit hit = new RaycastHit();
            // Ray up to 100 units, limited to FallBlockLayer.
            if (!Physics.Raycast(
                    mainCamera.ScreenPointToRay(Input.mousePosition).origin,
                    mainCamera.ScreenPointToRay(Input.mousePosition).direction,
                    out hit, 100,
                    FallBlockLayer
                ))
                return;
            // We need to hit this block's own rigidbody, and it must not be kinematic
            if (hit.rigidbody != Rgd || hit.rigidbody.isKinematic)
                return;


            // Helper is made once and reused; its kinematic body means the joint's end is moved by
            // setting its position.
            if (!m_SpringJoint)
            {
                var go = new GameObject("Rigidbody dragger");
                Rigidbody body = go.AddComponent<Rigidbody>();
                m_SpringJoint = go.AddComponent<SpringJoint>();
                body.isKinematic = true;
            }

            m_SpringJoint.transform.position = hit.point;
            m_SpringJoint.anchor = Vector3.zero;

            m_SpringJoint.spring = k_Spring;
            m_SpringJoint.damper = k_Damper;
            m_SpringJoint.maxDistance = k_Distance;
            m_SpringJoint.connectedBody = hit.rigidbody;

            // hit.distance keeps the grab point at the same distance from the camera during the
            // drag.
            StartCoroutine("DragObject", hit.distance);
        }
    }


    /// <summary>
    /// Raises the body's drag to 10 and angular drag to 5 while held, so the spring pull is damped.
    /// </summary>
    IEnumerator DragObject(float distance)
    {
        var oldDrag = m_SpringJoint.connectedBody.drag;
        var oldAngularDrag = m_SpringJoint.connectedBody.angularDrag;
        m_SpringJoint.connectedBody.drag = k_Drag;
        m_SpringJoint.connectedBody.angularDrag = k_AngularDrag;
        var mainCamera = FindCamera();
        // Zeroes the LevelManager's lastTapTime when a drag starts.
        mainCamera.GetComponent<LevelManager>().lastTapTime = 0;
        // Each frame while held, the helper moves to the point on the mouse ray at the grab
        // distance and the spring pulls the block after it.
        while (Input.GetMouseButton(0))
        {
            var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            m_SpringJoint.transform.position = ray.GetPoint(distance);
            yield return null;
        }
        // On release the joint lets go, drag returns to 0 and the block snaps.
        if (m_SpringJoint.connectedBody)
        {
            m_SpringJoint.connectedBody = null;
            Rgd.drag = 0;
            Rgd.angularDrag = 0;
            SnapPos();
        }
    }

    /// <summary>
    /// Uses a Camera on this object if it has one, else the main camera.
    /// </summary>
    Camera FindCamera()
    {
        if (GetComponent<Camera>())
            return GetComponent<Camera>();

        return Camera.main;
    }

    /// <summary>
    /// Rounds X and Z, keeps Y, and tweens at 0.5 s per unit: (2.4, 1, 3.7) goes to (2, 1, 4),
    /// distance 0.5, taking 0.25 s.
    /// </summary>
    void SnapPos()
    {
        Pos = transform.position;
        SnappedPos = new Vector3(Mathf.RoundToInt(Pos.x), Pos.y, Mathf.RoundToInt(Pos.z));
        Duration = Vector3.Distance(Pos, SnappedPos) * 0.5f;
        transform.DOMove(SnappedPos, Duration);
    }

    private void OnDestroy()
    {
        OnChangeMode.OnClicked -= ChangeVal;
    }

    /// <summary>
    /// Spring strength, damping and the joint's 0.2 slack distance used for every drag.
    /// </summary>
    const float k_Spring = 50.0f;
    const float k_Damper = 5.0f;
    const float k_Drag = 10.0f;
    const float k_AngularDrag = 5.0f;
    const float k_Distance = 0.2f;
    const bool k_AttachToCenterOfMass = false;

    /// <summary>
    /// Layer mask for the press raycast; hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public LayerMask FallBlockLayer;
    SpringJoint m_SpringJoint;
    GameObject Gb1;
    GameObject Gb2;
    GameObject Gb3;
    GameObject Gb4;
    BoxCollider GbBC;
    Rigidbody Rgd;
    /// <summary>
    /// True from a drop until PointerUpCond settles the block.
    /// </summary>
    bool PointerUpCondition;
    Vector3 Pos;
    Vector3 SnappedPos;
    float Duration;
}
