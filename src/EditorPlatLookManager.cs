/*
 * Draws one editor tile from its type codes. TypA picks the neighbour copies, scale, offset,
 * marker sprite and materials. TypB then picks the mesh, marker placement and ring colour,
 * overriding part of what TypA set. Start must run before DrawType, since it caches the renderers
 * and mesh filter, spawns four hidden neighbour copies and records the base position that every
 * redraw offsets from. The reflection and helper cube are moved out to the parent so this tile's
 * scaling leaves them alone, which is also why PointerDestroy removes them separately.
 */
using UnityEngine;

public class EditorPlatLookManager : MonoBehaviour {
	
	public SpriteRenderer Marker ;
	
	public GameObject Mark2 ;
	
	public GameObject Reflection;
	
	/// <summary>
	/// Indexed by AttrA for TypA 3 and for TypB 4, so AttrA must be a valid index into this array
	/// whenever either type is set.
	/// </summary>
	public Sprite[] BtnMark ;
	
	public Sprite Ring ;
	
	public Sprite TurnMark ;
	
	public Material NormalMat ;
	
	public Material NormalReflecMat ;
	
	public Material FallBlockMat ;
	
	public Material FallBlockReflecMat ;
	
	public Material RedBlockMat ;

	public Material DarkMat ;
	
	public Mesh DownBlockMesh ;
	
	public Mesh NormalMesh ;
	
	public GameObject Block ;
	
	public GameObject HelperCube ;

	public GameObject StarredCube ;
	
	public GameObject TaphHoldIns ;
	
	[HideInInspector]
	public int Index;
	
	[HideInInspector]
	public bool Starred;

	/// <summary>
	/// Chooses the first switch in DrawType; values outside 1 to 7 leave the tile's neighbours,
	/// scale, position, sprite and materials as they were.
	/// </summary>
	[HideInInspector]
	public int TypA ;
	
	/// <summary>
	/// Chooses the second switch in DrawType, which runs after TypA's; values outside 0 to 6 leave
	/// mesh, marker placement and marker colour as TypA or an earlier draw left them.
	/// </summary>
	[HideInInspector]
	public int TypB ;
	
	[HideInInspector]
	public int AttrA ;
	
	/// <summary>
	/// Read only for TypB 5: x becomes this tile's z scale and y sets the helper cube's z length.
	/// </summary>
	[HideInInspector]
	public Vector2 AttrB ;
	
	MeshFilter Filt;
	
	MeshRenderer Rend ;
	
	MeshRenderer ReflecRend ;
	
	/// <summary>
	/// Marker colour captured in Start before any redraw, so the TypA cases can restore it after
	/// DarkRingColor was applied.
	/// </summary>
	Color NormalRingColor ;
	
	GameObject Gb1 ;
	
	GameObject Gb2 ;
	
	GameObject Gb3 ;
	
	GameObject Gb4 ;
	
	/// <summary>
	/// Applied for TypA 6, but every TypB case from 0 to 6 then sets its own marker colour, so it
	/// stays only when TypB is outside that range.
	/// </summary>
	Color DarkRingColor = new Color(0.294f, 0.294f,0.294f);
	
	/// <summary>
	/// Local position recorded in Start; DrawType always places the tile at Pos plus a fixed
	/// offset, so repeated redraws do not drift, e.g. TypA 5 yields Pos + 0.25 up every time rather
	/// than climbing 0.25 per call.
	/// </summary>
	Vector3 Pos ;
	
