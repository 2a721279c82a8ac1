/*
 * Drives the in-game HUD and menus: combo display, a coin bonus at each distance step, timed task
 * checks, the revive dialog, pause, resume, quit and restart, dash items and the sensitivity
 * setting. Time.timeScale doubles as state: 1 is running, 0.25 marks a pause in progress, and 0 is
 * a dialog or a full pause. Many private methods are reached by name through Invoke or iTween
 * "oncomplete" and "onupdate" hashes, so renaming them breaks those callbacks silently. Item
 * counts and settings are written back to PlayerPrefs as soon as they change.
 */
using UnityEngine;

public class GameUIManager : MonoBehaviour {
	
	public GameObject OpenExplosion;
	public GameObject OpenYunshi;

	public GameObject AskRecoverDialog;
	public SpriteText RecoverCount;
	
	public GameObject BlackMask;
	public GameObject ResumeDlg;
	public TaskManager TaskMan;
	
	public SpriteText ComboCount;
	public GameObject Combo;
	
	public float ComboTextPos = 55f;
	public GameObject ComboText;
	public ComboLineControl ComboLine;
	
	private float CheckTaskTimer;
	public Task CompleteTaskShow;
	
	public GameObject DistanceAddCoin;
	public SpriteText DistanceAddCoinText;
	
	/// <summary>
	/// Next distance threshold in tenths of run distance; it starts at AddCoinDistanceUnit and
	/// grows by it after each bonus.
	/// </summary>
	private int CurAddCoinDistance;
	public int AddCoinDistanceUnit = 200;
	
	public GameObject HPObject;
	public GameObject MPObject;
	
	public GameObject LastCarSkillLeftBtn;
	public GameObject LastCarSkillRightBtn;
	
	public GameObject DashCount;
	public GameObject MegaDashCount;
	public GameObject DistanceObj;
	public GameObject CurCoinShow;
	public GameObject CurCoinShowIcon;
	
	/// <summary>
	/// Target x for the completed-task banner; the iPad layout moves it 7.5 further left.
	/// </summary>
	float CompletedTaskMoveToX = -41f;
	
	public GameObject PauseObj;
	
	public AudioBtnController theAudioBtnController;

	/// <summary>
	/// Seconds left before the combo times out; any nonzero combo resets it to ComboCDMax.
	/// </summary>
	private float ComboCD = 0f;
	private float ComboCDMax = 5f;
	
	public UISlider SensitivitySlider;
	
	public GameObject[] LoadingPages;
	public GameObject LoadingText;
	public GameObject RestartBtn;
	public EndMenuControl endMenuCtr;
	
	// Use this for initialization
	void Start () {
		GlobalGameData.ItemLifeCount = PlayerPrefs.GetInt("ItemLifeCount", 0);
		Invoke("LaterActiveExplosion", 0.1f);
		
		AskRecoverDialog.transform.position = new Vector3(0f, AskRecoverDialog.transform.position.y, AskRecoverDialog.transform.position.z);
		AskRecoverDialog.SetActiveRecursively(false);
		ResumeDlg.SetActiveRecursively(false);
		BlackMask.SetActiveRecursively(false);
		ComboCount.Text = string.Empty;
		
		// Combo text and count start fully transparent and only appear once a combo of two or more
		// is set.
		iTween.ColorTo(ComboText, iTween.Hash("a", 0,
											"time", 0.1f));
		iTween.ColorTo(ComboCount.gameObject, iTween.Hash("a", 0,
											"time", 0.1f));
		
		iTween.ColorTo(DistanceAddCoin, iTween.Hash("a", 0,
											"time", 0f));
											
		CurAddCoinDistance = AddCoinDistanceUnit;
		
		if (GlobalGameData.IsIpad()) {
			CompletedTaskMoveToX = CompletedTaskMoveToX - 7.5f;
			HPObject.transform.Translate(Vector3.left * 7.5f);
			// Multiplying left by -7.5 moves right, so MP and the right skill button move outward
			// opposite to the other widgets.
			MPObject.transform.Translate(Vector3.left * -7.5f);
			LastCarSkillLeftBtn.transform.Translate(Vector3.left * 7.5f);
			LastCarSkillRightBtn.transform.Translate(Vector3.left * -7.5f);
			DistanceAddCoin.transform.Translate(Vector3.left * 7.5f);
			DistanceObj.transform.Translate(Vector3.left * 7.5f);
			CurCoinShow.transform.Translate(Vector3.left * 7.5f);
			CurCoinShowIcon.transform.Translate(Vector3.left * 7.5f);
			PauseObj.transform.Translate(- Vector3.left * 7.5f);
		}

		SensitivitySlider.Value = PlayerPrefs.GetFloat("Sensitivity", 0.5f);
		GlobalGameData.Sensitivity = SensitivitySlider.Value;
	}
	
