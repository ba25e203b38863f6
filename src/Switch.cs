/*
 * A coloured switch block that works in one of two ways chosen by IfButton. A button watches one
 * unit above itself each frame for a block on FallBlockLayer; on each change it presses or raises
 * itself, writes the flag for its colour into ActivateDeactivateColorTrig and raises that event. A
 * non-button switch makes a popup in Start and listens to that event, pressing or raising itself
 * to match its colour's flag. When the player touches it outside zen mode, the popup grows, the
 * player stops and the character's popup is shown; leaving shrinks it back. Buttons also darken
 * their top colour in zen mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Switch : MonoBehaviour
{
	public enum SwitchColor
	{
		Red,
		Green,
		Blue,
		Yellow,
	}

    public LayerMask FallBlockLayer;
    public GameObject Popup;
    public Sprite PopupSprite;
    public bool IfButton = false;
    public SwitchColor SwitchTyp;
    public Material ZenMat;
    Color InitMatCol;
    Renderer rend;
    const float Delay = .15f;
	Transform Pl;
    Transform PopupObj;
    SwitchBlockPopup PopupSwitch;
    bool Triggered;
    bool OldTriggered;
    bool CanExit;

	void Start()
	{
        Vector3 Pos = transform.position;
        if (!IfButton)
        {
            // Popup is spawned offset from the switch; its first child holds the image and the
            // SwitchBlockPopup.
            PopupObj = Instantiate(Popup, new Vector3(Pos.x + 1, Pos.y - .5f, Pos.z - 1.5f), Popup.transform.rotation).transform.GetChild(0);
            PopupObj.GetComponent<Image>().sprite = PopupSprite;
            PopupSwitch = PopupObj.GetComponent<SwitchBlockPopup>();
            // Type is the enum index: Red 0, Green 1, Blue 2, Yellow 3.
            PopupSwitch.Type = (int)SwitchTyp;
            PopupObj.parent.gameObject.transform.SetParent(transform.parent);
            ActivateDeactivateColorTrig.OnClicked += ChangeVal;
            // Idle popups sit at half scale.
            PopupObj.DOScale(Vector3.one * 0.5f, 0.5f).SetEase(Ease.OutElastic);
        }
        else
        {
            OnChangeMode.OnClicked += zenTrig;
            rend = GetComponent<Renderer>();
            // The material is copied so colour changes reach only this button.
            rend.material = new Material(rend.material);
            InitMatCol = rend.material.GetColor("_TopColor");
        }
    }

    void zenTrig()
    {
        if (OnChangeMode.IfZen)
        {
            // Darkens 0.8 s after zen mode starts; the colour comes back 0.1 s after it ends.
            Invoke("SetColorDark", 0.8f);
        }
        else
        {
            Invoke("SetColorBack", 0.1f);
        }
    }

    void SetColorDark()
    {
        rend.material.SetColor("_TopColor", Color.black);
    }

    void SetColorBack()
    {
        rend.material.SetColor("_TopColor", InitMatCol);
    }

    void Update()
    {
        if (IfButton)
        {
            Triggered = Physics.CheckSphere(transform.position + Vector3.up, 0.1f, FallBlockLayer);
            // Acting only on a change means the event fires once per press or release, not every
            // frame.
            if (Triggered != OldTriggered)
            {
                TriggerVal(Triggered);
            }

            OldTriggered = Triggered;
        }
    }

    void OnDestroy()
    {
        if (!IfButton)
        {
            ActivateDeactivateColorTrig.OnClicked -= ChangeVal;
        }
        else
        {
            OnChangeMode.OnClicked -= zenTrig;
        }
    }

    void ChangeVal()
	{
		switch(SwitchTyp)
		{
			case SwitchColor.Red:
                if (ActivateDeactivateColorTrig.RedSwitch)
                {
                    ActivateDeactivate(true);
                }
                else
                {
                    ActivateDeactivate(false);
                }
				break;
			case SwitchColor.Green:
				if (ActivateDeactivateColorTrig.GreenSwitch)
				{
					ActivateDeactivate(true);
				}
				else
				{
					ActivateDeactivate(false);
				}
				break;
			case SwitchColor.Blue:
				if (ActivateDeactivateColorTrig.BlueSwitch)
				{
					ActivateDeactivate(true);
				}
				else
				{
					ActivateDeactivate(false);
				}
				break;
			case SwitchColor.Yellow:
				if (ActivateDeactivateColorTrig.YellowSwitch)
				{
					ActivateDeactivate(true);
				}
				else
				{
					ActivateDeactivate(false);
				}
				break;
		}
	}

	/// <summary>
	/// Raised, the block is 1.1 deep while the collider shrinks to 0.908 centred at 0.454; times
	/// 1.1 that is about 0.999 deep centred at 0.499, so the world collider barely moves.
	/// </summary>
	void ActivateDeactivate(bool Val)
	{
		if(Val)
		{
            transform.localScale = Vector3.one;
            BoxCollider Box = GetComponent<BoxCollider>();
            Box.center = new Vector3(0, 0, 0.5f);
            Box.size = Vector3.one;
        }else{
			transform.localScale = new Vector3(1, 1, 1.1f);
			BoxCollider Box = GetComponent<BoxCollider>();
            Box.center = new Vector3(0, 0, 0.454f);
            Box.size = new Vector3(1, 1, 0.908f);
		}
	}

    /// <summary>
    /// Values outside 0–3 leave SwitchTyp as it is.
    /// </summary>
    public void SetSwitchTyp(int Typ)
    {
        switch(Typ)
        {
            case 0:
                SwitchTyp = SwitchColor.Red;
                break;
            case 1:
                SwitchTyp = SwitchColor.Green;
                break;
            case 2:
                SwitchTyp = SwitchColor.Blue;
                break;
            case 3:
                SwitchTyp = SwitchColor.Yellow;
                break;

        }
    }

	void OnCollisionEnter(Collision coll)
    {
        if (coll.gameObject.tag == "Player" && Pl == null && !OnChangeMode.IfZen && !IfButton)
        {
            Pl = coll.transform;
            // The skin fades out, then stops catching raycasts so it no longer takes clicks.
            PopupSwitch.Skin.DOFade(0f, 0.5f).OnComplete(DisableSkinRaycast);
            PopupObj.DOScale(Vector3.one , 1).SetEase(Ease.OutElastic);
            Pl.GetComponent<CharacterMoveAI>().enabled = false;
            Invoke("ActivateSwitch", Delay);
        }
    }

    void DisableSkinRaycast()
    {
        PopupSwitch.Skin.raycastTarget = false;
    }

    void EnableSkinRaycast()
    {
        PopupSwitch.Skin.raycastTarget = true;
    }

	void OnCollisionExit(Collision coll)
    {
        // CanExit is set only by ActivateSwitch, so an exit within the 0.15 s delay is ignored.
        if (coll.gameObject.tag == "Player" && Pl != null && !OnChangeMode.IfZen && CanExit)
        {
            PopupSwitch.Skin.DOFade(1, 0.3f).OnComplete(EnableSkinRaycast);
            PopupObj.DOScale(Vector3.one * 0.5f, 0.5f).SetEase(Ease.InElastic);
            CanExit = false;
            Pl = null;
        }
    }

    void ActivateSwitch()
    {
        if (!IfButton)
        {
            CanExit = true;
            Pl.GetComponent<Animator>().enabled = false;
            Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;

            Pl.GetComponent<CharacterMoveAI>().ShowPopUp();
        }
    }

    void TriggerVal(bool val)
    {
        if(val)
        {
            transform.localScale = Vector3.one;
            BoxCollider Box = GetComponent<BoxCollider>();
            Box.center = new Vector3(0, 0, 0.5f);
            Box.size = Vector3.one;
        }else{
			transform.localScale = new Vector3(1, 1, 1.1f);
			BoxCollider Box = GetComponent<BoxCollider>();
            Box.center = new Vector3(0, 0, 0.454f);
            Box.size = new Vector3(1, 1, 0.908f);
        }
        // The colour flag is written before ChangedVal so listeners read the new value.
        switch (SwitchTyp)
        {
            case SwitchColor.Red:
                ActivateDeactivateColorTrig.RedSwitch = val;
                break;
            case SwitchColor.Green:
                ActivateDeactivateColorTrig.GreenSwitch = val;
                break;
            case SwitchColor.Blue:
                ActivateDeactivateColorTrig.BlueSwitch = val;
                break;
            case SwitchColor.Yellow:
                ActivateDeactivateColorTrig.YellowSwitch = val;
                break;
        }
        ActivateDeactivateColorTrig.ChangedVal();
    }
}