	// Use this for initialization
	void Start () {
		// Checked against world height: a tile above y 0 gets no reflection; DrawType repeats this
		// check after it has moved the tile.
		if (transform.position.y > 0){
			Reflection.SetActive(false);
		}
		
		NormalRingColor = Marker.color ;
		
		Rend = GetComponent<MeshRenderer>();
		
		Filt = GetComponent<MeshFilter>();
		
		ReflecRend = Reflection.GetComponent<MeshRenderer>();
		
		// Four copies of Block on the left, right, front and back cells, made children of this
		// tile so they move with it; TypA 4 is the only case that shows them.
		Gb1 = Instantiate(Block , transform.position + Vector3.left , Block.transform.rotation) ;
		
		Gb2 = Instantiate(Block , transform.position + Vector3.right , Block.transform.rotation) ;
		
		Gb3 = Instantiate(Block , transform.position + Vector3.forward , Block.transform.rotation) ;
		
		Gb4 = Instantiate(Block , transform.position + Vector3.back , Block.transform.rotation) ;
		
		Gb1.transform.parent = transform ;
		
		Gb2.transform.parent = transform ;
		
		Gb3.transform.parent = transform ;
		
		Gb4.transform.parent = transform ;
		
		// Strips this component from each copy, so the copies stay plain visuals driven by this
		// tile's DrawType.
		Destroy(Gb1.GetComponent<EditorPlatLookManager>());
		
		Destroy(Gb2.GetComponent<EditorPlatLookManager>());
		
		Destroy(Gb3.GetComponent<EditorPlatLookManager>());
		
		Destroy(Gb4.GetComponent<EditorPlatLookManager>());
		
		Gb1.SetActive(false);
		
		Gb2.SetActive(false);
		
		Gb3.SetActive(false);
		
		Gb4.SetActive(false);
		
		// Taken before DrawType shifts the tile, so it is the unshifted base position.
		Pos = transform.localPosition ;
		
		// Moved to the parent so the z scaling of TypB 5 does not stretch them; from here on their
		// local positions are in the parent's space, which is why DrawType places Reflection at
		// (Pos.x, -1, Pos.z).
		HelperCube.transform.parent = transform.parent ;
		
		Reflection.transform.parent = transform.parent ;
		
		// Start ends with a first draw; later changes to the type fields need another DrawType
		// call to show.
		DrawType();
	}
	
	public void PointerDown(){
		// Only tiles with TypA 1, 2 or 3 can carry a star; presses on other tiles do nothing.
		if (TypA==1 || TypA == 2 || TypA == 3){
			Starred = !Starred ;
			
			StarredCube.SetActive(Starred);
			
			// GetInt returns 0 while the key is unset, so the hint is hidden and the key stored on
			// the first starring only.
			if (PlayerPrefs.GetInt("DoneHoldIns") == 0){
				PlayerPrefs.SetInt("DoneHoldIns" , 1);
				
				TaphHoldIns.SetActive(false);
			}
		}
	}
	
	public void PointerDestroy(){
		// Reflection and HelperCube stopped being children in Start, so destroying this object
		// alone would leave them behind.
		Destroy(Reflection);

		if (HelperCube != null){
			Destroy(HelperCube);
		}

		Destroy(gameObject);
	}
	