	public void SetCombo(int comboCount) {
		// A zero combo slides the panel off to x 200 and clears the combo line if there is one.
		if (comboCount == 0) {
			iTween.MoveTo(Combo, iTween.Hash("x", 200,
				"time", 2f));
			if (GlobalGameData.HaveComboLine) {
				ComboLine.Reset();	
			}
		}
		else {
			// A combo of 1 shows nothing and only resets ComboCD.
			if (comboCount >= 2) {
				ComboCount.Text = comboCount.ToString();
				
				iTween.MoveTo(Combo, iTween.Hash("x", ComboTextPos, "time", 1f));
				iTween.PunchScale(ComboCount.gameObject, iTween.Hash("x", 2f, "y", 2f,
													"time", 1f));
												
				iTween.ColorTo(ComboText, iTween.Hash("a", 1,
											"time", 0.1f));
				iTween.ColorTo(ComboCount.gameObject, iTween.Hash("a", 1,
											"time", 0.1f));
				// Without a combo line, or for the Bat car, the text fades after a 0.5 s delay
				// over 4.5 s and is not kept visible.
				if (!GlobalGameData.HaveComboLine || GlobalGameData.CurrentCarType == CarType.Bat) {
		
					iTween.ColorTo(ComboText, iTween.Hash("a", 0, "time" , 4.5f, "delay", 0.5f));
					iTween.ColorTo(ComboCount.gameObject, iTween.Hash("a", 0,
											"time" , 4.5f, "delay", 0.5f));
				}
				// The LBJN car adds line length by dash level: 1, 2 and 3 map to 0.3, 0.33 and
				// 0.36; other levels add nothing.
				if (GlobalGameData.CurrentCarType == CarType.LBJN && GlobalGameData.CurrentCarObject.theDashAdd > 0) {
					if (GlobalGameData.CurrentCarObject.theDashAdd == 1) {
						ComboLine.AddLine (0.3f);
					}
					if (GlobalGameData.CurrentCarObject.theDashAdd == 2) {
						ComboLine.AddLine (0.33f);
					}
					if (GlobalGameData.CurrentCarObject.theDashAdd == 3) {
						ComboLine.AddLine (0.36f);
					}
				}
				else if (GlobalGameData.CurrentCarType == CarType.Bat && GlobalGameData.CurrentCarObject.theRecoverAdd > 0) {
					ComboLine.AddExtLine(0.2f);
				}
			}
			ComboCD = ComboCDMax;
		}
	}
	
	public void AddDistanceCoin(int coinCount) {
		print ("Add coin" + coinCount);
		iTween.MoveFrom(DistanceAddCoin, iTween.Hash("y", 70));
		iTween.MoveTo(DistanceAddCoin, iTween.Hash("y", 64, "time", 0.5f, "easetype" , "linear"));
		iTween.MoveTo(DistanceAddCoin, iTween.Hash("y", 70, "time", 0.5f, "easetype" , "linear", "delay", 0.5f));
		
		iTween.ColorFrom(DistanceAddCoin, iTween.Hash("a", 0));
		iTween.ColorTo(DistanceAddCoin, iTween.Hash("a", 1, "time", 0.5f));
		// The coins are credited only when this fade finishes, about 1 s later, through
		// OnAddCoinDone with coinCount as its argument.
		iTween.ColorTo(DistanceAddCoin, iTween.Hash("a", 0, "time", 0.5f, "delay", 0.5f,
										"oncomplete", "OnAddCoinDone", "oncompletetarget", gameObject, "oncompleteparams", coinCount));
		
		DistanceAddCoinText.Text = coinCount.ToString();
		
		iTween.PunchScale (DistanceObj.gameObject, iTween.Hash("x", 1, "y", 1,
													"time", 1));
		
		AudioManager.Instance.PlaySound("UITextSlider");
		AudioManager.Instance.PlaySound("InGameBonusCoin");
	}
	
