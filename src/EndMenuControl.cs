/*
 * Runs the results screen shown after a run. Each time the object is enabled it counts a death. It
 * then raises the rating prompt, raises the extra-games dialog, or shows distances and coins and
 * uses Invoke to schedule the coin count-up, the task check and the button reveal. Both dialogs
 * call OnEnable again when dismissed, so the sequence restarts from the top. ButtonReady gates the
 * Again, menu and store handlers; each of these fades BlackMask to opaque and loads the scene in
 * NextLoad when that fade completes, while fading the listener volume to zero.
 */
using UnityEngine;
using System;

public class EndMenuControl : MonoBehaviour
{
	/// <summary>
	/// Full-screen mask; its renderer is switched on before each alpha tween and off again by
	/// OnMaskHide once it has faded to clear.
	/// </summary>
	public GameObject BlackMask;
	
	public SpriteText CurDistanceText;
	public SpriteText BestDistanceText;
	
	public CoinTextChange TotalCoinText;
	public CoinTextChange ThisTimeCoinText;
	public GameObject AddCoin;
	public GameObject StoreHint;
	public TaskManager TaskMan;
	
	/// <summary>
	/// False from OnEnable until SetButtonReady runs; the play-again, main-menu and store handlers
	/// ignore input while it is false.
	/// </summary>
	private bool ButtonReady;
	public GameObject AgainBtn;
	public GameObject ShopBtn;
	public GameObject HideTaskMask;
	
	public GameObject PromptRateDlg;
	
	public GameObject AudioBG;
	
	public GameObject[] LoadingPages;
	public GameObject LoadingText;
	
	public GameObject MoreGameDlg;
	/// <summary>
	/// Set while the extra-games dialog is up, so the OnEnable re-run from OnMoreGameDlgHide does
	/// not open it a second time.
	/// </summary>
	private bool isShowingMoreGame = false;
	
	private int CurTaskIndex;
	private int TaskRewardsCoin;
	/// <summary>
	/// TotalCoin snapshot taken in CheckTask; ShowTaskAddCoin and UpdateTaskCoinText show any later
	/// gain as the difference from it.
	/// </summary>
	private int TaskBeforeCoin;
	
	void Start ()
	{
		
	}
	
	void OnRateYes()
	{
		// Opens the app's store page, then closes the prompt the same way declining does.
		Application.OpenURL ("market://details?id=com.example.carcraft2012");
		
		HideRate();
	}
	
	void OnRateNo()
	{
		HideRate();
	}
	
	void HideRate()
	{
		// Slides the prompt off-screen; OnRateHide deactivates it once the 1 s move completes.
		iTween.MoveTo(PromptRateDlg, iTween.Hash("y", -200, "time", 1, "oncomplete", "OnRateHide", "oncompletetarget", this.gameObject));
		GlobalGameData.IsToShowPromptRating = false;
		// OnEnable, called next, adds one to DeadTime, so this decrement keeps the re-entry from
		// counting as another death; clearing the flag first makes that re-entry skip the prompt.
		GlobalGameData.DeadTime --;
		OnEnable();
	}
	
	void OnRateHide()
	{
		PromptRateDlg.SetActiveRecursively(false);
	}
	
    /// <summary>
    /// Scene name set by the navigation handlers and read by OnMaskShowAndLoad when the mask fade
    /// finishes.
    /// </summary>
    private string NextLoad;
	
