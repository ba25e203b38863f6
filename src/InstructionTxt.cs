/*
 * Types Text into a TextMesh, one character every Speed seconds. Typing starts when the player
 * comes within Range, or, for NonRanged text, when the object is re-enabled after DoStart. The
 * first character schedules the fade-out after ExitDuration and, with ToggleZen, allows Zen again
 * on the camera's LevelManager.
 */
using UnityEngine;

public class InstructionTxt : MonoBehaviour {
	
	[HideInInspector]
	public Transform Player ;
	
	public string Text ;
	
	public float Range = 7 ;
	
	public float Delay ;
	
	public float Speed = 0.05f ;
	
	public bool ToggleZen ;
	
	public bool NonRanged ;
	
	TextMesh txt ;
	
	bool Started ;
	
	bool Trigged ;
	
	float val ;
	
	int count ;
	
	bool StartFading ;
	
	public float ExitDuration = 5;
	
	float initTime ;
	
	void Awake(){
		txt = GetComponent<TextMesh>();
	}
	
	public void DoStart(){
		if (NonRanged){
			gameObject.SetActive(false);
			Started = true ;
		}
	}
	
	void OnEnable(){		
		if (Started){
			InvokeRepeating("TypeIn" , Delay , Speed);
		}
	}
	
	void FixedUpdate(){
		if (!NonRanged){
			float Dist = Vector3.Distance(transform.position , Player.position);
		
			// Trigged makes the range start fire only once.
			if (Dist < Range && !Trigged){
				InvokeRepeating("TypeIn" , Delay , Speed);
			
				Trigged = true ;
			}
		}
		
		if (StartFading){			
			// The alpha reaches 0 two seconds after the fade began.
			val = (Time.time - initTime) * 0.5f ;
			
			txt.color = new Color(txt.color.r , txt.color.g , txt.color.b , 1 - val);
			
			if (val > 0.98f){
				Destroy(gameObject);
			}
		}
	}
	
	void TypeIn(){		
		if (count == 0){
			// A negative ExitDuration keeps the text on screen.
			if (ExitDuration >= 0){
				Invoke("DoHide" , ExitDuration);
			}
			
			if (ToggleZen){
				LevelManager ManLvl = Camera.main.GetComponent<LevelManager>();
			
				ManLvl.DontDoZen = false ;
			
				ManLvl.Invoke("ShowDblTapGesture" , 1f);
			}
		}
		
		// Cancelled at the last index, so the final character is still appended below and count
		// never passes the end.
		if (count == Text.Length - 1){
			CancelInvoke("TypeIn");
		}
		
		txt.text += Text[count];
		
		count ++ ;
	}
	
	void DoHide(){
		StartFading = true ;
		
		initTime = Time.time ;
	}
}
