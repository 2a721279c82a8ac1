/*
 * Runs the store screen as a set of pages: root, vehicle carousel, items, get-coins and a mission
 * overlay. Pages move with iTween, and the code changes state in iTween oncomplete callbacks.
 * Progress and currency are kept in PlayerPrefs and copied into GlobalGameData on start and
 * restart. Input passes through three gates, IsInputValid, isMovingPage and
 * GlobalGameData.StorePageBlockUI, which animations and reward boxes set and their completion
 * callbacks clear, so every handler checks them first. Restart runs each time the screen is shown;
 * OnPlay later fades to a loading page and loads the Game level.
 */
using UnityEngine;

public class StoreMenuControl : MonoBehaviour {
	
	/// <summary>
	/// Set in Start and Restart from AudioManager.Instance, or from the scene object named
	/// AudioManager when Instance is null.
	/// </summary>
	AudioManager theAudioManager;
	
	public GameObject BlackMask;
    public GameObject PageRoot;
    public GameObject PageItems;
    public GameObject PageGetCoins;
    public GameObject PageVehicleRoot;
    /// <summary>
    /// Carousel pages indexed by CurVehiclePageIndex. The same index selects UpgradeItems and is
    /// cast from CarType in Start, so these arrays are read in one shared order.
    /// </summary>
    public GameObject[] PageVehicles;
    public GameObject PageLeftBtn;
    public GameObject PageRightBtn;
    public SpriteText YourCoinText;
    public SpriteText YourGoldCoinText;

    /// <summary>
    /// The page now showing; OnBack, OnItems, OnGetCoins and the swipe handlers branch on it.
    /// </summary>
    public PageState CurState = PageState.Page_Root;

    public int CurVehiclePageIndex = 0;
    /// <summary>
    /// The page being slid out. AfterPreVehicleHidden deactivates it when the slide ends, so it
    /// must not change while isMovingPage is set.
    /// </summary>
    public int preVehiclePageIndex = 0;

    /// <summary>
    /// True while a page slide runs. Only the After... callbacks clear it, and the navigation
    /// handlers return early while it is set.
    /// </summary>
    public bool isMovingPage = false;

    public UpgradeItemLogic[] UpgradeItems;

    public GameObject TaskMan;

    /// <summary>
    /// The state to return to when the mission overlay closes.
    /// </summary>
    private PageState preState = PageState.Page_Root;

    /// <summary>
    /// Indexed by GlobalGameData.CurrentCarType cast to int in LaterLoadGame.
    /// </summary>
    public GameObject[] LoadingPage;
    public GameObject LoadingPageText;
    public GameObject GoBtn;

    public GameObject PointActive;

    public GameObject GuideObj;
    public GameObject Guide_Focus;
    public GameObject Guide_Arrow;
    public GameObject[] Guide_DialogStep;
	
	public GameObject TitleCam;
    public GameObject StoreCam;
    public TitleUIControl TitleControl;
    public GameObject VehicleLine;
	
	public GameObject Box;
	
	public CoinTextChange TotalGoldText;
	public CoinTextChange TotalCoinText;
	/// <summary>
	/// Totals read before a box opens, so OnBoxOpened can count up from the old values to the new
	/// ones.
	/// </summary>
	private int TotalGoldPre;
	private int TotalCoinPre;
	
	public GameObject DayReward;
	
	public UIScrollList ItemLists;
	public UIScrollList CoinLists;

    public PackedSprite Try;

    private float mousePreX;

    /// <summary>
    /// Master input gate. It is false from Restart until SetMovingDone, and during a box reveal or
    /// a level load. SetMovingDone and OnMaskHideAndUnlockBlockUI set it back to true.
    /// </summary>
    private bool IsInputValid = true;
	
    /// <summary>
    /// The swipe handler is registered only while the component is enabled, so a disabled store
    /// gets no swipes and leaves no handler registered.
    /// </summary>
    private void OnEnable()
    {
        FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
    }

    private void OnDisable()
    {
        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
    }
	