	void OnEnable ()
	{
		// Counts openings of this screen; the extra-games check below matches the exact counts 3,
		// 8 and 15.
		GlobalGameData.DeadTime ++;

		// While the rating prompt is pending nothing else is set up, and the navigation handlers
		// return early on the same flag.
		if(GlobalGameData.IsToShowPromptRating)
		{
			BlackMask.renderer.enabled = true;
			PromptRateDlg.SetActiveRecursively(true);
			iTween.MoveTo(PromptRateDlg, iTween.Hash("y", 0, "time", 1));
			return;
		}

		if(!GlobalGameData.IsEnglishVersion && !isShowingMoreGame)
		{
			if(GlobalGameData.DeadTime == 3 || GlobalGameData.DeadTime == 8 || GlobalGameData.DeadTime == 15)
			{
				SDK.HideMoGoAD ();
				// UsAdShowTime is a saved budget that starts at 3 and drops by one per showing, so
				// the dialog appears at most three times across sessions; at 0 the normal results
				// follow.
				int tempCount = PlayerPrefs.GetInt("UsAdShowTime", 3);
				if(tempCount > 0)
				{
					tempCount --;
					PlayerPrefs.SetInt("UsAdShowTime", tempCount);
					
					BlackMask.renderer.enabled = true;
					
					ShowMoreGame();
					return;
				}
			}
		}
		
		
		
		TaskMan.gameObject.SetActiveRecursively(true);
		iTween.MoveTo(TaskMan.gameObject, iTween.Hash("y", 0, "time", 0.1f));
		
		BlackMask.renderer.enabled = true;
		iTween.ColorTo (BlackMask, iTween.Hash ("a", 0, "time", 1, "oncomplete", "OnMaskHide", "oncompletetarget", this.gameObject));

		print (GlobalGameData.CurrentRunDistance + ":" + GlobalGameData.BestRunDistance);
		// Distance is shown multiplied by ten and truncated, e.g. 12.34 becomes 123.
		CurDistanceText.Text = ((int) (GlobalGameData.CurrentRunDistance * 10)).ToString ();
		BestDistanceText.Text = ((int) (GlobalGameData.BestRunDistance * 10)).ToString ();
		
		// TotalCoin is reloaded from PlayerPrefs; subtracting ThisTimeCoin shows the pre-run
		// total, e.g. 2000 saved with 300 earned shows 1700 and 300 until SetCoinText runs.
		GlobalGameData.TotalCoin = PlayerPrefs.GetInt ("TotalCoin", 0);
		
		TotalCoinText.GetComponent<SpriteText>().Text = (GlobalGameData.TotalCoin - GlobalGameData.ThisTimeCoin).ToString();
		ThisTimeCoinText.GetComponent<SpriteText>().Text = GlobalGameData.ThisTimeCoin.ToString();
		
		if(GlobalGameData.TotalCoin >= 500)
		{
			StoreHint.SetActiveRecursively(true);
		}
		else
		{
			StoreHint.SetActiveRecursively(false);
		}
		
		// Timeline after enable: coin slide-in at 0.5 s, count-up at 1 s, task check at TaskTime
		// minus one second.
		Invoke("ShowAddCoin", 0.5f);
		Invoke("SetCoinText", 1f);
		
		float TaskTime = 0;
		// Bigger hauls get more time before the task check, e.g. 1500 coins gives TaskTime 2.8 and
		// CheckTask at 1.8 s.
		if(GlobalGameData.ThisTimeCoin > 10000)
		{
			TaskTime = 3;
		}
		else if(GlobalGameData.ThisTimeCoin > 1000)
		{
			TaskTime = 2.8f;
		}
		else
		{
			TaskTime = 2.5f;
		}
		Invoke("CheckTask", TaskTime - 1);
		
		// Buttons are hidden and locked here, and they come back only through SetButtonReady,
		// called directly from CheckTask or after its delay.
		ButtonReady = false;
		
		AgainBtn.renderer.enabled = false;
		AgainBtn.active = false;
		ShopBtn.renderer.enabled = false;
		ShopBtn.active = false;
		
		AudioFadeOutHalf();
	}
	
	void CheckTask()
	{
		TaskRewardsCoin = 0;
		
		// A positive return is treated as the length of a task presentation, and the mask, coin
		// updates and button reveal are all delayed past it.
		float time = TaskMan.CheckTask();
		if(time > 0)
		{
			HideTaskMask.SetActiveRecursively(true);
			HideTaskMask.transform.localPosition = new Vector3(0, 0, -3);
			
			// The mask starts fully transparent and fades to 0.7 alpha over 0.3 s.
			iTween.ColorFrom(HideTaskMask, iTween.Hash("a", 0f));
			iTween.ColorTo(HideTaskMask, iTween.Hash("a", 0.7f, "time", 0.3f));
			
			ThisTimeCoinText.GetComponent<SpriteText>().Text = TaskRewardsCoin.ToString();
			
			TaskBeforeCoin = GlobalGameData.TotalCoin;
			// With time = 2, the task coins appear at 2.5 s, their count-up starts at 3.5 s and
			// the buttons return at 2.5 s.
			float showDelay = 0.5f + time;
			Invoke("ShowTaskAddCoin", showDelay);
			
			float updateDelay = 1.5f + time;
			Invoke("UpdateTaskCoinText", updateDelay);
				
			float buttonDelay = 0.5f + time;
			Invoke("SetButtonReady", buttonDelay);
		}
		else
		{
			SetButtonReady();
		}
	}
	
