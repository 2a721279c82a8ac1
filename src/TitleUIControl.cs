/*
 * Drives the title screen: Start sets the store-guide flag and fills the countdown badge. It then
 * either slides the title away into the store, when GlobalGameData.IsGoToStore is set, or runs
 * ReStart half a second later to bounce the title board, lines and top piece into place. Button
 * handlers swap between the title, profile and credit panels behind BlackMask fades, and leaving
 * for a game fades BlackMask in, shows the loading page, then loads the Game scene. Many methods
 * are iTween oncomplete callbacks on this GameObject, so the board bob and the light swing loop by
 * calling each other. The isShowingProfile and isShowingMoreGame flags and BlackMask's active
 * state gate input while a panel or fade is in progress.
 */
using System;
using UnityEngine;

public class TitleUIControl : MonoBehaviour
{
	private AudioManager theAudioManager;

	public GameObject BlackMask;

	/// <summary>
	/// Either "Store" or "Game"; GoToOtherScene returns early for "Store" because the store slides
	/// in within this scene instead of a scene being loaded.
	/// </summary>
	private string NextSceneName;

	public GameObject TitleBtns;

	public GameObject Title_Profile;

	public GameObject Title_Credit;

	/// <summary>
	/// Set while the profile or credit panel is open; it blocks the store, guide, profile, credit
	/// and more-games buttons until a back handler clears it.
	/// </summary>
	private bool isShowingProfile;

	public SpriteText TotalRun;

	public SpriteText OneTimeRun;

	public SpriteText TotalDestroy;

	public SpriteText OneTileDestroy;

	public SpriteText BestCombo;

	public GameObject GuideBtn;

	public GameObject GameStateBtn;

	public GameObject LineAll;

	public GameObject TitleBoard;

	public GameObject LightBPoint;

	public GameObject TitleCam;

	public GameObject StoreCam;

	public StoreMenuControl StoreControl;

	public GameObject Light1;

	public GameObject Light2;

	public ParticleEmitter Fire1;

	public ParticleEmitter Fire2;

	public ParticleEmitter FireTop;

	public GameObject VehicleLine;

	public GameObject TopThing;

	public GameObject LoadingPageText;

	public GameObject LoadingPage;

	public PackedSprite LeftDay;

	public SpriteText LeftDayText;

	public GameObject TitleAll;

	public UIRadioBtn AudioRadioBtn;

	public AudioListener CameraAudioLis;

	public UIButton ProfileBtn;

	public UIButton ProfileBackBtn;

	public UIButton CreditBtn;

	public UIButton CreditBackBtn;

	public GameObject AudioMusicParent;

	public GameObject MoreGameDlg;

	/// <summary>
	/// Checked together with isShowingProfile to ignore title buttons; OnMoreGameDlgHide clears it
	/// once the dialog has shrunk away.
	/// </summary>
	private bool isShowingMoreGame;

	private void Start()
	{
		Application.targetFrameRate = 60;
		// A missing StoreGuideOver key reads as 0, so the store guide stays on until a non-zero
		// value is stored.
		if (PlayerPrefs.GetInt("StoreGuideOver", 0) == 0)
		{
			GlobalGameData.IsStoreInGuide = true;
		}
		else
		{
			GlobalGameData.IsStoreInGuide = false;
		}
		// Prefers the AudioManager singleton and falls back to finding the scene object by name.
		if (theAudioManager == null)
		{
			if (AudioManager.Instance != null)
			{
				theAudioManager = AudioManager.Instance;
			}
			else
			{
				theAudioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
			}
		}
		DateTime now = DateTime.Now;
		DateTime to = new DateTime(2012, 12, 21);
		TimeSpan timeUntil = to.Subtract(now);
		// The cast truncates toward zero, so 1.9 days left shows 1, and 1.9 days past gives -1,
		// which the else branch flips to 1; any span under one day either way gives 0 and uses
		// animation 0.
		int days = (int)timeUntil.TotalDays;
		if (days >= 0)
		{
			LeftDay.PlayAnim(0);
			LeftDayText.Text = days.ToString();
		}
		else
		{
			LeftDay.PlayAnim(1);
			LeftDayText.Text = (-days).ToString();
		}
		// Arriving straight at the store: the title pieces are pulled up at once and the profile
		// and credit panels are hidden and reset to local z -2, skipping the intro sound and
		// ReStart.
		if (GlobalGameData.IsGoToStore)
		{
			NextSceneName = "Store";
			LaterDragLine();
			VehicleLine.SetActiveRecursively(true);
			StoreControl.Restart();
			Title_Profile.SetActiveRecursively(false);
			Title_Profile.transform.localPosition = new Vector3(0f, 0f, -2f);
			Title_Credit.SetActiveRecursively(false);
			Title_Credit.transform.localPosition = new Vector3(0f, 0f, -2f);
		}
		else
		{
			theAudioManager.PlaySound("TitleBegin");
			// ReStart runs 0.5 s after the opening sound starts.
			Invoke("ReStart", 0.5f);
		}
	}

