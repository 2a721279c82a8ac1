/*
 * Keeps the music toggle invisible until 0.2 s after Awake, then sets its radio state from the
 * saved IsMuteAudioBG flag (1 selects state 1, anything else state 0) and shows it.
 */
using UnityEngine;

public class MusicBtnInit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        renderer.enabled = false;
    }
	
	void Awake ()
    {
        Invoke("LaterSetState", 0.2f);
	}

    void LaterSetState()
    {
        UIRadioBtn theBtn = GetComponent<UIRadioBtn>();
        GlobalGameData.IsMuteAudioBG = PlayerPrefs.GetInt("IsMuteAudioBG", 0);
        if (GlobalGameData.IsMuteAudioBG == 1)
        {
            theBtn.SetState(1);
        }
        else
        {
            theBtn.SetState(0);
        }

        renderer.enabled = true;
    }
}
