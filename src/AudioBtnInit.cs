/*
 * Hides the sound button at start, then after 0.2 seconds sets its radio state from the saved
 * IsAudioOn preference and shows it again.
 */
using UnityEngine;

public class AudioBtnInit : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		renderer.enabled = false;		
	}
	
	void Awake ()
	{
		Invoke("LaterSetState",0.2f);
	}
	
	void LaterSetState()
	{
		UIRadioBtn AudioRadioBtn = GetComponent<UIRadioBtn>();
		GlobalGameData.IsAudioOn = PlayerPrefs.GetInt("IsAudioOn",1);
		if(GlobalGameData.IsAudioOn == 1)
		{
			AudioRadioBtn.SetState(0);
		}
		else
		{
			AudioRadioBtn.SetState(1);
		}	
			
		renderer.enabled =true;
	}
}
