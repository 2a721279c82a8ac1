/*
 * Keeps the sound-effect and music toggles in sync with saved preferences and the audio objects
 * they control. Start reads both flags from PlayerPrefs into GlobalGameData, then each Refresh
 * method sets its radio button and either activates/deactivates or zero/full-volumes the sources,
 * depending on isSetActive. The two button handlers flip one flag, save it, refresh the matching
 * side, and recompute the global listener volume. Start relies on AudioManager.Instance and its
 * currtBG already being set in AudioManager's Awake.
 */
using UnityEngine;

public class AudioBtnController : MonoBehaviour
{
	public UIRadioBtn MusicRadioBtn;
	public UIRadioBtn AudioRadioBtn;
	public AudioSource BGMusic;
	public Transform AudioParent;
	//set active or not
	public bool isSetActive=true;
		
	void Start()
	{
		BGMusic=AudioManager.Instance.currtBG;
		AudioListener.volume = 1;
		// Defaults when nothing is saved: effects on (1) and music unmuted (0).
		GlobalGameData.IsAudioOn = PlayerPrefs.GetInt("IsAudioOn",1);
		GlobalGameData.IsMuteAudioBG = PlayerPrefs.GetInt("IsMuteAudioBG",0);
		
		RefreshAudioState();
		RefreshMusicState();
		
		// The whole listener goes silent only when both effects are off and music is muted; any
		// other mix leaves volume at 1.
		if(GlobalGameData.IsAudioOn == 0 && GlobalGameData.IsMuteAudioBG == 1)
		{
			AudioListener.volume = 0;
		}else{AudioListener.volume = 1;}
			
	}

	void Update()
	{
		
	}

	public void RefreshAudioState()
	{
		if(GlobalGameData.IsAudioOn == 1)
		{
			// Radio state 0 shows "on" and state 1 shows "off", for both buttons.
			AudioRadioBtn.SetState(0);
			
			// Every child of AudioParent is expected to carry an AudioSource.
			for(int i=0;i<AudioParent.GetChildCount();i++)
			{
				AudioSource audio=AudioParent.GetChild(i).GetComponent<AudioSource>();
				if(isSetActive)
				{
				audio.active=true;	
				}
				else{audio.volume=1;}
			}
		}
		else
		{
			AudioRadioBtn.SetState(1);
			
			for(int i=0;i<AudioParent.GetChildCount();i++)
			{
				AudioSource audio=AudioParent.GetChild(i).GetComponent<AudioSource>();
				if(isSetActive)
				{
				audio.active=false;	
				}
				else
				{
					audio.volume=0;
				}
			}
			
		}
	}

	public void RefreshMusicState()
	{
		if(GlobalGameData.IsMuteAudioBG == 1)
		{
			MusicRadioBtn.SetState(1);
			if(isSetActive==true)
			{
			BGMusic.active=false;	
			}
			else
			{
				BGMusic.volume=0;
			}
		}
		else
		{
			MusicRadioBtn.SetState(0);
			if(isSetActive==true)
			{
			BGMusic.active=true;	
			}
			else
			{
				BGMusic.volume=1;
			}
		}
	}
	
	void OnMusicBtn()
	{
		if(GlobalGameData.IsMuteAudioBG == 0)
		{
			GlobalGameData.IsMuteAudioBG = 1;
		}
		else
		{
			GlobalGameData.IsMuteAudioBG = 0;
		}
		
		PlayerPrefs.SetInt("IsMuteAudioBG",GlobalGameData.IsMuteAudioBG);
		RefreshMusicState();
		
		if(GlobalGameData.IsAudioOn == 0 && GlobalGameData.IsMuteAudioBG == 1)
		{
			AudioListener.volume = 0;
		}else{AudioListener.volume = 1;}
	}	
	
	void OnAudioBtn()
	{
		if(GlobalGameData.IsAudioOn == 0)
		{
			GlobalGameData.IsAudioOn = 1;
		}
		else
		{
			GlobalGameData.IsAudioOn = 0;
		}
		
		PlayerPrefs.SetInt("IsAudioOn",GlobalGameData.IsAudioOn);
		RefreshAudioState();
		
		if(GlobalGameData.IsAudioOn == 0 && GlobalGameData.IsMuteAudioBG == 1)
		{
			AudioListener.volume = 0;
		}else{AudioListener.volume = 1;}
	}
}