	void SetButtonReady()
	{
		// The interstitial is requested only while IsADShowed is false; setting it here prevents
		// repeats on later visits for as long as it stays set.
		if(!GlobalGameData.IsADShowed)
		{
			SDK.ShowInterstitial();
			GlobalGameData.IsADShowed = true;
		}
		
		HideTaskMask.SetActiveRecursively(false);
		
		// While a car is being tried, the Again button stays hidden and only the shop button is
		// offered.
		if(GlobalGameData.IsTryingCar)
		{
			AgainBtn.SetActiveRecursively(false);
		}
		else
		{
			AgainBtn.renderer.enabled = true;
			AgainBtn.active = true;
			
			float AgainY = AgainBtn.transform.position.y;
			// MoveFrom puts the button 10 units above its resting y, and MoveTo brings it back
			// over 1 s while it fades from alpha 0 to 1.
			iTween.MoveFrom(AgainBtn, iTween.Hash("y", AgainY + 10));
			iTween.MoveTo(AgainBtn, iTween.Hash("y", AgainY, "time", 1));
			iTween.ColorFrom(AgainBtn, iTween.Hash("a", 0));
			iTween.ColorTo(AgainBtn, iTween.Hash("a", 1, "time", 1));
		}

		
		ShopBtn.renderer.enabled = true;
		ShopBtn.active = true;
		
		// Input is accepted from this point, while the buttons are still animating in.
		ButtonReady = true;
		
		float ShopY = ShopBtn.transform.position.y;
		iTween.MoveFrom(ShopBtn, iTween.Hash("y", ShopY + 10));
		iTween.MoveTo(ShopBtn, iTween.Hash("y", ShopY, "time", 1));
		iTween.ColorFrom(ShopBtn, iTween.Hash("a", 0));
		iTween.ColorTo(ShopBtn, iTween.Hash("a", 1, "time", 1));
	}
	
	void ShowAddCoin()
	{
		// Repeats OnEnable's refresh half a second later, rereading TotalCoin from PlayerPrefs.
		print (GlobalGameData.CurrentRunDistance + ":" + GlobalGameData.BestRunDistance);
		CurDistanceText.Text = ((int) (GlobalGameData.CurrentRunDistance * 10)).ToString ();
		BestDistanceText.Text = ((int) (GlobalGameData.BestRunDistance * 10)).ToString ();
		
		GlobalGameData.TotalCoin = PlayerPrefs.GetInt ("TotalCoin", 0);
		
		TotalCoinText.GetComponent<SpriteText>().Text = (GlobalGameData.TotalCoin - GlobalGameData.ThisTimeCoin).ToString();
		ThisTimeCoinText.GetComponent<SpriteText>().Text = GlobalGameData.ThisTimeCoin.ToString();
		
		
		
		// The total label moves to local y 8 and the AddCoin marker slides to local x 0, but only
		// when something was earned.
		if(GlobalGameData.ThisTimeCoin > 0 || TaskRewardsCoin > 0)
		{
			iTween.MoveTo(TotalCoinText.gameObject, iTween.Hash("y", 8, "islocal", true, "time", 0.5f));
			iTween.MoveTo(AddCoin, iTween.Hash("x", 0, "islocal", true, "time", 0.5f));
		}
	}
	
