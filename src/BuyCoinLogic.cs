/*
 * Runs the coin store page: showing prices and the double-coin offer, starting paid purchases,
 * converting gold to silver and paying free-coin rewards. Results of a purchase go through
 * SetBuyCoinEnd, which credits coins and reopens the UI. GlobalGameData.StorePageBlockUI is the
 * shared lock: set while a popup is open, it makes every buy entry point return early. The ad-wall
 * flow runs ShowJFQ, OnGoToJFQ, ImmobViewDidReceivedAd, ImmobOnDismissScreen, ImmobViewQueryScore,
 * ImmobViewReduceScore and finally OnAddJFQCoin, which credits the coins.
 */
using UnityEngine;

public class BuyCoinLogic : MonoBehaviour {
	
	public GameObject JFQDesc;
	public GameObject JFQAddCoin;
	public SpriteText JFQAddCoinCount;
	
	/// <summary>
	/// True only in debug builds; then BuyCoinIndex grants coins directly and BuyDoubleCoin skips
	/// payment.
	/// </summary>
	private bool IsFreeGetCoin = false;
	
	//coin informations
    public string[] CoinPrices;
	public string CurrentBuy = string.Empty;
	
	/// <summary>
	/// Same index as the price arrays; element 0 is the double-coin price label, hidden once it is
	/// owned.
	/// </summary>
	public SpriteText[] CoinTexts;
	/// <summary>
	/// Indexed by the coin index used in BuyCoinIndex and SetBuyCoinEnd.
	/// </summary>
	public int[] AddCoinCount;
	public int[] AddGoldCoinCount;
	
	public CoinTextChange TotalCoinText;
	public CoinTextChange TotalGoldCoinText;
	
	public GameObject BlackMask;
	public GameObject DoubleCoinAlreadyBought;
	public GameObject DoubleCoinBuyBtn;
	public GameObject DoubleCoinBuyBtnBG;
	
	public GameObject PleaseWaitDialog;
	
	/// <summary>
	/// Chooses what OnAddJFQCoin pays: the fixed 2012 reward when true, otherwise ToReduceScore.
	/// </summary>
	private bool isAddWeiboCoin = false;
	
	
	//Immob
	private int AdType = 2;
	private bool isJFQValid = false;
	/// <summary>
	/// Lets a received ad be displayed only after ShowJFQ; cleared when the wall is dismissed.
	/// </summary>
	private bool isShowingJFQ = false;
	
	//free Coin Btn
	public Transform FreeGetBtn;
	public Transform WeiBoBtn;
	
	public Transform MenuFreeCoinBtn1;
	public Transform MenuFreeCoinBtn2;
	
	/// <summary>
	/// Score read from the wall, kept until OnAddJFQCoin credits it.
	/// </summary>
	private int ToReduceScore = 0;
	
	// Use this for initialization
	void Start () 
	{
		if(GlobalGameData.IsInDebug)
		{
			IsFreeGetCoin = true;
		}
		
		// Only promotes the saved flag to true; a false saved value leaves the global flag as it
		// was.
		if(PlayerPrefs.GetInt("IsHaveDoubleCoin",0) == 1)
		{
			GlobalGameData.IsHaveDoubleCoin = true;
		}
		
		if(GlobalGameData.IsHaveDoubleCoin)
		{
			DoubleCoinAlreadyBought.renderer.enabled = true;
			DoubleCoinBuyBtn.renderer.enabled = false;
			// A zero scale is what hides the buy-button background.
			DoubleCoinBuyBtnBG.transform.localScale = new Vector3(0,0,0);
			CoinTexts[0].gameObject.renderer.enabled = false;
		}
		else
		{
			DoubleCoinAlreadyBought.renderer.enabled = false;
			DoubleCoinBuyBtn.renderer.enabled = true;
			DoubleCoinBuyBtnBG.transform.localScale = new Vector3(1.1f,1.1f,1);
			CoinTexts[0].gameObject.renderer.enabled = true;
		}
		
        // Inspector prices act as fallbacks until a product list arrives;
        // GlobalGameData.CoinPrices must be at least as long as CoinPrices.
        if (!GlobalGameData.IsProductListReceived)
        {
            for (int index = 0; index < CoinPrices.Length; index++)
            {
                GlobalGameData.CoinPrices[index] = CoinPrices[index];
            }
        }		
        // Loops over the global array, so CoinTexts needs at least that many labels.
        for (int index = 0; index < GlobalGameData.CoinPrices.Length; index++)
        {
            CoinTexts[index].Text = GlobalGameData.CoinPrices[index];
        }
	}
	
