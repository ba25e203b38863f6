/*
 * Gives a button press feedback. Pressing fades the image to half alpha and, unless JustFade is
 * set, grows it to 1.2 times the scale captured in Start. Releasing undoes both.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TweenAnimator : MonoBehaviour {

	public bool JustFade;
	public bool FadeInStart;
	
	private Vector3 InitScale;

	private Image Src;

	void Start(){
		
		InitScale = transform.localScale;
		Src = GetComponent<Image>();
		
		if (FadeInStart) {
			
			transform.localScale=Vector3.zero;
			// This pops in to Vector3.one, not to InitScale, after 0.5 s.
			transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f);
			
		}
		
	}
	
	public void OnButtonDown(){
		
		Src.DOFade(0.5f, 0.3f);
		
		if (!JustFade) {
			
			transform.DOScale(InitScale*1.2f, 0.3f);
			
		}
		
	}
	
	public void OnButtonUp(){
		
		Src.DOFade(1f, 0.3f);
		
		if (!JustFade) {
			
			transform.DOScale(InitScale, 0.3f);
			
		}
		
	}
	
}
