/*
 * Stops the player on this block and lets them turn it by 90-degree steps through a popup. Contact
 * outside zen mode records the player and its angles and, 0.15 s later, AllowStatic halts the
 * character, shows the popup and resets StaticBlockOpt.Option. Each popup press raises
 * StaticBlockOpt.OnClicked, and ChangeDir turns the player, the first child and Ring to match the
 * option. Leaving hides the popup; DontWork disables all of this.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StaticBlock : MonoBehaviour
{
    [HideInInspector]
    public GameObject Ring;
    [HideInInspector]
    public bool DontWork;
    public GameObject Popup;
    public Sprite PopupSprite;

    Vector3 InitAngles;
    const float Delay = .15f;
    Transform PopupCanvas;
    Transform PopupObj;
    Transform Pl;

    void Start ()
    {
        PopupCanvas = Instantiate(Popup).transform;
        PopupObj = PopupCanvas.GetChild(0);
        PopupObj.GetComponent<Image>().sprite = PopupSprite;

        // The popup canvas becomes a sibling of the block under its parent.
        PopupObj.parent.gameObject.transform.SetParent(transform.parent);
        StaticBlockOpt.OnClicked += ChangeDir;
    }

    void ChangeDir()
    {
        if (Pl != null)
        {
            // Angles are measured from the ones recorded on contact, so Option 2 means 180° from
            // the arrival direction rather than adding up.
            Pl.DOLocalRotate(InitAngles + Pl.up * 90 * StaticBlockOpt.Option, 0.2f);
            Vector3 DirRot = Vector3.forward * 90 * StaticBlockOpt.Option;
            transform.GetChild(0).DOLocalRotate(DirRot, 0.2f);
            if (Ring != null)
            {
                Ring.transform.DOLocalRotate(DirRot, 0.2f);
            }
        }
    }

    void OnCollisionEnter(Collision coll)
	{
		if (coll.gameObject.tag == "Player" && !OnChangeMode.IfZen && Pl == null && !DontWork)
		{
            Pl = coll.transform;
            InitAngles = Pl.localEulerAngles;
            // AllowStatic checks Pl again because the player may have left during the delay.
            Invoke("AllowStatic", Delay);
        }
	}

	void OnCollisionExit(Collision coll)
	{
		if (coll.gameObject.tag == "Player" && !OnChangeMode.IfZen && Pl != null && !DontWork)
		{
            PopupObj.DOScale(Vector3.zero , 0.5f).SetEase(Ease.InElastic);
            Pl = null;
        }
	}

	void AllowStatic()
	{
        if (Pl != null)
        {
            PopupObj.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
            Pl.GetComponent<CharacterMoveAI>().enabled = false;
            Pl.GetComponent<Animator>().enabled = false;
            Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;

            // Every stop starts from option 0, matching the recorded angles.
            StaticBlockOpt.Option = 0;
            Vector3 Pos = transform.position;
            PopupCanvas.transform.position = new Vector3(Pos.x + 1, Pos.y - .5f, Pos.z - 1.5f);
            Pl.GetComponent<CharacterMoveAI>().ShowPopUp();
        }
    }

    private void OnDestroy()
    {
        StaticBlockOpt.OnClicked -= ChangeDir;
    }
}