	void Start () {
		if (PlayerPrefs.GetInt ("IsHaveDoubleCoin", 0) == 1) {
			GlobalGameData.IsHaveDoubleCoin = true;
		}
		
        // Restores the chosen car. A car whose _Unlocked key is not 1 falls back to the default.
        GlobalGameData.CurrentCarType = (CarType)PlayerPrefs.GetInt("UsingCar", 0);
        if (PlayerPrefs.GetInt(GlobalGameData.GetCarName(GlobalGameData.CurrentCarType) + "_Unlocked", 0) != 1)
        {
            PlayerPrefs.SetInt("UsingCar", 0);
            GlobalGameData.CurrentCarType = CarType.Car7;
        }

		// The carousel opens on the page equal to the car value cast to int; a stored car value of
		// 3 opens page 3.
		preVehiclePageIndex = CurVehiclePageIndex = (int)GlobalGameData.CurrentCarType; 
		
		if(theAudioManager == null) {
			if(AudioManager.Instance != null){
				theAudioManager = AudioManager.Instance;
			} else {
				theAudioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
			}
		}
		
		// The tutorial keeps running until StoreGuideOver is stored as 1, which only OnPlay does
		// at the last guide step.
		if (PlayerPrefs.GetInt ("StoreGuideOver", 0) == 0) {
			GlobalGameData.IsStoreInGuide = true;
		} else {
			GlobalGameData.IsStoreInGuide = false;			
		}
	}
	
	/// <summary>
	/// Runs each time the store opens. It resolves audio, rereads the tutorial flag, schedules the
	/// daily reward, sets up the tutorial, loads currency into the UI and locks input until the
	/// opening animation ends.
	/// </summary>
	public void Restart() {
        ElsaNoAdCtr.isTitlePage = false;
		if(theAudioManager == null) {
			if(AudioManager.Instance != null){
				theAudioManager = AudioManager.Instance;
			} else {
				theAudioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
			}
		}
		
		theAudioManager.PlaySound("LianTiao");
		
		if (PlayerPrefs.GetInt ("StoreGuideOver", 0) == 0) {
			GlobalGameData.IsStoreInGuide = true;
		} else {
			GlobalGameData.IsStoreInGuide = false;			
		}
		
		//是否显示当前这一天的每日奖励
		int CurDay = System.DateTime.Now.DayOfYear;
		System.DateTime ENDTIME = new System.DateTime(2012, 12, 21);
		// IsLastDay is zero only when today's day of year equals the day of year of the fixed end
		// date.
		int IsLastDay = ENDTIME.DayOfYear - CurDay;
		
		// LastOpenDay stores the last day of year handled, and the reward needs another one. It is
		// skipped during the tutorial. The mask and banner start at 2.5 s and the box opens 0.2 s
		// later.
		if(CurDay != PlayerPrefs.GetInt("LastOpenDay", 0) && !GlobalGameData.IsStoreInGuide) {
			if(IsLastDay == 0) {
				// On the special day, the gold boxes and the LastOpenDay write happen only while
				// the gift flag is not 1.
				if (PlayerPrefs.GetInt("IsGet2012Gift", 0) != 1) {
					Invoke("Get3GoldBox", 2.7f);
					Invoke("ShowLastDay", 2.5f);	
					
					PlayerPrefs.SetInt("LastOpenDay", CurDay);
				}
			} else {
				Invoke("GetNormalBox", 2.7f);
				Invoke("ShowLastDay", 2.5f);
				
				PlayerPrefs.SetInt("LastOpenDay", CurDay);
			}
		}
		
		//如果开启新手教程
		if (GlobalGameData.IsStoreInGuide) {
			// Deactivating the whole tree and then activating only the root leaves every child
			// hidden, so the focus and each dialog can be shown one at a time.
			GuideObj.SetActiveRecursively(false);
			GuideObj.SetActive(true);
			
			// The tutorial resets the chosen car and relocks the PiLi car.
			PlayerPrefs.SetInt("UsingCar", 0);
			PlayerPrefs.SetInt(GlobalGameData.GetCarName(CarType.PiLi) + "_Unlocked", 0);
			
            // Blocks the page buttons during the tutorial; the swipe handler ignores this flag
            // while IsStoreInGuide is true.
            GlobalGameData.StorePageBlockUI = true;
            Guide_Focus.SetActiveRecursively(true);
            // A zero-time tween sets alpha to 0, then the focus fades in over 0.5 s after a 1 s
            // delay.
            iTween.ColorTo(Guide_Focus, iTween.Hash("a", 0, "time", 0));
            iTween.ColorTo(Guide_Focus, iTween.Hash("a", 1, "time", 0.5f, "delay", 1));
			
            Guide_DialogStep[0].SetActiveRecursively(true);
            iTween.ColorTo(Guide_DialogStep[0], iTween.Hash("a", 0, "time", 0));
            iTween.ColorTo(Guide_DialogStep[0], iTween.Hash("a", 1, "time", 0.5f, "delay", 1));			
		} else {
			GuideObj.SetActiveRecursively(false);
		}
		
		//显示商店界面
		GlobalGameData.TotalCoin = PlayerPrefs.GetInt("TotalCoin", 0);
		GlobalGameData.TotalGoldCoin = PlayerPrefs.GetInt("TotalGoldCoin", 0);
		
		YourCoinText.Text = GlobalGameData.TotalCoin.ToString();
        YourGoldCoinText.Text = GlobalGameData.TotalGoldCoin.ToString();
        if (CurState == PageState.Page_Root)
        {
            PageVehicleRoot.SetActiveRecursively(false);
            PageLeftBtn.SetActiveRecursively(false);
            PageRightBtn.SetActiveRecursively(false);
        }
        // The indicator dot sits 5 units per page from x -20; page 3 gives x -5.
        PointActive.transform.localPosition = new Vector3(-20 + 5 * CurVehiclePageIndex, PointActive.transform.localPosition.y, PointActive.transform.localPosition.z);
        // Input stays locked through the opening animation until SetMovingDone is called.
        IsInputValid = false;
        Invoke("PlayTitleBeginSound", 0.5f);
	}
	
