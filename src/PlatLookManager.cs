/*
 * Sets up a block's look and behaviour flags from two integer codes, Type1 and Type2. Instantiated
 * applies materials, mark sprites, scale tweaks and rings. When Type1 is 3 to 6 and Type2 has its
 * own behaviour component, it also sets DontWork on that component. Start gives raised blocks a
 * detached drop shadow and subscribes ChangeVal to OnChangeMode, which swaps collider friction and
 * physics layer. Platform calls SwitchStyleChange when a colour switch flips. Platform.Start reads
 * the DontDisableRing and Ring values that Instantiated sets, so Instantiated must run before it.
 */
using UnityEngine;

public class PlatLookManager : MonoBehaviour
{
	public int Type1;
	public int Type2;
	[HideInInspector]public bool IfStarred = false;

	public GameObject Shadow;
	public Color ShadowColDark;
	public Color ShadowColLight;

	public SpriteRenderer Mark;
	public Texture DropShadow;

	public Material Mat_Normal;
	public Material Mat_White;
	public Material Mat_Glow;
	public Material Mat_Red;
	public Material Mat_Dark;

	public Color RingColor0;
	public Color RingColorA;
	public Color RingColorB;
	public Color RingColorC;
	public Color RingColorD;

	public Sprite Mark0;
	public Sprite Mark1;
	public Sprite Mark2;
	public Sprite Mark3;
	public Sprite Mark4;
	public Sprite Mark5;
	public Sprite Mark6;

	public PhysicMaterial NoFriction;
	[HideInInspector]public PhysicMaterial HighFriction;

	[HideInInspector]public bool ComponentSwitch=false;

	BoxCollider Coll;
	Renderer Rend;
	bool IfFallBlock = false;
	[HideInInspector]public SpriteRenderer RingSpr;

	void Start () 
	{
		Coll = GetComponent<BoxCollider>();
		// Keeps the collider's own material before any mode change, so ChangeVal can restore it
		// after switching to NoFriction.
		HighFriction = Coll.material;
		OnChangeMode.OnClicked += ChangeVal;
		Rend = GetComponent<Renderer>();
		if (GetComponent<FallBlock>() != null)
		{
			IfFallBlock = true;
		}
		// Only raised blocks get a shadow: y of at least 1, or at least 0.5 when Type2 is 9.
		if (transform.position.y >= 1f || (Type2==9 && transform.position.y >= 0.5f))
		{
			// Reparented to the block's parent so the shadow's scale and position are set apart
			// from the block's transform.
			Shadow.transform.parent = transform.parent;
			Shadow.GetComponent<MeshRenderer>().material.mainTexture=DropShadow;
			// Height picks the tint: a block at y = 3 gives 3 / 6 = 0.5, halfway between dark and
			// light, and y of 6 or more gives the light colour.
			float Lerp = Mathf.Clamp01(transform.position.y / 6f);
			Color TarCol = Color.Lerp(ShadowColDark,ShadowColLight,Lerp);
			Shadow.GetComponent<MeshRenderer>().material.color = TarCol;
			Shadow.transform.localScale = Vector3.one * 3.5f;
			Vector3 DefPos = Shadow.transform.position;
			Shadow.transform.position = new Vector3(DefPos.x,-0.53f,DefPos.z);
			if (Type2==3)
			{
				// The detached shadow is handed to TranslateBlock, because it is no longer a child
				// of this block.
				GetComponent<TranslateBlock>().Shadow = Shadow;
			}
		}
	}