	void OnAddCoinDone(int coinCount) {
		GlobalGameData.ThisTimeCoin += coinCount;
	}
	
	void LaterActiveExplosion (){ 
		if (!GlobalGameData.IsInGuide) {
			OpenExplosion.SetActiveRecursively(true);
			Instantiate(OpenYunshi, new Vector3(0f, 0f, 0f), Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (endMenuCtr.gameObject.activeSelf) {
				endMenuCtr.OnStore();
			}
			else {
				OnPause();
			}
		}
		
		// While the car is dead, everything below is skipped; only the Escape handling above still
		// runs.
		if (GlobalGameData.CurrentCarObject.IsDead) {
			return;
		}
		
		if (!GlobalGameData.HaveComboLine || GlobalGameData.CurrentCarType == CarType.Bat) {
			ComboCD -= Time.deltaTime;
			// Once ComboCD reaches zero, CheckCombo(false) is called again every frame until a new
			// combo resets ComboCD.
			if (ComboCD <= 0) {
				GlobalGameData.CurrentCarObject.CheckCombo(false);
			}
		}
		
		if (GlobalGameData.IsInGuide) {
			return;
		}
		
		CheckTask();
		
		// Fires once, on the frame the run distance crosses CurAddCoinDistance * 0.1; with a unit
		// of 200 the thresholds are 20, 40, 60 and so on. For example, 19.8 plus a 0.5 step gives
		// 20.3, which crosses 20 and pays 100 coins, or 200 with double coin.
		if (GlobalGameData.CurrentRunDistance >= CurAddCoinDistance * 0.1f
			&& GlobalGameData.CurrentRunDistance - GlobalGameData.DeltaDistance < CurAddCoinDistance * 0.1f) {
			int CoinCount = 100;
			if (GlobalGameData.IsHaveDoubleCoin) {
				CoinCount *= 2;
			}

			AddDistanceCoin(CoinCount);
			CurAddCoinDistance += AddCoinDistanceUnit;
		}
	}
	
	private void CheckTask() {
		CheckTaskTimer += Time.deltaTime;
		// Subtracting 3 instead of zeroing keeps the leftover time, so checks stay on a 3 s grid.
		if (CheckTaskTimer >= 3f) {
			CheckTaskTimer -= 3f;
			Task CompleteTask = GlobalGameData.CurTaskManager.RealTimeCheckTask();
			if (CompleteTask != null) {
				CompleteTaskShow.UpdateTask(CompleteTask.Index);
				CompleteTaskShow.ShowComplete();
				// The banner slides in from x -150, holds for about 1.5 s and slides back out.
				iTween.MoveFrom(CompleteTaskShow.gameObject, iTween.Hash("x", -150));
				iTween.MoveTo(CompleteTaskShow.gameObject, iTween.Hash("x", CompletedTaskMoveToX, "time", 1));
				iTween.MoveTo(CompleteTaskShow.gameObject, iTween.Hash("x", -150, "time", 1, "delay", 2.5f));
			}
		}
	}
	public void ShowAskRecoverDialog() {
		// With no lives left nothing is shown and the game keeps running.
		if (GlobalGameData.ItemLifeCount > 0) {
			// Freezes the game until OnUseRecover or OnNotUseRecover restores timeScale to 1.
			Time.timeScale = 0f;
			AskRecoverDialog.SetActiveRecursively(true);
			BlackMask.SetActiveRecursively(true);
			RecoverCount.Text = GlobalGameData.ItemLifeCount.ToString();
		}
	}
	
	private void OnUseRecover() {
		if (GlobalGameData.ItemLifeCount > 0) {
			GlobalGameData.ItemLifeCount--;
			PlayerPrefs.SetInt("ItemLifeCount", GlobalGameData.ItemLifeCount);
			AskRecoverDialog.SetActiveRecursively(false);
			BlackMask.SetActiveRecursively(false);
			Time.timeScale = 1f;
			// The car object is reactivated before Recover so its components are active when
			// Recover runs.
			GlobalGameData.CurrentCarObject.gameObject.SetActiveRecursively(true);
			GlobalGameData.CurrentCarObject.Recover();
			GlobalGameData.IsUsedFuHuo = true;
		}
	}
	
	private void OnNotUseRecover() {
		AskRecoverDialog.SetActiveRecursively(false);
		BlackMask.SetActiveRecursively(false);
		Time.timeScale = 1f;
		GlobalGameData.CurrentCarObject.Dead();
	}
	
	private void OnPause() {
		// Each return rejects a second pause: 0.25 means a pause is already under way and 0 means
		// a dialog or pause is showing; during the guide a scale of 0.9 also blocks it.
		if (GlobalGameData.IsInGuide && Time.timeScale == 0.9f) {
			return;
		}
		if (Time.timeScale == 0.25f) {
			return;
		}
		if (Time.timeScale == 0f) {
			return;
		}
		if (!GlobalGameData.IsInGuide) {
			SDK.ShowMoGoAD();
		}
		TaskMan.RefreshAllGameRun(false);
		// Invoke runs on scaled time, so the 0.05 s delay lasts about 0.2 s of real time here;
		// pausing straight to 0 would stop the Invoke from ever firing.
		Time.timeScale = 0.25f;
		if (!GlobalGameData.IsInGuide) {
			TaskMan.gameObject.SetActiveRecursively(true);
			TaskMan.transform.position = new Vector3(TaskMan.transform.position.x, 65f, TaskMan.transform.position.z);
			TaskMan.SetTaskCompleteState();
		}
		
		ResumeDlg.SetActiveRecursively(true);
		if (GlobalGameData.IsTryingCar) {
			RestartBtn.SetActiveRecursively(false);
		}
		BlackMask.SetActiveRecursively(true);
		Invoke("LaterRefreshBtnState", 0.05f);
	}
	
	private void LaterRefreshBtnState() {
		// Completes the pause started by OnPause; the game is fully stopped from here until
		// OnResume.
		Time.timeScale = 0f;
		theAudioBtnController.RefreshAudioState();
		theAudioBtnController.RefreshMusicState();
		
		// Audio is ducked to 0.3 while paused; OnResume restores 1 under the same condition.
		if (GlobalGameData.IsAudioOn == 1 ||  GlobalGameData.IsMuteAudioBG == 0) {
			AudioListener.volume = 0.3f;		
		}
	}
	
	private void OnResume() {
		SDK.HideMoGoAD();
		Time.timeScale = 1f;
		TaskMan.gameObject.SetActiveRecursively(false);
		ResumeDlg.SetActiveRecursively(false);
		BlackMask.SetActiveRecursively(false);
		
	if (GlobalGameData.IsAudioOn == 1 ||  GlobalGameData.IsMuteAudioBG == 0) {
			AudioListener.volume = 1f;		
		}
	}
	
	private void OnQuit() {
		TaskMan.RefreshAllGameRun(true);
		// The tweens below run on scaled time, so the game must be unpaused for the fade and its
		// OnRealQuit callback to happen.
		Time.timeScale = 1f;
		BlackMask.SetActiveRecursively(true);
		// Moves the mask to z -5.5 so it covers the screen during the fade.
		BlackMask.transform.localPosition = new Vector3(BlackMask.transform.localPosition.x, BlackMask.transform.localPosition.y, -5.5f);
		iTween.ColorFrom(BlackMask, iTween.Hash("a", 0.5f));
		iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "OnRealQuit", "oncompletetarget", gameObject));
		AudioFadeOut();
	}
	
	
	private void AudioFadeOut() {
		if (AudioListener.volume > 0) {
			// The 0.45 s volume fade ends before the 0.5 s mask fade that triggers the scene load.
			iTween.ValueTo(gameObject, iTween.Hash("from", AudioListener.volume, "to",  
				0, "time", 0.45f, "onupdate", "OnVolumeFadeOut", "onupdatetarget", gameObject));
		}
	}
	
	private void OnVolumeFadeOut(float newV) {
		AudioListener.volume = newV;
	}
	
	private void OnRealQuit() {
		// Leaving from the guide loads Store with IsGoToStore false and without a loading page.
		if (GlobalGameData.IsInGuide) {
			GlobalGameData.IsGoToStore = false;
			Application.LoadLevel("Store");
		}
		else {
			GlobalGameData.IsGoToStore = true;
			SDK.HideMoGoAD();
			// The int Random.Range excludes its upper bound, so the index stays inside
			// LoadingPages.
			LoadingPages[Random.Range (0, LoadingPages.Length)].SetActiveRecursively(true);
			LoadingText.SetActiveRecursively(true);
			Application.LoadLevel("Store");
		}
	}
	
	
	
	
	private void OnRestart() {
		TaskMan.RefreshAllGameRun(true);
		
		Time.timeScale = 1f;
		if (GlobalGameData.IsAudioOn == 1 || GlobalGameData.IsMuteAudioBG == 0) {
			AudioListener.volume = 1f;
		}
		Application.LoadLevel("Game");
	}
	
	private void OnUseDash() {
		// A dash cannot start while paused or while another dash still has distance left.
		if (Time.timeScale == 0f || GlobalGameData.CurrentCarObject.OpenDashDistance > 0f) {
			return;
		}
		// 2000 is the dash distance; OnUseMegaDash uses 5000 through the same path.
		GlobalGameData.CurrentCarObject.SetOpenDash(2000f);
		// Both counters slide off screen whichever dash is used and are then deactivated by their
		// callbacks.
		iTween.MoveTo(DashCount.gameObject, iTween.Hash("x", -150, "time", 1, "oncomplete", "OnDashCountHidden", "oncompletetarget", gameObject));
		iTween.MoveTo(MegaDashCount.gameObject, iTween.Hash("x", 150, "time", 1, "oncomplete", "OnMegaDashCountHidden", "oncompletetarget", gameObject));
		
		GlobalGameData.ItemOpenDashCount--;
		PlayerPrefs.SetInt("ItemOpenDashCount", GlobalGameData.ItemOpenDashCount);
	}
	
	private void OnUseMegaDash() {
		if (Time.timeScale == 0f || GlobalGameData.CurrentCarObject.OpenDashDistance > 0f) {
			return;
		}
		GlobalGameData.CurrentCarObject.SetOpenDash(5000f);
		iTween.MoveTo(DashCount.gameObject, iTween.Hash("x", -150, "time", 1, "oncomplete", "OnDashCountHidden", "oncompletetarget", gameObject));
		iTween.MoveTo(MegaDashCount.gameObject, iTween.Hash("x", 150, "time", 1, "oncomplete", "OnMegaDashCountHidden", "oncompletetarget", gameObject));
		
		GlobalGameData.ItemMegaOpenDashCount--;
		PlayerPrefs.SetInt("ItemMegaOpenDashCount", GlobalGameData.ItemMegaOpenDashCount);
	}
	
	private void OnMegaDashCountHidden () {
		MegaDashCount.gameObject.SetActiveRecursively(false);
	}
	
	private void OnDashCountHidden () {
		DashCount.gameObject.SetActiveRecursively(false);
	}
	
	private void OnGuideTitle() {
		TaskMan.RefreshAllGameRun(true);
		
		Time.timeScale = 1f;
		GlobalGameData.IsGoToStore = false;
		Application.LoadLevel("Store");
	}
	
	private void OnGuideStore() {
		TaskMan.RefreshAllGameRun(true);
		
		Time.timeScale = 1f;
		GlobalGameData.IsInGuide = false;
		GlobalGameData.IsGoToStore = true;
		Application.LoadLevel("Store");
	}
	
	/// <summary>
	/// Ends the guide and reloads Game for a normal run.
	/// </summary>
	private void OnGuideRealGo() {
		Time.timeScale = 1f;
		GlobalGameData.IsInGuide = false;
		Application.LoadLevel("Game");
	}
	
	private void OnSensitivityChanged() {
		
		GlobalGameData.Sensitivity = SensitivitySlider.Value;
		PlayerPrefs.SetFloat("Sensitivity", SensitivitySlider.Value);
	}
}
