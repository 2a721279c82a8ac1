/*
 * Fades a floating item in while lifting it, then lifts it further, fades it out and destroys it.
 * Both targets come from the Start-time position: at y 100 with TargetMinusY 5, it rises to 140
 * over one second, then to 150.
 */
using UnityEngine;

public class BoxItemShow : MonoBehaviour {
	
	public SpriteText CoinCount;
	public float Delay ;
	public float TargetMinusY = 0;

	// Use this for initialization
	void Start () 
	{
		iTween.ColorFrom(gameObject,iTween.Hash("a",0));
		// Forces alpha to 0 immediately so nothing shows before Delay elapses.
		iTween.ColorTo(gameObject,iTween.Hash("a",0,"time",0));
		iTween.MoveTo(gameObject,iTween.Hash("y",transform.position.y+45-TargetMinusY,"time",1f,"delay",Delay));
		iTween.ColorTo(gameObject,iTween.Hash("a",1,"time",1f,"delay",Delay));
		
		iTween.MoveTo(gameObject,iTween.Hash("y",transform.position.y+55-TargetMinusY,"time",0.3f,"delay",Delay+1.2f));
		// The destroy waits for the final fade, 1.5 seconds after Delay.
		iTween.ColorTo(gameObject,iTween.Hash("a",0,"time",0.3f,"delay",Delay+1.2f,"oncomplete","OnFade","oncompletetarget",gameObject));
		
	}
	
	void OnFade()
	{
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
			
	}
}