	public void Instantiated () 
	{
		// Fetched here as well as in Start so this method works even when called before Start.
		Rend = GetComponent<Renderer>();
		// Type1 picks material and mark sprite; values with no case (for example 0 or 8) keep the
		// prefab defaults.
		switch (Type1) 
		{
		case 1:
			Rend.material = Mat_Red;
			// Both calls remove the Mark SpriteRenderer component, not its GameObject;
			// DestroyImmediate is used when running in the editor.
			if (!Application.isEditor)
			{
				Destroy(Mark);
			}
			else
			{
				DestroyImmediate(Mark);
			}
			break;
		case 2:
			// Halves depth by 0.5 on z (a z scale of 1 becomes 0.5) and lifts the block by 0.25.
			transform.localScale -= Vector3.forward/2f;
			transform.position += Vector3.up*0.25f;
			break;
		// Cases 3 to 6 differ only in sprite (Mark2 to Mark5); each builds an inactive ring. For
		// Type2 1 to 4 or 9, DontDisableRing makes Platform show the ring at once and restyle
		// through SwitchStyleChange instead of hiding it.
		case 3:
			Mark.sprite = Mark2;
			MakeRing();
			if (Type2==1 || Type2==2 || Type2==3 || Type2==4 || Type2==9)
			{
				GetComponent<Platform>().DontDisableRing = true;
			}
			break;
		case 4:
			Mark.sprite = Mark3;
			MakeRing();
			if (Type2==1 || Type2==2 || Type2==3 || Type2==4 || Type2==9)
			{
				GetComponent<Platform>().DontDisableRing = true;
			}
			break;
		case 5:
			Mark.sprite = Mark4;
			MakeRing();
			if (Type2==1 || Type2==2 || Type2==3 || Type2==4 || Type2==9)
			{
				GetComponent<Platform>().DontDisableRing = true;
			}
			break;
		case 6:
			Mark.sprite = Mark5;
			MakeRing();
			if (Type2==1 || Type2==2 || Type2==3 || Type2==4 || Type2==9)
			{
				GetComponent<Platform>().DontDisableRing = true;
			}
			break;
		case 7:
			Rend.material = Mat_White;
			break;
		case 9:
			Rend.material = Mat_Dark;
			Mark.sprite = Mark6;
			break;
		case 10:
			Rend.material = Mat_Red;
			Mark.sprite = Mark1;
			break;
		}
		// For Type2 1 to 4 and 9, a Type1 outside 3 to 6 just tints the mark. Inside 3 to 6,
		// ComponentSwitch is set and the matching component starts with DontWork, so
		// SwitchStyleChange can turn it back on.
		switch (Type2)
		{
		case 1:
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				Mark.color = RingColorA;
			}
			else
			{
				ComponentSwitch = true;
				GetComponent<PlatformMark>().DontWork = true;
			}
			break;
		case 2:
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				Mark.color = RingColorB;
			}
			else
			{
				ComponentSwitch = true;
				GetComponent<PlatformMark>().DontWork = true;
			}
			break;
		case 3:
			// Shadow settings go to TranslateBlock for every Type1, since only this component is
			// given them.
			TranslateBlock TransBlock = GetComponent<TranslateBlock>();
			TransBlock.DropShadow = DropShadow;
			TransBlock.ShadowColDark = ShadowColDark;
			TransBlock.ShadowColLight = ShadowColLight;
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				Mark.color = RingColorC;
			}
			else
			{
				ComponentSwitch = true;
				TransBlock.DontWork = true;
				// RingSpr is the ring MakeRing just built in the first switch, because this branch
				// needs Type1 in 3 to 6.
				TransBlock.Ring = RingSpr;
			}
			break;
		case 4:
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				Mark.color = RingColorD;
			}
			else
			{
				ComponentSwitch = true;
				GetComponent<StaticBlock>().DontWork = true;
				GetComponent<StaticBlock>().Ring = RingSpr.gameObject;
			}
			break;
		// Cases 5 to 8 differ only in sprite. A ring is built here, already active, only if the
		// first switch did not build one. Depth grows by 0.1.
		case 5:
			Rend.material = Mat_Red;
			Mark.sprite = Mark2;
			transform.localScale += Vector3.forward*0.1f;
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				MakeRing(true);
			}
			break;
		case 6:
			Rend.material = Mat_Red;
			Mark.sprite = Mark3;
			transform.localScale += Vector3.forward*0.1f;
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				MakeRing(true);
			}
			break;
		case 7:
			Rend.material = Mat_Red;
			Mark.sprite = Mark4;
			transform.localScale += Vector3.forward*0.1f;
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				MakeRing(true);
			}
			break;
		case 8:
			Rend.material = Mat_Red;
			Mark.sprite = Mark5;
			transform.localScale += Vector3.forward*0.1f;
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				MakeRing(true);
			}
			break;
		case 9:
			if (Type1!=3 && Type1!=4 && Type1!=5 && Type1!=6)
			{
				Rend.material = Mat_Dark;
			}
			else
			{
				ComponentSwitch = true;
				GetComponent<StepUpDownBlock>().DontWork = true;
			}
			break;
		}
		// Starred blocks take the glow material over any material picked above.
		if (IfStarred)
		{
			Rend.material = Mat_Glow;
		}
	}
	
	/// <summary>
	/// Builds a child sprite at the mark's position, drawn behind it (sortingOrder -1) in
	/// RingColor0, and stores it in RingSpr. Only inactive rings are given to Platform.Ring, so
	/// only those are toggled by colour switches.
	/// </summary>
	void MakeRing (bool Enabled=false) 
	{
		GameObject Ring = new GameObject("Ring");
		Ring.SetActive(Enabled);
		Ring.transform.parent = transform;
		Ring.AddComponent<SpriteRenderer>();
		RingSpr = Ring.GetComponent<SpriteRenderer>();
		RingSpr.sprite = Mark0;
		RingSpr.sortingOrder = -1;
		RingSpr.color = RingColor0;
		Ring.transform.position = Mark.transform.position;
		Ring.transform.localRotation = Quaternion.identity;
		Ring.transform.localScale = Vector3.one;
		if (!Enabled)
		{
			GetComponent<Platform>().Ring = Ring;
		}
	}
	public void SwitchStyleChange (bool IsOn) 
	{
		// Type2 1 to 4 swap mark and ring between their own colour and RingColor0 and toggle
		// DontWork. Type2 9 swaps material instead, and other values do nothing.
		switch (Type2)
		{
		case 1:
			if (IsOn)
			{
				Mark.color = RingColorA;
				RingSpr.color = RingColorA;
				GetComponent<PlatformMark>().DontWork = false;
			}
			else
			{
				Mark.color = RingColor0;
				RingSpr.color = RingColor0;
				GetComponent<PlatformMark>().DontWork = true;
			}
			break;
		case 2:
			if (IsOn)
			{
				Mark.color = RingColorB;
				RingSpr.color = RingColorB;
				GetComponent<PlatformMark>().DontWork = false;
			}
			else
			{
				Mark.color = RingColor0;
				RingSpr.color = RingColor0;
				GetComponent<PlatformMark>().DontWork = true;
			}
			break;
		case 3:
			if (IsOn)
			{
				Mark.color = RingColorC;
				RingSpr.color = RingColorC;
				GetComponent<TranslateBlock>().DontWork = false;
			}
			else
			{
				Mark.color = RingColor0;
				RingSpr.color = RingColor0;
				GetComponent<TranslateBlock>().DontWork = true;
			}
			break;
		case 4:
			if (IsOn)
			{
				Mark.color = RingColorD;
				RingSpr.color = RingColorD;
				GetComponent<StaticBlock>().DontWork = false;
			}
			else
			{
				Mark.color = RingColor0;
				RingSpr.color = RingColor0;
				GetComponent<StaticBlock>().DontWork = true;
			}
			break;
			case 9:
				if (IsOn)
				{
					Rend.material = Mat_Dark;
					GetComponent<StepUpDownBlock>().DontWork = false;
				}
				else
				{
					Rend.material = Mat_Normal;
					GetComponent<StepUpDownBlock>().DontWork = true;
				}
				break;
		}
	}
	void OnDestroy () 
	{
		OnChangeMode.OnClicked -= ChangeVal;
	}
	/// <summary>
	/// Zen mode makes the collider frictionless and puts the block on Ignore Raycast. Otherwise
	/// friction is restored and the layer chosen. Fall and starred blocks keep their layer in both
	/// modes.
	/// </summary>
	void ChangeVal () {
		if (OnChangeMode.IfZen)
		{
			Coll.material = NoFriction;
			if (!IfFallBlock && !IfStarred)
			{
				gameObject.layer=LayerMask.NameToLayer("Ignore Raycast");
			}
		}
		else
		{
			Coll.material = HighFriction;
			if (!IfFallBlock && !IfStarred)
			{
				// NonWalkableBlock for Type1 1, or for Type1 3 to 6 when that colour's switch is
				// off and ComponentSwitch is false. For example, Type1 4 with GreenSwitch false
				// and ComponentSwitch false gives NonWalkableBlock; with GreenSwitch true it gives
				// Block.
				if (Type1==1 || (Type1==3 && !ActivateDeactivateColorTrig.RedSwitch && !ComponentSwitch) || (Type1==4 && !ActivateDeactivateColorTrig.GreenSwitch && !ComponentSwitch) || (Type1==5 && !ActivateDeactivateColorTrig.BlueSwitch && !ComponentSwitch) || (Type1==6 && !ActivateDeactivateColorTrig.YellowSwitch && !ComponentSwitch))
				{
					gameObject.layer=LayerMask.NameToLayer("NonWalkableBlock");
				}
				else
				{
					gameObject.layer=LayerMask.NameToLayer("Block");
				}
			}
		}
	}
}