	/// <summary>
	/// Rebuilds the title view: shows TitleAll, hides the guide button until IsGuidePass is
	/// non-zero, fades TitleBtns in, fills the stats from PlayerPrefs and starts the drop-in
	/// animations.
	/// </summary>
	public void ReStart()
	{
		ElsaNoAdCtr.isTitlePage = true;
		if (theAudioManager == null)
		{
			theAudioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
		}
		theAudioManager.PlaySound("LianTiao");
		TitleAll.SetActiveRecursively(true);
		if (PlayerPrefs.GetInt("IsGuidePass", 0) == 0)
		{
			GuideBtn.SetActiveRecursively(false);
		}
		iTween.ColorTo(TitleBtns, iTween.Hash("a", 1, "time", 1f, "delay", 0.5f));
		// Distances are stored as floats and shown times ten, truncated, so 12.37 is shown as 123.
		TotalRun.Text = ((int)(PlayerPrefs.GetFloat("TotalRunDistance", 0f) * 10f)).ToString();
		OneTimeRun.Text = ((int)(PlayerPrefs.GetFloat("BestRunDistance", 0f) * 10f)).ToString();
		TotalDestroy.Text = PlayerPrefs.GetInt("TotalHitCar").ToString();
		OneTileDestroy.Text = PlayerPrefs.GetInt("BestHitCarCount").ToString();
		BestCombo.Text = PlayerPrefs.GetInt("BestCombo").ToString();
		Title_Profile.SetActiveRecursively(false);
		Title_Profile.transform.localPosition = new Vector3(0f, 0f, -2f);
		Title_Credit.SetActiveRecursively(false);
		Title_Credit.transform.localPosition = new Vector3(0f, 0f, -2f);
		LaterDropLine();
	}