	void Update()
	{
	}
	
	void AddSilverCoin(int coinCount)
	{
		AudioManager.Instance.PlaySound("GetGoldCoin");
		
		GlobalGameData.TotalCoin += coinCount;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		
		// Receives old and new totals: with 500 before and 100 added, it gets 500 and 600.
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin-coinCount,GlobalGameData.TotalCoin);
	}
	
	void AddGoldCoin(int coinCount)
	{
		AudioManager.Instance.PlaySound("GetGoldCoin");
		
		GlobalGameData.TotalGoldCoin += coinCount;
		PlayerPrefs.SetInt("TotalGoldCoin",GlobalGameData.TotalGoldCoin);
		
		TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin-coinCount,GlobalGameData.TotalGoldCoin);
	}

	//called when click any coin
	public void BuyCoinIndex(int index)
	{
		if(IsFreeGetCoin)
		{
			//only test
			AddSilverCoin(AddCoinCount[index]);
			AddGoldCoin(AddGoldCoinCount[index]);
		}
		else
		{
			if(index == 0)
			{
				GetDoubleCoin();
			}
			else
			{
				AddSilverCoin(AddCoinCount[index]);
				AddGoldCoin(AddGoldCoinCount[index]);
			}			
		}
		
	}

	void BuyDoubleCoin()
	{
		if(GlobalGameData.IsHaveDoubleCoin)return;
			
		if(IsFreeGetCoin)
		{
			GetDoubleCoin();
		}
		else
		{
			// Passes 0 as the fifth argument, the index SetBuyCoinEnd treats as the double-coin
			// purchase.
			AndroidUtil.pay("Double Coin",
							"Double all Coin Pickups.",
							0,
							2.99f,
							0,
							"ft_carcraft_silver_0");
			DataAnalysis.ClickShopItemSilver(0);
		}
	}
	
	void BuyCoin1()
	{
		// A blocked page ignores the tap so a purchase cannot start under an open popup.
		if(GlobalGameData.StorePageBlockUI)return;
		
        AndroidUtil.pay("Buy 30000 Silver Coins",
						"Buy 30000 Silver Coins for 2012 The END Escape.",
						30000,
						1.99f,
						1,
						"ft_carcraft_silver_1");
		DataAnalysis.ClickShopItemSilver(30000);
	}
	
	void BuyCoin2()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		
        AndroidUtil.pay("Buy 100000 Silver Coins",
						"Buy 100000 Silver Coins for 2012 The END Escape.",
						100000,
						4.99f,
						2,
						"ft_carcraft_silver_2");
        DataAnalysis.ClickShopItemSilver(100000);
	}
	
	void BuyCoin3()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		
		AndroidUtil.pay("Buy 300000 Silver Coins",
						"Buy 300000 Silver Coins for 2012 The END Escape.",
						300000,
						9.99f,
						3,
						"ft_carcraft_silver_3");
		DataAnalysis.ClickShopItemSilver(300000);
	}
	
	void BuyCoin4()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		AndroidUtil.pay("Buy 500 Golden Coins",
						"Buy 500 Golden Coins for 2012 The END Escape.",
						500,
						2.99f,
						4,
						"ft_carcraft_golden_4");
		DataAnalysis.ClickShopItemGolden(500);
	}
	
	void BuyCoin5()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		AndroidUtil.pay("Buy 2000 Golden Coins",
						"Buy 2000 Golden Coins for 2012 The END Escape.",
						2000,
						7.99f,
						5,
						"ft_carcraft_golden_5");
		DataAnalysis.ClickShopItemGolden(2000);
	}
	
	void BuyCoin6()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		AndroidUtil.pay("Buy 3000 Golden Coins",
						"Buy 3000 Golden Coins for 2012 The END Escape.",
						3000,
						19.99f,
						6,
						"ft_carcraft_golden_6");
			
		DataAnalysis.ClickShopItemGolden(3000);
	}
	
	void BuyCoin7()
	{
		if(GlobalGameData.StorePageBlockUI)return;
	}
	
	void BuyExchange()
	{
		// Trades 100 gold for 10000 silver; with 250 gold this leaves 150 gold and adds 10000
		// silver, while below 100 only the gold text shakes.
		if(GlobalGameData.TotalGoldCoin >= 100)
		{
			GlobalGameData.TotalGoldCoin -= 100;
			GlobalGameData.TotalCoin += 10000;
			PlayerPrefs.SetInt("TotalGoldCoin",GlobalGameData.TotalGoldCoin);
			PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
			
			// The starting value is rebuilt as the amount before the trade.
			TotalGoldCoinText.SetUpCount(
				GlobalGameData.TotalGoldCoin+100,
				GlobalGameData.TotalGoldCoin);
			
			TotalCoinText.SetUpCount(
				GlobalGameData.TotalCoin-10000,
				GlobalGameData.TotalCoin);
			AudioManager.Instance.PlaySound("GetSilverCoin");
		}
		else
		{
			TotalGoldCoinText.ShakeCoinText();
		}
	}
	
	/// <summary>
	/// On success, index 0 grants the double-coin upgrade and others add coins; the mask, wait
	/// dialog and UI lock are released whether or not it succeeded.
	/// </summary>
	void SetBuyCoinEnd(bool isSuccess,int coinIndex)
	{
		if(isSuccess)
		{
			if(coinIndex == 0)
			{
				GetDoubleCoin();		
			}
			else
			{
				AddSilverCoin(AddCoinCount[coinIndex]);
				AddGoldCoin(AddGoldCoinCount[coinIndex]);
			}
		}
		
		BlackMask.SetActiveRecursively(false);
		PleaseWaitDialog.SetActiveRecursively(false);
		
		GlobalGameData.StorePageBlockUI = false;
	}
	
	/// <summary>
	/// Saves the upgrade and applies the same "owned" display Start uses.
	/// </summary>
	void GetDoubleCoin()
	{
		GlobalGameData.IsHaveDoubleCoin = true;
		PlayerPrefs.SetInt("IsHaveDoubleCoin",1);
		
		DoubleCoinAlreadyBought.renderer.enabled = true;
		DoubleCoinBuyBtn.renderer.enabled = false;
		DoubleCoinBuyBtnBG.transform.localScale = new Vector3(0,0,0);
		CoinTexts[0].gameObject.renderer.enabled = false;
	}
	
	//UI call procedure
	void BuyCoin(int index)
	{
		if(GlobalGameData.StorePageBlockUI)return;
	}
	
	void GetWeiBoCoin()
	{
		if(GlobalGameData.StorePageBlockUI)return;
		
		Application.OpenURL(GlobalGameData.URL_WeiBo);
		
		// The saved flag limits the reward to one claim, though the link opens on every tap.
		if(PlayerPrefs.GetInt("IsGetWeiboReward",0) == 0)
		{
			PlayerPrefs.SetInt("IsGetWeiboReward",1);
			// The reward popup appears one second after the link opens.
			Invoke("AddWeiboCoin",1);
		}
	}
	
	void AddWeiboCoin()
	{
		// Shows the reward popup growing from zero with a bounce and locks the page; coins are
		// added only when OnAddJFQCoin runs.
		isAddWeiboCoin = true;
		
		JFQAddCoin.SetActiveRecursively(true);
		
		JFQAddCoin.transform.localScale = new Vector3(0,0,0);
		iTween.ScaleTo(JFQAddCoin,
						iTween.Hash("scale",new Vector3(1,1,1),
						            "islocal",true,
						            "time",0.5f,
						            "easetype",iTween.EaseType.easeOutBounce));
		
		JFQAddCoinCount.Text = "2012";
		
		GlobalGameData.StorePageBlockUI = true;
	}
	
	void BuyCoinFree()
	{
		ShowJFQ();
	}
	
	void Awake()
	{
		// The wall is set up and requested early only for non-English builds with the ad wall
		// enabled.
		if(!GlobalGameData.IsEnglishVersion)
		{
            if (GlobalGameData.IsUsingAdWall)
            {
                ImmobManager.InitializeImmob(GlobalGameData.AdWallAdId, name, GlobalGameData.AdWall);
                AdType = 2;
                ImmobManager.RequestImmobView(GlobalGameData.AdWall);
            }
		}
	}
	
	//Display which btn
	void SetFreeCoinBtnDisplay()
	{
		// Once an ad is ready, scales the free-coin buttons to visible sizes.
		FreeGetBtn.localScale = new Vector3(0.8f,0.8f,0.8f);
		WeiBoBtn.localScale = new Vector3(0.8f,0.8f,0.8f);
		
		MenuFreeCoinBtn1.localScale = new Vector3(1,1,1);
		MenuFreeCoinBtn2.localScale = new Vector3(1,1,1);
	}
	
	public void ShowJFQ()
	{
		// Sets isShowingJFQ and the lock, so the description stays up until OnGoToJFQ.
		if(GlobalGameData.StorePageBlockUI)return;
		
		JFQDesc.SetActiveRecursively(true);
		
		isShowingJFQ = true;
		
		AdType = 2;
		
		GlobalGameData.StorePageBlockUI = true;
	}
	
	void OnGoToJFQ()
	{
		// Unlocks before requesting; the view is shown later in ImmobViewDidReceivedAd while
		// isShowingJFQ is still true.
		GlobalGameData.StorePageBlockUI = false;
		
		JFQDesc.SetActiveRecursively(false);
		
		ImmobManager.RequestImmobView(GlobalGameData.AdWall);
	}
	
	public void ImmobViewDidReceivedAd(string adInfo)
	{
		int state = 0;
		// Text that is not a number leaves state at 0, logged as "Ad Not Ready".
		int.TryParse(adInfo,out state);
		if(state == 1)
		{
			print("Ad Ready");			
			isJFQValid = true;
			
			SetFreeCoinBtnDisplay();
			
			if(isShowingJFQ)
			{
				switch(AdType)
				{
				case 1:
					break;
				case 2:
					ImmobManager.ImmobAddAdViewOntoParentView(GlobalGameData.AdWall);
					ImmobManager.DisplayImmobView(GlobalGameData.AdWall);
					break;
				case 3:
					break;
				default:break;
				}
			}
		}
		else
		{
			print("Ad Not Ready");
		}
	}
	
	public void ImmobOnDismissScreen(string adInfo)
	{
		// Queries the points earned once the wall closes.
		ImmobManager.ImmobScoreQuery(GlobalGameData.AdWallAdId,null,GlobalGameData.AdWall);
		print("ImmobOnDismissScreen");
		isShowingJFQ = false;
	}
	
	public void ImmobViewQueryScore(string adInfo)
	{
		// The first comma-separated field is the score; "120,..." gives 120, and int.Parse throws
		// on text that is not a number.
		string[] results = adInfo.Split(',');
		string score = results[0];
		
		print("Current Score: " + score);
		
		ToReduceScore = int.Parse(score);
		// The whole score is subtracted at once; zero or less skips the subtraction and the popup.
		if(ToReduceScore>0)
		{
		    ImmobManager.ImmobScoreSubstract(ToReduceScore,GlobalGameData.AdWallAdId,null,GlobalGameData.AdWall);
		}
		
	}
	
	public void ImmobViewReduceScore(string adInfo)
	{			
		// A first field of 1 means the subtraction succeeded, and only then is the popup shown
		// with ToReduceScore.
		string[] results = adInfo.Split(',');
		string resultStr = results[0];
		
		int resultiInt = 0;
		
		int.TryParse(resultStr,out resultiInt);
		if(resultiInt == 1)
		{
			// Makes OnAddJFQCoin pay the wall score rather than the fixed reward.
			isAddWeiboCoin = false;
			
			JFQAddCoin.SetActiveRecursively(true);

			JFQAddCoin.transform.localScale = new Vector3(0,0,0);
			iTween.ScaleTo(JFQAddCoin,
							iTween.Hash("scale",new Vector3(1,1,1),
							            "islocal",true,
							            "time",0.5f,
							            "easetype",iTween.EaseType.easeOutBounce));
		
			JFQAddCoinCount.Text = ToReduceScore.ToString();
			
			GlobalGameData.StorePageBlockUI = true;
			
			print("Reduce Score Success");
		}
		else
		{
			print("Reduce Score Fail");
		}
	}
	
	
	/// <summary>
	/// Closes the reward popup, unlocks the page and credits the pending silver.
	/// </summary>
	public void OnAddJFQCoin()
	{
		GlobalGameData.StorePageBlockUI = false;
		
		JFQAddCoin.transform.localScale = new Vector3(0,0,0);
		JFQAddCoin.SetActiveRecursively(false);
		
		if(isAddWeiboCoin)
		{
			AddSilverCoin(2012);
		}
		else
		{
			AddSilverCoin(ToReduceScore);
			
			// Cleared so a later confirm cannot pay the same score twice.
			ToReduceScore = 0;
		}
	}
	
	public void OnMenuFreeGet()
	{		
		ShowJFQ();
	}
}