	void PlayTitleBeginSound() {
		AudioManager.Instance.StopSound("LianTiao");
		AudioManager.Instance.PlaySound("ChangePageEnd");
	}
	public void SetMovingDone() {
		IsInputValid = true;
	}
	
    void OnMaskHide()
    {
        BlackMask.SetActiveRecursively(false);
    }

    /// <summary>
    /// Final callback of the reward sequence; it releases both locks that GetBox set.
    /// </summary>
    void OnMaskHideAndUnlockBlockUI()
    {
        BlackMask.SetActiveRecursively(false);
		
        IsInputValid = true;
        GlobalGameData.StorePageBlockUI = false;
    }

    /// <summary>
    /// Fades the mask from 0.75 to 0.8 alpha over 2 s. The completion calls OnBoxOpened, so this
    /// fade is the timer that ends the box reveal.
    /// </summary>
    public void ShowBlackMask()
    {
        BlackMask.SetActiveRecursively(true);
        iTween.ColorFrom(BlackMask, iTween.Hash("a", 0.75f));
        iTween.ColorTo(BlackMask, iTween.Hash("a", 0.8f, "time", 2f, "oncomplete", "OnBoxOpened", "oncompletetarget", gameObject));
    }
	
	public void ShowLastDay() {
        ShowBlackMask();
		DayReward.SetActiveRecursively(true);
		// Set to z -5.5 while shown, the same depth the boxes spawn at; OnDayRewardHide sets it
		// back to 5.5.
		DayReward.transform.localPosition = new Vector3(DayReward.transform.localPosition.x, DayReward.transform.localPosition.y, -5.5f); 
		iTween.ColorFrom(DayReward, iTween.Hash("a", 0));
		iTween.ColorTo(DayReward, iTween.Hash("a", 1, "time", 0.5f));
		// Slides from local y -40 up to -20 over 1 s; OnBoxOpened slides it back to -40.
		iTween.MoveFrom(DayReward, iTween.Hash("y", -40, "islocal", true));
		iTween.MoveTo (DayReward, iTween.Hash ("y", -20, "islocal", true, "time", 1f));
	}
	
	/// <summary>
	/// Locks input and spawns an OpenBox at x = posX. The locks are released at the end of the mask
	/// sequence, not by the box.
	/// </summary>
	public void GetBox(BoxType type, float posX) {
        IsInputValid = false;
        GlobalGameData.StorePageBlockUI = true;
		
		TotalCoinPre = PlayerPrefs.GetInt("TotalCoin", 0);
		TotalGoldPre = PlayerPrefs.GetInt("TotalGoldCoin", 0);
		
        OpenBox openBox = (Instantiate(Box, new Vector3(posX, 0, -5.5f), Quaternion.identity) as GameObject).GetComponent<OpenBox>();
		openBox.SetBoxType(type);
        openBox.Open(0.5f);
        openBox.IsMoveToCenter = false;
	}
	
