/*
 * Draws a scaled dialog asking whether to enable notifications. Either button stores the choice
 * through AndroidUtil and hides the dialog. Hide only sets a flag, and the next Update deactivates
 * the GameObject.
 */
using UnityEngine;
using Lantevan.BannerAd;
using Lantevan.Base;

public class FTNotificationEnable:MonoBehaviour {
	
	public Texture2D background;
	public Texture2D content;
	public Texture2D accept;
	public Texture2D acceptPress;
	public Texture2D no;
	public Texture2D noPress;
	public Texture2D title;
	
	
	public float scale = 1.0f;
	
	GUIButton noBtn;
	GUIButton acceptBtn;
	bool _needHide = false;
	void Awake()
	{
		
		noBtn = new GUIButton();
		acceptBtn = new GUIButton();
		 }
	
	public void Show()
	{
		_needHide = false;
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		_needHide = true;
	}
	
	void OnGUI()
	{
		// The transform position is the dialog's top-left corner, and it is scaled by the GUI
		// matrix like every offset below.
		float x = transform.position.x;
		float y = transform.position.y;
		
		// The matrix is restored at the end so that other OnGUI code draws unscaled.
		Matrix4x4 savedGUIMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.Scale(new Vector3(ScreenUtil.rateX*scale,ScreenUtil.rateY*scale,1));

		GUISupport.DrawTexture(background,x,y,1f);
		GUISupport.DrawTexture(title,x+174,y+20,1f);
		GUISupport.DrawTexture(content,x+20,y+100,1f);
		
		// The else makes sure one pass reports at most one button.
		if(noBtn.OnGUI(no,noPress,x+15,y+350))
		{
			AndroidUtil.SetNotificationEnable(false);
			Hide ();
		}	
		else if(acceptBtn.OnGUI(accept,acceptPress,x+300,y+345))
		{
			AndroidUtil.SetNotificationEnable(true);
			Hide ();
			
		}
		
		GUI.matrix = savedGUIMatrix;
	}
	
	void Update()
	{
		if(_needHide)
		{
			gameObject.SetActive(false);
		}
	}
	
}