	public void DrawType(){
		// Each case hides or shows the neighbour copies and resets scale and position from Pos;
		// cases 1 and 2 differ only in whether the marker is shown.
		switch(TypA){
			case 1:	
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
				
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				
				Marker.gameObject.SetActive(true);
				
				Marker.sprite = Ring ;
				Rend.material = NormalMat ;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break ;
			
			case 2:	
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
			
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.gameObject.SetActive(false);
				
				Marker.sprite = Ring ;
				Rend.material = NormalMat ;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break;
			
			case 3:	
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
			
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.gameObject.SetActive(true);
				Marker.sprite = BtnMark[AttrA] ;
				Rend.material = NormalMat ;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break;
			
			case 4:
				
				Gb1.SetActive(true);
		
				Gb2.SetActive(true);
		
				Gb3.SetActive(true);
		
				Gb4.SetActive(true);
				
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.gameObject.SetActive(true);
				Marker.sprite = Ring ;
				Rend.material = NormalMat ;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break;
			
			case 5:
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
				
				// The tile is half a unit thick on z, however often it is redrawn.
				transform.localScale = Vector3.one - Vector3.forward/2;
				transform.localPosition = Pos + Vector3.up * 0.25f;
				Marker.gameObject.SetActive(true);
				Marker.sprite = Ring ;
				Rend.material = NormalMat ;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break;
			
			case 6:	
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
			
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.gameObject.SetActive(true);
				Marker.sprite = Ring ;
				// Falling-block look: its own body and reflection materials plus the dark ring
				// colour.
				Rend.material = FallBlockMat ;
				ReflecRend.material = FallBlockReflecMat ;
				Marker.color = DarkRingColor ;
			break;
				
			case 7:	
				Gb1.SetActive(false);
		
				Gb2.SetActive(false);
		
				Gb3.SetActive(false);
		
				Gb4.SetActive(false);
			
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;		
				Marker.gameObject.SetActive(true);
				Marker.sprite = TurnMark ;
				Rend.material = DarkMat;
				ReflecRend.material = NormalReflecMat ;
				Marker.color = NormalRingColor ;
			break;
		}

		// Marker offsets in this tile's local space: just in front of a normal tile face, or
		// further out for the lowered block of TypB 5.
		Vector3 NormalPos = new Vector3(-0.035f , -0.047f , 0.505f);
		
		Vector3 DownBlockPos = new Vector3(0 , 0 , 1.005f);
		
		// Reflection position in the parent's space, at the tile's x and z and one unit down; both
		// TypB layouts use the same point.
		Vector3 Normal = new Vector3(Pos.x , -1 ,Pos.z);

		Vector3 DownBlockNorm = new Vector3(Pos.x , -1 ,Pos.z);

		// Every case here sets the marker colour, replacing TypA's. Cases 1 to 4 and 6 also reset
		// scale and position to Pos and the body material to NormalMat, or RedBlockMat for 4. So
		// TypA's scale, offset and body material survive only when TypB is 0.
		switch(TypB){
			case 0:
				HelperCube.SetActive(false);
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				
				Mark2.SetActive(false);
				Marker.color = new Color(0.984f , 0.823f , 0.8f) ;
			break;
			
			case 1:
				HelperCube.SetActive(false);
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				Rend.material = NormalMat ;
				
				Mark2.SetActive(false);
				// Keeps the button sprite on TypA 3 tiles; every other tile falls back to the
				// ring.
				if (TypA != 3) Marker.sprite = Ring ;
				Marker.color = new Color(0.572f , 0.721f , 0.525f) ;
			break;
			
			case 2:
				HelperCube.SetActive(false);
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				Rend.material = NormalMat ;
				
				Mark2.SetActive(false);
				if (TypA != 3) Marker.sprite = Ring ;
				Marker.color = new Color(0.89f , 0.529f , 0.529f) ;
			break;
			
			case 3:
				HelperCube.SetActive(false);
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				Rend.material = NormalMat ;
				
				Mark2.SetActive(false);
				if (TypA != 3) Marker.sprite = Ring ;
				Marker.color = new Color(0.996f , 1f , 0.721f) ;
			break ;
			
			case 4:
				HelperCube.SetActive(false);
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				Rend.material = RedBlockMat ;
				
				Mark2.SetActive(true);
				// TypB 4 always shows the AttrA button sprite and the second mark, whatever TypA
				// is.
				Marker.sprite = BtnMark[AttrA] ;
				Marker.color = new Color(0.984f , 0.823f , 0.8f) ;
			break;
			
			case 5:
				HelperCube.SetActive(true);
				// Worked example with AttrB = (2, 3): the tile is stretched to z scale 2 and
				// lowered half a unit, while the helper cube spans 3.01 on z and 1.01 on x and y.
				HelperCube.transform.localScale = new Vector3(1.01f , 1.01f , AttrB.y + 0.01f);
				transform.localScale = new Vector3(1 , 1 , AttrB.x);
				transform.localPosition = Pos + Vector3.down * 0.5f;
				Marker.transform.localPosition = DownBlockPos ;
				Mark2.transform.localPosition = DownBlockPos;
				Reflection.transform.localPosition = DownBlockNorm;
				Filt.mesh = DownBlockMesh ;
				Rend.material = DarkMat ;
				
				Mark2.SetActive(true);
				if (TypA != 3) Marker.sprite = Ring ;
				Marker.color = new Color(0.984f , 0.823f , 0.8f) ;
			break;

			case 6:
				HelperCube.SetActive(false);
				transform.localScale = Vector3.one;
				transform.localPosition = Pos ;
				Marker.transform.localPosition = NormalPos ;
				Mark2.transform.localPosition = NormalPos;
				Reflection.transform.localPosition = Normal;
				Filt.mesh = NormalMesh ;
				Rend.material = NormalMat ;
				
				Mark2.SetActive(false);
				if (TypA != 3) Marker.sprite = Ring ;
				Marker.color = new Color(0.705f , 0.505f , 0.466f) ;
			break ;
		}
		
		// A TypA 3 button on any TypB layout other than 0 also shows the second mark.
		if (TypA == 3 && TypB!=0){
			Mark2.SetActive(true);
		}

		// Copied after both switches so the second mark matches the final marker colour.
		Mark2.GetComponent<SpriteRenderer>().color = Marker.color ;

		// Rechecked because both switches can move the tile, e.g. TypA 5 raises it 0.25 and TypB 5
		// lowers it 0.5, which can carry it across world y 0.
		if (transform.position.y > 0){
			Reflection.SetActive(false);
		}
		else{
			Reflection.SetActive(true);
		}
	}
}