	void SetCoinText()
	{
		if(GlobalGameData.ThisTimeCoin > 0)
		{
			// The total label counts from the pre-run total to the current total, and the run
			// label from the run haul to 0, with HideWhenDone given 0.2.
			TotalCoinText.SetUpCount(GlobalGameData.TotalCoin - GlobalGameData.ThisTimeCoin, GlobalGameData.TotalCoin);
			ThisTimeCoinText.SetUpCount(GlobalGameData.ThisTimeCoin, 0);
			ThisTimeCoinText.HideWhenDone(0.2f);
		}
		else if(TaskRewardsCoin > 0)
		{
			TotalCoinText.SetUpCount(GlobalGameData.TotalCoin - TaskRewardsCoin, GlobalGameData.TotalCoin);
			ThisTimeCoinText.SetUpCount(TaskRewardsCoin, 0);
			ThisTimeCoinText.HideWhenDone(0.2f);
		}
	}

	void ShowTaskAddCoin()
	{
		if(GlobalGameData.TotalCoin - TaskBeforeCoin > 0)
		{
			// Replaces the run figure with the coins gained since the CheckTask snapshot, e.g.
			// 2300 now against 2000 before shows 300.
			ThisTimeCoinText.mSpriteText.Text = (GlobalGameData.TotalCoin - TaskBeforeCoin).ToString();
			
			iTween.MoveTo(TotalCoinText.gameObject, iTween.Hash("y", 8, "islocal", true, "time", 0.5f));
			iTween.MoveTo(AddCoin, iTween.Hash("x", 0, "islocal", true, "time", 0.5f));
		}
	}
	
	void UpdateTaskCoinText()
	{
		if(GlobalGameData.TotalCoin - TaskBeforeCoin > 0)
		{
			ThisTimeCoinText.SetUpCount(GlobalGameData.TotalCoin - TaskBeforeCoin, 0);
			ThisTimeCoinText.HideWhenDone(0.2f);
			// The total counts from the snapshot to the current total, matching the gain counted
			// down beside it.
			TotalCoinText.SetUpCount(TaskBeforeCoin, GlobalGameData.TotalCoin); 
		}
	}
	
	
	void OnMaskHide()
	{
		BlackMask.renderer.enabled = false;
	}
	
	void Update ()
	{
		
	}
	
	void OnMaskShowAndLoad()
	{
		// Store loads also show one random loading page; Random.Range's integer upper bound is
		// exclusive, so any index of a non-empty LoadingPages can be picked.
		if(NextLoad == "Store")
		{
			SDK.HideMoGoAD ();
			LoadingPages[UnityEngine.Random.Range(0, LoadingPages.Length)].SetActiveRecursively(true);
			LoadingText.SetActiveRecursively(true);
		}
		
		Application.LoadLevel (NextLoad);
	}
	