	/// <summary>
	/// Plays the title arriving: the audio controls slide in from x -50 after a 1 s delay, lights
	/// and fires switch on, and the board, lines, store panel (to y -260) and top piece bounce to
	/// their resting heights. The board's and light's completion callbacks start their endless
	/// loops.
	/// </summary>
	private void LaterDropLine()
	{
		iTween.MoveFrom(AudioMusicParent, iTween.Hash("x", -50, "islocal", true));
		iTween.MoveTo(AudioMusicParent, iTween.Hash("x", 0, "islocal", true, "time", 0.5f, "delay", 1f));
		Light1.SetActiveRecursively(true);
		Light2.SetActiveRecursively(true);
		Fire1.emit = true;
		Fire2.emit = true;
		FireTop.emit = true;
		iTween.MoveTo(TitleBoard, iTween.Hash("y", 0, "islocal", true, "time", 1.6f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "OnTitleBoardDropped", "oncompletetarget", base.gameObject));
		iTween.MoveTo(LineAll, iTween.Hash("y", 0, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce));
		iTween.RotateTo(LightBPoint, iTween.Hash("z", 30, "time", 1, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnLightBUp", "oncompletetarget", base.gameObject));
		iTween.MoveTo(StoreControl.gameObject, iTween.Hash("y", -260, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce));
		iTween.MoveTo(TopThing, iTween.Hash("y", 0, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce));
		// PlayTitleBeginSound stops the sound ReStart started and plays the page-end sound.
		Invoke("PlayTitleBeginSound", 0.5f);
	}

	private void PlayTitleBeginSound()
	{
		theAudioManager.StopSound("LianTiao");
		theAudioManager.PlaySound("ChangePageEnd");
	}

	/// <summary>
	/// Reverse of LaterDropLine: lights and fires go off, the title pieces rise to y 330 and the
	/// store panel drops to y 0. Stopping TitleBoard's tweens first cancels the bobbing loop, so
	/// its callback chain cannot pull the board back down.
	/// </summary>
	private void LaterDragLine()
	{
		Light1.SetActiveRecursively(false);
		Light2.SetActiveRecursively(false);
		Fire1.emit = false;
		Fire2.emit = false;
		FireTop.emit = false;
		iTween.Stop(TitleBoard);
		// When the rise finishes, OnTitleMoveUp deactivates TitleAll.
		iTween.MoveTo(TitleBoard, iTween.Hash("y", 330, "islocal", true, "time", 1.6f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "OnTitleMoveUp", "oncompletetarget", base.gameObject));
		iTween.MoveTo(LineAll, iTween.Hash("y", 330, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce));
		// OnStoreMoveDone tells the store panel that its slide has finished.
		iTween.MoveTo(StoreControl.gameObject, iTween.Hash("y", 0, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "OnStoreMoveDone", "oncompletetarget", base.gameObject));
		iTween.MoveTo(TopThing, iTween.Hash("y", 330, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce));
	}

	private void OnStoreMoveDone()
	{
		StoreControl.SetMovingDone();
	}

	private void OnTitleMoveUp()
	{
		TitleAll.SetActiveRecursively(false);
	}

	/// <summary>
	/// After the bounce lands at y 0, the board bobs between y 4 and y -4, each 1.6 s leg starting
	/// the other; only iTween.Stop on TitleBoard ends it.
	/// </summary>
	private void OnTitleBoardDropped()
	{
		iTween.MoveTo(TitleBoard, iTween.Hash("y", 4, "islocal", true, "time", 1.6f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnTitleBoardDown", "oncompletetarget", base.gameObject));
	}

	private void OnTitleBoardDown()
	{
		iTween.MoveTo(TitleBoard, iTween.Hash("y", -4, "islocal", true, "time", 1.6f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnTitleBoardUp", "oncompletetarget", base.gameObject));
	}

	private void OnTitleBoardUp()
	{
		iTween.MoveTo(TitleBoard, iTween.Hash("y", 4, "islocal", true, "time", 1.6f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnTitleBoardDown", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// The light swings between z 30 and z -10 in 2 s legs, alternating with OnLightBDown without
	/// end.
	/// </summary>
	private void OnLightBUp()
	{
		iTween.RotateTo(LightBPoint, iTween.Hash("z", -10, "time", 2, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnLightBDown", "oncompletetarget", base.gameObject));
	}

	private void OnLightBDown()
	{
		iTween.RotateTo(LightBPoint, iTween.Hash("z", 30, "time", 2, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "OnLightBUp", "oncompletetarget", base.gameObject));
	}

	private void OnMaskHide()
	{
		BlackMask.SetActiveRecursively(false);
	}

	private void OnTitlePlay()
	{
	}

	/// <summary>
	/// Ignored while a panel is open. Before the guide has been passed, this button starts the
	/// guided run instead, with car type Car7 and UsingCar 0, and loads the Game scene; afterwards
	/// it slides the store in within this scene.
	/// </summary>
	private void OnTitleStore()
	{
		if (isShowingProfile || isShowingMoreGame)
		{
			return;
		}
		if (PlayerPrefs.GetInt("IsGuidePass", 0) == 0)
		{
			GlobalGameData.CurrentCarType = CarType.Car7;
			PlayerPrefs.SetInt("UsingCar", 0);
			GlobalGameData.IsInGuide = true;
			GlobalGameData.GuideCarStep = 0;
			NextSceneName = "Game";
		}
		else
		{
			NextSceneName = "Store";
			LaterDragLine();
			VehicleLine.SetActiveRecursively(true);
			StoreControl.Restart();
		}
		GoToOtherScene();
	}

	/// <summary>
	/// Fades BlackMask from alpha 0 to 1 over 0.5 s, and LaterLoadGame continues the chain when the
	/// fade completes.
	/// </summary>
	private void GoToOtherScene()
	{
		if (NextSceneName == "Store")
		{
			return;
		}
		BlackMask.SetActiveRecursively(true);
		iTween.ColorFrom(BlackMask, iTween.Hash("a", 0));
		iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "LaterLoadGame", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Fades the loading page in over 0.5 s and loads the Game scene after the same delay, so the
	/// level loads behind the finished page.
	/// </summary>
	private void LaterLoadGame()
	{
		LoadingPageText.SetActiveRecursively(true);
		LoadingPage.SetActiveRecursively(true);
		iTween.ColorFrom(LoadingPage, iTween.Hash("a", 0));
		iTween.ColorTo(LoadingPage, iTween.Hash("a", 1, "time", 0.5f));
		Invoke("LaterRealLoadGame", 0.5f);
	}

	private void LaterRealLoadGame()
	{
		Application.LoadLevel("Game");
	}

	/// <summary>
	/// Also ignored while BlackMask is active, so it cannot start during another fade. The mask
	/// snaps to opaque and fades out over 0.5 s, with OnMaskHide deactivating it, while the title
	/// is swapped for the profile panel underneath.
	/// </summary>
	private void OnTitleProfile()
	{
		if (isShowingProfile || isShowingMoreGame || BlackMask.active)
		{
			return;
		}
		isShowingProfile = true;
		// Stopping earlier tweens on the mask keeps an old fade from fighting the new one.
		iTween.Stop(BlackMask);
		BlackMask.SetActiveRecursively(true);
		iTween.ColorFrom(BlackMask, iTween.Hash("a", 1));
		iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnMaskHide", "oncompletetarget", base.gameObject));
		TitleAll.SetActiveRecursively(false);
		Title_Profile.SetActiveRecursively(true);
		ProfileBackBtn.SetState(0);
	}

	/// <summary>
	/// Same panel swap as OnTitleProfile but for the credit panel, sharing the isShowingProfile
	/// flag and without the BlackMask check. When GlobalGameData.IsInDebug is set, it also deletes
	/// all PlayerPrefs.
	/// </summary>
	private void OnTitleCredit()
	{
		if (!isShowingProfile && !isShowingMoreGame)
		{
			if (GlobalGameData.IsInDebug)
			{
				PlayerPrefs.DeleteAll();
			}
			isShowingProfile = true;
			iTween.Stop(BlackMask);
			BlackMask.SetActiveRecursively(true);
			iTween.ColorFrom(BlackMask, iTween.Hash("a", 1));
			iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnMaskHide", "oncompletetarget", base.gameObject));
			TitleAll.SetActiveRecursively(false);
			Title_Credit.SetActiveRecursively(true);
			CreditBackBtn.SetState(0);
		}
	}

	/// <summary>
	/// Acts only after the opening fade has finished and OnMaskHide has deactivated BlackMask. It
	/// restores the title, resets the profile button and runs a quicker 0.2 s fade from black. The
	/// guide button is hidden again because reactivating TitleAll recursively turns it back on.
	/// </summary>
	public void OnProfileBack()
	{
		if (!BlackMask.active)
		{
			isShowingProfile = false;
			Title_Profile.SetActiveRecursively(false);
			TitleAll.SetActiveRecursively(true);
			ProfileBtn.SetState(0);
			iTween.Stop(BlackMask);
			BlackMask.SetActiveRecursively(true);
			iTween.ColorFrom(BlackMask, iTween.Hash("a", 1));
			iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.2f, "oncomplete", "OnMaskHide", "oncompletetarget", base.gameObject));
			if (PlayerPrefs.GetInt("IsGuidePass", 0) == 0)
			{
				GuideBtn.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Mirror of OnProfileBack for the credit panel; it clears the same isShowingProfile flag.
	/// </summary>
	public void OnCreditBack()
	{
		if (!BlackMask.active)
		{
			isShowingProfile = false;
			Title_Credit.SetActiveRecursively(false);
			TitleAll.SetActiveRecursively(true);
			CreditBtn.SetState(0);
			iTween.Stop(BlackMask);
			BlackMask.SetActiveRecursively(true);
			iTween.ColorFrom(BlackMask, iTween.Hash("a", 1));
			iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.2f, "oncomplete", "OnMaskHide", "oncompletetarget", base.gameObject));
			if (PlayerPrefs.GetInt("IsGuidePass", 0) == 0)
			{
				GuideBtn.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Uses the same guide setup as a first store press, then fades to black and loads the Game
	/// scene through LaterLoadGame.
	/// </summary>
	private void OnTitleGuide()
	{
		if (isShowingProfile || isShowingMoreGame)
		{
			return;
		}
		GlobalGameData.CurrentCarType = CarType.Car7;
		PlayerPrefs.SetInt("UsingCar", 0);
		GlobalGameData.IsInGuide = true;
		GlobalGameData.GuideCarStep = 0;
		BlackMask.SetActiveRecursively(true);
		iTween.ColorFrom(BlackMask, iTween.Hash("a", 0));
		iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "LaterLoadGame", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Refreshes the best scores from PlayerPrefs and reports each to its leaderboard, with
	/// distance times ten and truncated to match the title display. It then opens the all-time
	/// leaderboard view.
	/// </summary>
	private void OnGameCenter()
	{
		print("Show GameCenter");
		GlobalGameData.BestRunDistance = PlayerPrefs.GetFloat("BestRunDistance", 0f);
		GlobalGameData.BestCombo = PlayerPrefs.GetInt("BestCombo", 0);
		GlobalGameData.BestHitCarCount = PlayerPrefs.GetInt("BestHitCarCount", 0);
		GameCenterBinding.reportScore((int)(GlobalGameData.BestRunDistance * 10f), GlobalGameData.LBID_BestRunDistance);
		GameCenterBinding.reportScore(GlobalGameData.BestCombo, GlobalGameData.LBID_BestCombo);
		GameCenterBinding.reportScore(GlobalGameData.BestHitCarCount, GlobalGameData.LBID_BestHitCarCount);
		GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
	}

	/// <summary>
	/// Opens an external page only when no panel is open; the dialog flags are left unchanged.
	/// </summary>
	private void OnTitleMoreGame()
	{
		if (!isShowingProfile && !isShowingMoreGame)
		{
			Application.OpenURL("http://www.studio.example/mobile/Links/list/46.html");
		}
	}

	/// <summary>
	/// Each more-games choice opens its link, then closes the dialog the same way OnMoreGameClose
	/// does.
	/// </summary>
	private void OnMoreGameNinjaMustDie()
	{
		Application.OpenURL(GlobalGameData.URL_NinjaMustDie);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", base.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f));
	}

	private void OnMoreGameNinjaEye()
	{
		Application.OpenURL(GlobalGameData.URL_NinjaEye);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", base.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f));
	}

	private void OnMoreGameHungryBirds()
	{
		Application.OpenURL(GlobalGameData.URL_HungryBirds);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", base.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f));
	}

	private void OnMoreGameSanta()
	{
		Application.OpenURL(GlobalGameData.URL_Santa);
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", base.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f));
	}

	/// <summary>
	/// Shrinks the dialog to zero scale while moving it to y -85 over 0.5 s; OnMoreGameDlgHide then
	/// deactivates it and clears isShowingMoreGame.
	/// </summary>
	private void OnMoreGameClose()
	{
		iTween.ScaleTo(MoreGameDlg, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncomplete", "OnMoreGameDlgHide", "oncompletetarget", base.gameObject));
		iTween.MoveTo(MoreGameDlg, iTween.Hash("y", -85, "time", 0.5f));
	}

	private void OnMoreGameDlgHide()
	{
		MoreGameDlg.SetActiveRecursively(false);
		isShowingMoreGame = false;
	}
}
