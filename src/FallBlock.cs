/*
 * Runs a block that, in Zen mode, appears after a delay, can be dragged with the pointer on a
 * spring, drops when released and snaps to the integer grid. ChangeVal is subscribed to
 * OnChangeMode.OnClicked. It shows the block when Zen starts; when Zen ends, it either hides and
 * resets an untouched block or keeps a moved one with its original material. Dragging runs through
 * Update, which attaches a spring joint on a helper body, and then the DragObject coroutine, which
 * moves that body until the button is released. After a release or a showing, Update watches for
 * support beneath the block, and PointerUpCond then freezes it as kinematic.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody))]
public class FallBlock : MonoBehaviour , UnityEngine.EventSystems.IPointerDownHandler , UnityEngine.EventSystems.IPointerUpHandler {
		
	Material InitMat ;
	
	[HideInInspector]
	public LayerMask FallBlockLayer;
	
	LevelManager LvlMan ;
	
	MeshRenderer Rend ;
	
	Rigidbody Rgd ;
	
	const float k_Spring = 50.0f;
	
	const float k_Damper = 5.0f;
	
	const float k_Drag = 10.0f;
	
	const float k_AngularDrag = 5.0f;
	
	const float k_Distance = 0.2f;
	
	const bool k_AttachToCenterOfMass = false;
	
	/// <summary>
	/// Set by any press in Zen mode; decides whether leaving Zen keeps the block where it is or
	/// hides it and returns it to InitialPos.
	/// </summary>
	bool Altered;
	
	SpringJoint m_SpringJoint;
	
	BoxCollider GbBC ;
	
	Vector3 InitialPos ;
	
	/// <summary>
	/// While true, Update looks for support under the block each frame.
	/// </summary>
	bool PointerUpCondition ;
	
	bool PointerUpCondDone ;
	
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData){
		if (OnChangeMode.IfZen){
		
			CameraPan.DraggingBlock = true;
		
			// Lifted slightly and locked on Y with gravity off, so the drag slides it over the
			// surface.
			transform.position += Vector3.up * 0.1f;
	
			Rgd.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation ;
			
			// A settle still pending from an earlier release would otherwise make the body
			// kinematic in the middle of this drag.
			CancelInvoke("PointerUpCond");
			
			PointerUpCondition = false ;
	
			Rgd.isKinematic = false;
	
			Rgd.useGravity = false;
			
			Altered = true ;
		}
	}
	
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData){
		if (OnChangeMode.IfZen){
		
			CameraPan.DraggingBlock = false;
	
			Rgd.useGravity = true;
			
			// Only Y stays free, so the released block drops straight down.
			Rgd.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation ;
			
			PointerUpCondition = true ;			
			
			PointerUpCondDone = false ;
		}
	}
	
	void Start(){
		OnChangeMode.OnClicked += ChangeVal ;
		
		Rend = gameObject.GetComponent<MeshRenderer>();
		
		LvlMan = Camera.main.GetComponent<LevelManager>();
		
		Rgd = GetComponent<Rigidbody>();
		
		InitMat = Rend.material ;
		
		// Hidden until ChangeVal shows it in Zen mode; the references ChangeVal needs are cached
		// above.
		gameObject.SetActive(false);
		
		Rgd.constraints = RigidbodyConstraints.FreezeRotation ;
		
		Rgd.angularDrag = 0 ;
		
		GbBC = GetComponent<BoxCollider>();
		
		InitialPos = transform.position ;
	}
	
	/// <summary>
	/// Runs once for each release and each showing in Zen mode; PointerUpCondDone keeps the
	/// repeated Invoke calls from Update from redoing it.
	/// </summary>
	void PointerUpCond(){
		if (!PointerUpCondDone){
			Rgd.isKinematic = true ;

			PointerUpCondition = false ;

			Rgd.constraints = RigidbodyConstraints.FreezeRotation ;
		
			PointerUpCondDone = true ;
		}
	}
	
	void Update () {
		if (PointerUpCondition){
			// A sphere of radius 0.01 half a unit below the centre, at the underside of a unit
			// block.
			bool ObjDown = Physics.CheckSphere(transform.position - Vector3.up * 0.5f , 0.01f , LayerMask.NameToLayer("IgnoreRaycast"));
			
			if (ObjDown){
				Invoke("PointerUpCond" , 0.2f);
			}
		}
		if (OnChangeMode.IfZen){
		
			// Every FallBlock runs this on a press; the raycast and the body check below let only
			// the block under the pointer start a drag.
			if (!Input.GetMouseButtonDown(0)) return;
	
			Camera mainCamera = FindCamera();
	
	
			RaycastHit hit = new RaycastHit();
	
			if (!Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition).origin, mainCamera.ScreenPointToRay(Input.mousePosition).direction, out hit, 100, FallBlockLayer)) return;
	
			// Only this block's own body is dragged here; once settled as kinematic it cannot be.
			if (hit.rigidbody != Rgd || hit.rigidbody.isKinematic) return;
	
			// The dragger body is made once per block and reused; it is kinematic, so only this
			// code moves it.
			if (!m_SpringJoint){
				GameObject go = new GameObject("Rigidbody dragger");
				
				go.transform.parent = LvlMan.Env.transform ;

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

	
			StartCoroutine("DragObject", hit.distance);
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = new Color(1 , 0 , 0 , 0.5f);
		
		Gizmos.DrawCube(transform.position , transform.localScale + Vector3.one * 0.11f);
		
		Gizmos.color = Color.blue;
		
		Gizmos.DrawWireSphere(transform.position - Vector3.up * 0.5f , 0.01f);
	}
	
	IEnumerator DragObject (float distance){
		float oldDrag = m_SpringJoint.connectedBody.drag;
		
		float oldAngularDrag = m_SpringJoint.connectedBody.angularDrag;

		// High drag while held damps the block's motion toward the spring target.
		m_SpringJoint.connectedBody.drag = k_Drag;		

		m_SpringJoint.connectedBody.angularDrag = k_AngularDrag;
	

		Camera Cam = FindCamera();
		
		Cam.GetComponent<LevelManager>().lastTapTime = 0;
	
		while (Input.GetMouseButton(0)){
			Ray ray = Cam.ScreenPointToRay(Input.mousePosition);
		
			// The target stays at the original grab distance along the current pointer ray, so the
			// block follows the pointer at a fixed depth from the camera.
			m_SpringJoint.transform.position = ray.GetPoint(distance);
		
			yield return null;
		}

		if (m_SpringJoint.connectedBody){
			m_SpringJoint.connectedBody = null;
		
			Rgd.drag = 0;
		
			Rgd.angularDrag = 0;

			SnapPos();
		}
	}
	
	Camera FindCamera(){
		if (GetComponent<Camera>()){
			return GetComponent<Camera>();
		}
		else {
			return Camera.main;
		}
	}
	
	Vector3 Pos;
	
	Vector3 SnappedPos ;
	
	float Duration ;
	
	void SnapPos(){
		Pos = transform.position ;
		
		// Worked example: from (2.4, 1, 3.7) the block goes to (2, 1, 4), a distance of 0.5, so
		// the tween lasts 0.25 seconds; y is kept.
		SnappedPos = new Vector3(Mathf.RoundToInt(Pos.x) , Pos.y , Mathf.RoundToInt(Pos.z));
		
		Duration = Vector3.Distance(Pos , SnappedPos) * 0.5f;
		
		transform.DOMove(SnappedPos , Duration);
	}
	
	void OnDestroy(){
		// Without this, the static event would keep calling ChangeVal on a destroyed block.
		OnChangeMode.OnClicked -= ChangeVal;
	}
	
	void ShowBlock(){
		if (!gameObject.activeSelf){
			gameObject.SetActive(true);
		}
		
		Rend.material = LvlMan.ZenMat ;

		Rgd.useGravity = true ;
		
		Rgd.isKinematic = false ;
		
		PointerUpCondition = true ;
		
		PointerUpCondDone = false ;
		
		// Shrunk to 0.95 per side in Zen mode; ChangeVal sets it back to 1 when Zen ends.
		GbBC.size = Vector3.one * 0.95f ;
	}
	
	void ChangeVal(){
		// After a win, mode switches no longer change the block.
		if (!ActivateDeactivateWin.LevelWin){
			if (OnChangeMode.IfZen){
				// Shown after 0.8 seconds; leaving Zen before then cancels the pending call.
				Invoke("ShowBlock" , 0.8f);
			}
			else {
				CancelInvoke("ShowBlock");
				
				GbBC.size = Vector3.one ;
				
				Rgd.isKinematic = false ;
				
				Rgd.useGravity = true ;
				
				Rgd.velocity = Vector3.zero ;
				
				if (Altered){
					Rend.material = InitMat ;
				}
				else {
					gameObject.SetActive(false);
					
					gameObject.transform.position = InitialPos ;
				}
			}
		}
	}
}