	void OnPlayAgain ()
	{
		// Navigation is blocked while the rating prompt is pending or before SetButtonReady has
		// run.
		if(GlobalGameData.IsToShowPromptRating)
			return;
		
		
        if (!ButtonReady)
        {
            return;
        }

        AudioManager.Instance.PlaySound("ButtonClick");

        NextLoad = "Game";

        BlackMask.renderer.enabled = true;
        // The scene loads only from this tween's completion callback, so the 1 s fade to black
        // finishes first, after the 0.8 s volume fade started below.
        iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 1, "oncomplete", "OnMaskShowAndLoad", "oncompletetarget", this.gameObject));

        AudioFadeOut();
	}

	void OnMainMenu ()
	{
		if(GlobalGameData.IsToShowPromptRating)
			return;
		
        if (!ButtonReady)
        {
            return;
        }

        AudioManager.Instance.PlaySound("ButtonClick");

        // Main menu and store both load the Store scene; only IsGoToStore tells them apart.
        GlobalGameData.IsGoToStore = false;
        NextLoad = "Store";

        BlackMask.renderer.enabled = true;
        iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 1, "oncomplete", "OnMaskShowAndLoad", "oncompletetarget", this.gameObject));

        AudioFadeOut();
	}
	
	void OnGameCenter()
	{
        AudioManager.Instance.PlaySound("ButtonClick");

        // Best scores are reread from PlayerPrefs before reporting, and distance is sent in the
        // same times-ten scale as the label; this handler is not gated by ButtonReady.
        GlobalGameData.BestRunDistance = PlayerPrefs.GetFloat("BestRunDistance", 0.0F);
        GlobalGameData.BestCombo = PlayerPrefs.GetInt("BestCombo", 0);
        GlobalGameData.BestHitCarCount = PlayerPrefs.GetInt("BestHitCarCount", 0);

        GameCenterBinding.reportScore((int)(GlobalGameData.BestRunDistance * 10), GlobalGameData.LBID_BestRunDistance);
        GameCenterBinding.reportScore(GlobalGameData.BestCombo, GlobalGameData.LBID_BestCombo);
        GameCenterBinding.reportScore(GlobalGameData.BestHitCarCount, GlobalGameData.LBID_BestHitCarCount);

        GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
	}
	
	public void OnStore()
    {
        if (GlobalGameData.IsToShowPromptRating)
            return;
		
        if (!ButtonReady)
        {
            return;
        }

        AudioManager.Instance.PlaySound("ButtonClick");

        GlobalGameData.IsGoToStore = true;
        NextLoad = "Store";

        BlackMask.renderer.enabled = true;
        iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 1, "oncomplete", "OnMaskShowAndLoad", "oncompletetarget", this.gameObject));

        AudioFadeOut();
    }

	void OnResetTasks()
    {
        // Removes the CurTask and CurTaskState keys for slots 1 to 3.
        PlayerPrefs.DeleteKey("CurTask1");
        PlayerPrefs.DeleteKey("CurTask2");
        PlayerPrefs.DeleteKey("CurTask3");
		
        PlayerPrefs.DeleteKey("CurTaskState1");
        PlayerPrefs.DeleteKey("CurTaskState2");
        PlayerPrefs.DeleteKey("CurTaskState3");
    }
	
	void AudioFadeOutHalf()
    {
        // Only moves AudioBG to local y 3 over 0.5 s; any effect on sound depends on that object.
        iTween.MoveTo(AudioBG, iTween.Hash("y", 3, "islocal", true, "time", 0.5f));
    }
	
	void AudioFadeOut()
    {
        // Skipped when the listener is already silent; otherwise the volume goes to 0 over 0.8 s,
        // with OnVolumeFadeOut applying each step.
        if (AudioListener.volume > 0.0f)
        {
            iTween.ValueTo(this.gameObject, iTween.Hash("from", AudioListener.volume,
                                                          "to", 0,
                                                          "time", 0.8f,
                                                          "onupdate", "OnVolumeFadeOut",
                                                          "onupdatetarget", this.gameObject));
        }
    }

    void OnVolumeFadeOut(float newV)
    {
        AudioListener.volume = newV;
    }
	
	void ShowMoreGame()
	{
		isShowingMoreGame = true;
		MoreGameDlg.SetActiveRecursively(true);
		// The dialog grows from zero scale to full with an overshooting ease while moving to y 0.
		iTween.ScaleFrom(MoreGameDlg, iTween.Hash("x", 0, "y", 0));
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 1, "y", 1, "easetype", iTween.EaseType.easeOutBack, "time", 0.5f ));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", 0, "time", 0.5f ));
	}
	
	void OnMoreGameNinjaMustDie()
	{
		// Each promoted-game button opens its URL, then closes the dialog exactly as the close
		// button does.
		Application.OpenURL(GlobalGameData.URL_NinjaMustDie);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", this.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f ));
	}
	
	void OnMoreGameNinjaEye()
	{
		Application.OpenURL(GlobalGameData.URL_NinjaEye);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", this.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f ));
	}
	
	void OnMoreGameHungryBirds()
	{
		Application.OpenURL(GlobalGameData.URL_HungryBirds);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", this.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f ));
	}
	
	void OnMoreGameSanta()
	{
		Application.OpenURL(GlobalGameData.URL_Santa);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", this.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f ));
	}

	void OnMoreGameClose()
	{
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", this.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f ));
	}

	void OnMoreGameDlgHide()
	{
		MoreGameDlg.SetActiveRecursively(false);
		// Same re-entry as HideRate: the decrement offsets OnEnable's increment, and
		// isShowingMoreGame is cleared only after OnEnable so this pass cannot reopen the dialog.
		GlobalGameData.DeadTime --;
		
		OnEnable();
		isShowingMoreGame = false;
		
	}
}