	public void GetNormalBox() {
		// Random.Range with int arguments excludes the maximum, so the type is the BoxType with
		// value 0 or 1.
		BoxType type = (BoxType)Random.Range(0, 2);
		GetBox (type, 0);
	}
	
	public void Get3GoldBox() {
		BoxType type = BoxType.BoxGold;
		// Two gold boxes, placed side by side at x -35 and 35.
		GetBox (type, -35);
		GetBox (type, 35);
	}

    /// <summary>
    /// Runs when ShowBlackMask's 2 s fade ends. It rereads the totals so the counters animate from
    /// the values GetBox captured, for example 100 to 150. Then it hides the banner and, after a 1
    /// s delay and a 0.5 s fade, the mask.
    /// </summary>
    void OnBoxOpened()
    {
		iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.5f, "delay", 1, "oncomplete", "OnMaskHideAndUnlockBlockUI", "oncompletetarget", gameObject));
		
		GlobalGameData.TotalCoin = PlayerPrefs.GetInt("TotalCoin", 0);
		GlobalGameData.TotalGoldCoin = PlayerPrefs.GetInt("TotalGoldCoin", 0);
		
		//金币增加的UI反馈
		TotalCoinText.SetUpCount(TotalCoinPre, GlobalGameData.TotalCoin);
		TotalGoldText.SetUpCount(TotalGoldPre, GlobalGameData.TotalGoldCoin);
		
		//每日奖励的UI反馈
		iTween.MoveTo(DayReward, iTween.Hash("y", -40, "islocal", true, "time", 0.5f));
		iTween.ColorTo(DayReward, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnDayRewardHide", "oncompletetarget", gameObject));
    }

	void OnDayRewardHide() {
		DayReward.SetActiveRecursively(false);
		DayReward.transform.localPosition = new Vector3(DayReward.transform.localPosition.x, DayReward.transform.localPosition.y, 5.5f); 		
	}
	
    /// <summary>
    /// Seconds before OnGuideNext accepts the next step; Update counts it down and stops at 0.
    /// </summary>
    float GuideStepCD = 0;

	void Update () {
        if (GuideStepCD > 0)
        {
            GuideStepCD -= Time.deltaTime;
            GuideStepCD = Mathf.Max(0, GuideStepCD);
        }
	}

    void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        // Swipes are ignored while input is locked, and while the UI is blocked outside the
        // tutorial. Inside the tutorial they get through, because step 2 needs a swipe.
        if (!IsInputValid || (!GlobalGameData.IsStoreInGuide && GlobalGameData.StorePageBlockUI))
        {
            return;
        }

        // A left swipe calls OnPageLeft, which moves to the next page index.
        if (direction == FingerGestures.SwipeDirection.Left)
        {
            OnPageLeft();
        }
        else if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnPageRight();
        }
    }

    /// <summary>
    /// Hands control back to the title screen.
    /// </summary>
    void OnEnd()
    {
        TitleControl.ReStart();
        VehicleLine.SetActiveRecursively(false);
    }
    public void OnBack()
    {
        if (GlobalGameData.IsStoreInGuide)
        {
            return;
        }
        // Only the mission overlay may close while the UI is blocked, because OnMission sets that
        // block itself.
        if (GlobalGameData.StorePageBlockUI && CurState != PageState.Page_Task)
        {
            return;
        }
        if (isMovingPage)
        {
            return;
        }
		
		if(!IsInputValid) {
			return;
		}

        switch (CurState)
        {
			// From root, the mask fades fully in over 0.5 s before OnEnd runs.
			case PageState.Page_Root:
                BlackMask.SetActiveRecursively(true);
                iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "OnEnd", "oncompletetarget", gameObject));
                break;
            case PageState.Page_Vehicles:
                OnEnd();
                AudioManager.Instance.PlaySound("PlainSlide");
                break;
            // The page drops to y -300 while the vehicle root springs back, and isMovingPage stays
            // set until the drop ends. GoBtn is shown again here because OnItems or OnGetCoins may
            // have hidden it.
            case PageState.Page_Items:
                isMovingPage = true;
                iTween.MoveTo(PageItems, iTween.Hash("y", -300, "time", 1, "oncomplete", "AfterPageItemsHidden", "oncompletetarget", gameObject));
                iTween.MoveTo(PageVehicleRoot, iTween.Hash("y", 0, "time", 1, "easetype", iTween.EaseType.easeOutBack));
                PageLeftBtn.SetActiveRecursively(true);
                PageRightBtn.SetActiveRecursively(true);
                GoBtn.SetActiveRecursively(true);
                CurState = PageState.Page_Vehicles;
                AudioManager.Instance.PlaySound("PlainSlide");
                break;
            case PageState.Page_GetCoins:
                isMovingPage = true;
                iTween.MoveTo(PageGetCoins, iTween.Hash("y", -300, "time", 1, "oncomplete", "AfterPageGetCoinsHidden", "oncompletetarget", gameObject));
                iTween.MoveTo(PageVehicleRoot, iTween.Hash("y", 0, "time", 1, "easetype", iTween.EaseType.easeOutBack));
                PageLeftBtn.SetActiveRecursively(true);
                PageRightBtn.SetActiveRecursively(true);
                GoBtn.SetActiveRecursively(true);
                CurState = PageState.Page_Vehicles;
                AudioManager.Instance.PlaySound("PlainSlide");
                break;
            // Returns to the page that was open before the mission overlay and clears the block
            // OnMission set.
            case PageState.Page_Task:
                CurState = preState;
                TaskMan.SetActiveRecursively(false);
                GlobalGameData.StorePageBlockUI = false;
                iTween.ColorTo(BlackMask, iTween.Hash("a", 0, "time", 0.2f, "oncomplete", "OnMaskHide", "oncompletetarget", gameObject));
                break;
        }
    }

    void AfterVehicleHidden()
    {
        PageVehicleRoot.SetActiveRecursively(false);
        isMovingPage = false;
    }

    void AfterPageItemsHidden()
    {
        PageItems.SetActiveRecursively(false);
        isMovingPage = false;
    }

    void AfterPageGetCoinsHidden()
    {
        isMovingPage = false;
    }

    /// <summary>
    /// Slides the root away and brings the first vehicle page in from x 200. Both indices reset to
    /// 0 whatever car is chosen.
    /// </summary>
    void OnVehicles()
    {
        if (isMovingPage || CurState == PageState.Page_Task || GlobalGameData.IsStoreInGuide || !IsInputValid)
        {
            return;
        }

        iTween.MoveTo(PageRoot, iTween.Hash("x", -300, "time", 1));

        PageVehicles[0].SetActiveRecursively(true);
        iTween.Stop(PageVehicles[0]);
        iTween.MoveFrom(PageVehicles[0], iTween.Hash("x", 200));
        iTween.MoveTo(PageVehicles[0], iTween.Hash("x", 0, "time", 1));

        CurState = PageState.Page_Vehicles;
        CurVehiclePageIndex = preVehiclePageIndex = 0;
        PageLeftBtn.SetActiveRecursively(true);
        PageRightBtn.SetActiveRecursively(true);
        AudioManager.Instance.PlaySound("PlainSlide");
    }

    void OnItems()
    {
        if (CurState == PageState.Page_Items || CurState == PageState.Page_Task || GlobalGameData.IsStoreInGuide || !IsInputValid)
        {
            return;
        }
        if (GlobalGameData.StorePageBlockUI)
        {
            return;
        }
        if (isMovingPage)
        {
            return;
        }
        // The Go button is hidden while the current vehicle is locked; OnBack shows it again.
        if (!UpgradeItems[CurVehiclePageIndex].IsUnlocked)
        {
            GoBtn.SetActiveRecursively(false);
        }
        iTween.MoveTo(PageVehicleRoot, iTween.Hash("y", 200, "time", 0.8f, "easetype", iTween.EaseType.easeInBack));
        iTween.MoveTo(PageGetCoins, iTween.Hash("y", -300, "time", 1));
        PageItems.SetActiveRecursively(true);
        // Coming from the vehicle page, the items page waits 0.5 s so the vehicle root's 0.8 s
        // ease-in is mostly clear first.
        if (CurState == PageState.Page_Vehicles)
        {
            iTween.MoveTo(PageItems, iTween.Hash("y", 0, "time", 1, "delay", 0.5f));
        }
        else
        {
            iTween.MoveTo(PageItems, iTween.Hash("y", 0, "time", 1));
        }
        CurState = PageState.Page_Items;
		ItemLists.ScrollListTo (0);
        PageLeftBtn.SetActiveRecursively(false);
        PageRightBtn.SetActiveRecursively(false);
        AudioManager.Instance.PlaySound("PlainSlide");
    }
	
	void OnGetCoins() {
        if (CurState == PageState.Page_GetCoins || CurState == PageState.Page_Task || GlobalGameData.IsStoreInGuide || !IsInputValid)
        {
            return;
        }
        if (isMovingPage)
        {
            return;
        }
        if (GlobalGameData.StorePageBlockUI)
        {
            return;
        }
        if (!UpgradeItems[CurVehiclePageIndex].IsUnlocked)
        {
            GoBtn.SetActiveRecursively(false);
        }
        iTween.MoveTo(PageVehicleRoot, iTween.Hash("y", 200, "time", 0.8f, "easetype", iTween.EaseType.easeInBack));
        iTween.MoveTo(PageItems, iTween.Hash("y", -300, "time", 1));
        PageGetCoins.SetActiveRecursively(true);
        if (CurState == PageState.Page_Vehicles)
        {
            iTween.MoveTo(PageGetCoins, iTween.Hash("y", 0, "time", 1, "delay", 0.5f));
        }
        else
        {
            iTween.MoveTo(PageGetCoins, iTween.Hash("y", 0, "time", 1));
        }
        CurState = PageState.Page_GetCoins;
		CoinLists.ScrollListTo (0);
        PageLeftBtn.SetActiveRecursively(false);
        PageRightBtn.SetActiveRecursively(false);
        AudioManager.Instance.PlaySound("PlainSlide");

        DataAnalysis.OpenShop();
	}
	
	/// <summary>
	/// Slides preObj from x 0 to preMoveTo in 0.55 s, and curObj from -preMoveTo to 0 in 0.5 s, so
	/// the new page lands first. With preMoveTo -150, the old page leaves to -150 and the new one
	/// comes from 150. iTween.Stop clears any tween still running on each object.
	/// </summary>
	void ShowVehiclePage(GameObject preObj, GameObject curObj, float preMoveTo) {
		isMovingPage = true;
			
        iTween.Stop(preObj);
        iTween.MoveFrom(preObj, iTween.Hash("x", 0));
        iTween.MoveTo(preObj, iTween.Hash("x", preMoveTo, "easetype", iTween.EaseType.easeInOutSine, "time", 0.55f, 
                                    "oncomplete", "AfterPreVehicleHidden", "oncompletetarget", gameObject));

        curObj.SetActiveRecursively(true);
        iTween.Stop(curObj);
        iTween.MoveFrom(curObj, iTween.Hash("x", -preMoveTo));
        iTween.MoveTo(curObj, iTween.Hash("x", 0, "easetype", iTween.EaseType.easeInOutSine, "time", 0.5f));
	}
	
	/// <summary>
	/// Runs when the outgoing page finishes. It clears isMovingPage and moves the indicator dot to
	/// the new index.
	/// </summary>
	void AfterPreVehicleHidden() {
        PageVehicles[preVehiclePageIndex].SetActiveRecursively(false);
		isMovingPage = false;
        PointActive.transform.localPosition = new Vector3(-20 + 5 * CurVehiclePageIndex, PointActive.transform.localPosition.y, PointActive.transform.localPosition.z);
    }
	
	void OnPageLeft() {
		if(isMovingPage) {
			return;
		}
		
		if(!IsInputValid) {
			return;
		}

        // In the tutorial, a swipe counts only as step 2 on page 0, and then it also turns the
        // page; other swipes are dropped.
        if (GlobalGameData.IsStoreInGuide)
        {
            if (CurVehiclePageIndex == 0 && GuideStep == 2)
            {
                OnGuideNext();
            }
            else
            {
                return;
            }
        }
		
		if(CurState == PageState.Page_Vehicles) {
            preVehiclePageIndex = CurVehiclePageIndex;
            CurVehiclePageIndex++;
            if (CurVehiclePageIndex >= PageVehicles.Length)
            {
                // Past the last page the index wraps to 0.
                CurVehiclePageIndex = 0;
            }
			ShowVehiclePage(PageVehicles[preVehiclePageIndex], PageVehicles[CurVehiclePageIndex], -150);
			AudioManager.Instance.PlaySound("PlainSlide");
		}
    }
	
	void OnPageRight() {
        if (GlobalGameData.IsStoreInGuide)
        {
            return;
        }
		
		if(!IsInputValid) {
			return;
		}
		
		if(isMovingPage) {
			return;
		}
		
		if(CurState == PageState.Page_Vehicles) {
            preVehiclePageIndex = CurVehiclePageIndex;
            CurVehiclePageIndex--;
            if (CurVehiclePageIndex < 0)
            {
                // Wraps -1 to the last page; with 5 pages, -1 becomes 4.
                CurVehiclePageIndex += PageVehicles.Length;
            }
            ShowVehiclePage(PageVehicles[preVehiclePageIndex], PageVehicles[CurVehiclePageIndex], 150);
			AudioManager.Instance.PlaySound("PlainSlide");
		}
    }

    void OnPlay()
    {
        if (!IsInputValid)
        {
            return;
        }
        // Guide step 3 advances the tutorial and plays. Step 4 ends the tutorial, stores
        // StoreGuideOver and plays. At any other step the press is ignored.
        if (GlobalGameData.IsStoreInGuide)
        {
            if (GuideStep == 3)
            {
                OnGuideNext();
            }
            else if (GuideStep == 4)
            {
                GlobalGameData.StorePageBlockUI = false;
                GlobalGameData.IsStoreInGuide = false;
                PlayerPrefs.SetInt("StoreGuideOver", 1);
                Guide_DialogStep[Guide_DialogStep.Length - 1].SetActiveRecursively(false);
            }
            else
            {
                return;
            }
        }
        else if(GlobalGameData.StorePageBlockUI) {
            return;
        }

        // Until IsGuidePass is set, play always starts the in-game tutorial with the default car,
        // whatever page is showing.
        if (PlayerPrefs.GetInt("IsGuidePass", 0) == 0)
        {
            GlobalGameData.CurrentCarType = CarType.Car7;
            PlayerPrefs.SetInt("UsingCar", 0);
            GlobalGameData.IsInGuide = true;
            GlobalGameData.GuideCarStep = 0;

            BlackMask.SetActiveRecursively(true);
            iTween.ColorFrom(BlackMask, iTween.Hash("a", 0));
            iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "LaterLoadGame", "oncompletetarget", gameObject));

            IsInputValid = false;
        }
        else
        {
            GlobalGameData.IsInGuide = false;
			
			//判断是否使用试用车
			int TryTime = 0;
			// Pages 4 and 3 give free trials counted in PlayerPrefs, starting at 2. The first play
			// on page 4 reads 2, stores 1 and sets IsTryingCar. Once the stored count is 0,
			// TryTime stays 0 and no trial applies.
			if (CurVehiclePageIndex == 4 && PlayerPrefs.GetInt("CarEndTryTime", 2) > 0) {
				TryTime = PlayerPrefs.GetInt("CarEndTryTime", 2);
				PlayerPrefs.SetInt("CarEndTryTime", TryTime - 1);
				GlobalGameData.IsTryingCar = true;
			} else if (CurVehiclePageIndex == 3 && PlayerPrefs.GetInt("CarFlyTryTime", 2) > 0) {
				TryTime = PlayerPrefs.GetInt("CarFlyTryTime", 2);
				PlayerPrefs.SetInt("CarFlyTryTime", TryTime - 1);	
				GlobalGameData.IsTryingCar = true;
			} else {
				GlobalGameData.IsTryingCar = false;	
			}
			
			if(TryTime == 0 && !UpgradeItems[CurVehiclePageIndex].IsUnlocked) {
            		UpgradeItems[CurVehiclePageIndex].DoSelectCar();
			} else {
            		UpgradeItems[CurVehiclePageIndex].DoSelectCar();

		            BlackMask.SetActiveRecursively(true);
		            iTween.ColorFrom(BlackMask, iTween.Hash("a", 0));
		            iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "LaterLoadGame", "oncompletetarget", gameObject));
		
		            IsInputValid = false;
									
		            // Fades the global listener volume down to 0, so sound dies out before the
		            // level loads.
		            if (AudioListener.volume > 0)
		            {
		                iTween.ValueTo(gameObject, iTween.Hash("from", AudioListener.volume, "to", 0, "onupdate", "OnVolumeFadeOut", "onupdatetarget", gameObject));
		            }
		            AudioManager.Instance.PlaySound("ButtonClickCar");
			}
        }
    }

    void OnVolumeFadeOut(float newV)
    {
        AudioListener.volume = newV;
    }

    /// <summary>
    /// Shows the loading page for the current car type, fades it in over 0.5 s, and loads the Game
    /// level when the fade ends.
    /// </summary>
    void LaterLoadGame()
    {
        LoadingPageText.SetActiveRecursively(true);
        LoadingPage[(int)GlobalGameData.CurrentCarType].SetActiveRecursively(true);
        iTween.ColorFrom(LoadingPage[(int)GlobalGameData.CurrentCarType], iTween.Hash("a", 0));
        iTween.ColorTo(LoadingPage[(int)GlobalGameData.CurrentCarType], iTween.Hash("a", 1, "time", 0.5f));

        Invoke("LaterRealLoadGame", 0.5f);
    }

    void LaterRealLoadGame()
    {
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Opens the mission overlay above the current page and keeps that page in preState. It sets
    /// StorePageBlockUI so the other handlers ignore input; the Page_Task case of OnBack clears it.
    /// </summary>
    void OnMission()
    {
        if (!IsInputValid)
        {
            return;
        }
        if (GlobalGameData.StorePageBlockUI)
        {
            return;
        }
        if (GlobalGameData.IsStoreInGuide)
        {
            return;
        }
        preState = CurState;
        CurState = PageState.Page_Task;

        BlackMask.SetActiveRecursively(true);
        iTween.ColorTo(BlackMask, iTween.Hash("a", 0.9f, "time", 0.3f));

        TaskMan.SetActiveRecursively(true);
		
		GlobalGameData.StorePageBlockUI = true;

        iTween.MoveTo(TaskMan, iTween.Hash("x", 0, "time", 0.5f));
    }

    /// <summary>
    /// The current tutorial step. It also indexes Guide_DialogStep, whose entry at GuideStep is the
    /// dialog on screen.
    /// </summary>
    int GuideStep = 0;
	
    /// <summary>
    /// Advances at most one tutorial step every 1.2 s. Steps 0 and 1 move and then fade the focus
    /// highlight. The finished dialog fades out and OnGuideStepHide deactivates it; the next
    /// dialog, if any, fades in after 1 s.
    /// </summary>
    void OnGuideNext()
    {
        if (GuideStepCD > 0)
        {
            return;
        }
        switch (GuideStep)
        {
            case 0:
                iTween.MoveTo(Guide_Focus, iTween.Hash("y", -8.5, "easetype", iTween.EaseType.easeInOutSine, "time", 1, "islocal", true));
                iTween.ScaleTo(Guide_Focus, iTween.Hash("y", 1.5f, "easetype", iTween.EaseType.easeInOutSine, "time", 1, "islocal", true));
                break;
            case 1:
                iTween.ColorTo(Guide_Focus, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnGuideFocusHide", "oncompletetarget", gameObject));
                break;
            case 2:
                break;
        }

        GuideStepCD = 1.2f;
        print(GuideStep);

        GuideStep++;
        iTween.ColorTo(Guide_DialogStep[GuideStep - 1], iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnGuideStepHide", "oncompletetarget", gameObject));

        // Past the last dialog there is nothing more to show.
        if (GuideStep >= Guide_DialogStep.Length)
        {
            return;
        }
        
        Guide_DialogStep[GuideStep].SetActiveRecursively(true);
        iTween.ColorFrom(Guide_DialogStep[GuideStep], iTween.Hash("a", 0, "time", 0));
        iTween.ColorTo(Guide_DialogStep[GuideStep], iTween.Hash("a", 0, "time", 0));
        iTween.ColorTo(Guide_DialogStep[GuideStep], iTween.Hash("a", 1, "time", 0.5f, "delay", 1f));
    }

    /// <summary>
    /// Uses GuideStep - 1 because GuideStep was incremented before this fade was started.
    /// </summary>
    void OnGuideStepHide()
    {
        Guide_DialogStep[GuideStep - 1].SetActiveRecursively(false);
    }

    void OnGuideFocusHide()
    {
        Guide_Focus.SetActiveRecursively(false);
    }
}
