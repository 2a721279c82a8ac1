/*
 * Handles the store's purchase buttons for consumable items, a magnet upgrade, a once-a-day coin
 * doubler and reward boxes, charging TotalCoin (or TotalGoldCoin for the random box). Each Buy
 * method follows the same order: it returns if GlobalGameData.StorePageBlockUI is set, checks the
 * balance (a shortfall shakes the matching counter), deducts and saves the balance, then animates
 * the counter from the old value down to the new one. After that it grants the item. Item counts
 * live in GlobalGameData and are written to PlayerPrefs on every change. Box purchases hand the
 * result to theStoreMenu through GetBox followed by ShowBlackMask.
 */
using UnityEngine;
using System;

public class BuyItemLogic : MonoBehaviour {


	public SpriteText LifeText;
	public int LifePrice = 4000;
	
	public SpriteText DashText;
	public int DashPrice = 3000;
	
	public SpriteText MageDashText;
	public int MageDashPrice = 5000;
	
	public SpriteText CoinDouble1Text;
	public int CoinDouble1Price = 800;

	/// <summary>
	/// When false, OnEnable always allows the coin doubler; when true it can be bought once per day
	/// of the year.
	/// </summary>
	public bool IsLimitBuyDoubleCoin=true;
	public CoinTextChange TotalCoinText;

	public CoinTextChange TotalGoldCoinText;

	public SpriteText TongBoxPriceText;
	public int TongBoxPrice = 300;

	public SpriteText SilverBoxPriceText;
	public int SilverBoxPrice = 600;

	public SpriteText GoldBoxPriceText;
	public int GoldBoxPrice = 100;

	/// <summary>
	/// Charged in TotalGoldCoin, unlike every other price here, which is charged in TotalCoin.
	/// </summary>
	public int RandomBoxPrice = 500;
	public SpriteText RandomBoxPriceText;

	public GameObject DoubleCoinMask;
	/// <summary>
	/// Recomputed by OnEnable and again after each coin-double purchase; BuyCoinDouble does nothing
	/// while this is false.
	/// </summary>
	public bool isAllowedBuyDoubleCoin;

	/// <summary>
	/// Also the number of stars drawn with animation 0; saved under "MagnetUpgradeLevel" and
	/// defaults to 1 when the key is missing.
	/// </summary>
	public int MagnetUpgradeLevel = 1;
	public int MagnetUpgradeLevelMax = 5;
	public StarLogic MagnetUpgradeStars;
	public UpgradeBtnLogic MagnetUpgradeBtn;
	/// <summary>
	/// Indexed by the current level, so going from level n to n+1 costs MagnetUpgradePrice[n]; with
	/// MagnetUpgradeLevelMax 5 the largest index used is 4.
	/// </summary>
	public int[] MagnetUpgradePrice;

	public StoreMenuControl theStoreMenu;
	
	// Use this for initialization
	void Start () {
		
		// Missing keys load as 0, so a fresh install starts with no items.
		GlobalGameData.ItemLifeCount = PlayerPrefs.GetInt("ItemLifeCount", 0);
		GlobalGameData.ItemOpenDashCount = PlayerPrefs.GetInt("ItemOpenDashCount", 0);
		GlobalGameData.ItemMegaOpenDashCount = PlayerPrefs.GetInt("ItemMegaOpenDashCount", 0);
		GlobalGameData.ItemCoinDoubleCount = PlayerPrefs.GetInt("ItemCoinDoubleCount", 0);

		MagnetUpgradeLevel = PlayerPrefs.GetInt("MagnetUpgradeLevel",1);

		LifeText.Text = LifePrice.ToString();
		DashText.Text = DashPrice.ToString();
		MageDashText.Text = MageDashPrice.ToString();
		RandomBoxPriceText.Text = RandomBoxPrice.ToString();

		// Invoke finds the method by its name string, so renaming SetMagnetUpgradeStars would
		// silently stop the stars from being drawn here.
		Invoke("SetMagnetUpgradeStars",0.3f);
		
	}

	void OnEnable()
	{
		// Only the day number is compared, so day 40 of one year matches day 40 of any other year;
		// the default 0 never matches a real day, so the first purchase is always allowed.
		int nowDay = DateTime.Now.DayOfYear;
		if(IsLimitBuyDoubleCoin && nowDay == PlayerPrefs.GetInt("LastBuyDoubleDay",0))
		{
			isAllowedBuyDoubleCoin = false;
			
		}
		else
		{
			isAllowedBuyDoubleCoin = true;
			
		}
	}
	void Update () {
	}


	void AddLife(int lifeCount)
	{
		GlobalGameData.ItemLifeCount  += lifeCount;
		PlayerPrefs.SetInt("ItemLifeCount",GlobalGameData.ItemLifeCount);

		AudioManager.Instance.PlaySound("BuyItem");
	}
	
	void AddOpenDash(int dashCount)
	{
		GlobalGameData.ItemOpenDashCount += dashCount;
		PlayerPrefs.SetInt("ItemOpenDashCount",GlobalGameData.ItemOpenDashCount);
		AudioManager.Instance.PlaySound("BuyItem");
	}
	
	void AddMegaOpenDash(int megaDashCount)
	{
		GlobalGameData.ItemMegaOpenDashCount += megaDashCount;
		PlayerPrefs.SetInt("ItemMegaOpenDashCount",GlobalGameData.ItemMegaOpenDashCount);
		AudioManager.Instance.PlaySound("BuyItem");
	}
	
	void AddCoinDouble(int count)
	{
		GlobalGameData.ItemCoinDoubleCount += count;
		PlayerPrefs.SetInt("ItemCoinDoubleCount",GlobalGameData.ItemCoinDoubleCount);

		// Recording today and rerunning OnEnable blocks a second purchase at once, without waiting
		// for the object to be re-enabled.
		int nowDay = DateTime.Now.DayOfYear;
		PlayerPrefs.SetInt("LastBuyDoubleDay",nowDay);
		
		OnEnable();
		AudioManager.Instance.PlaySound("BuyItem");
	}

	

	bool CheckIsMoneyEnough(int needMoney)
	{
		
		// An exact balance is enough: 4000 coins buys a 4000 life and leaves 0.
		if(GlobalGameData.TotalCoin>=needMoney)
		{
			return true;
		}
		TotalCoinText.ShakeCoinText();
		return false;
	}

	bool CheckIsGoldEnough(int needMoney)
	{
		if(GlobalGameData.TotalGoldCoin>=needMoney)
		{
			return true;
		}
		TotalGoldCoinText.ShakeCoinText();
		return false;
	}



	void BuyLife()
	{
		// The block check comes before the money check, so a blocked press never shakes the
		// counter.
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(LifePrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= LifePrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		// Starting the counter at TotalCoin + price makes it count down from the old balance, e.g.
		// 5000 to 1000 for a life.
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+LifePrice,GlobalGameData.TotalCoin);
		
		AddLife(1);
		
	}
	void BuyDash()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(DashPrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= DashPrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+DashPrice,GlobalGameData.TotalCoin);
		
		AddOpenDash(1);
		
	}
	void BuyMageDash()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(MageDashPrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= MageDashPrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+MageDashPrice,GlobalGameData.TotalCoin);
		
		AddMegaOpenDash(1);
		
	}


	void BuyUpgradeMagnet()
	{
		// At the maximum level the method returns before any other check, so the counter does not
		// shake.
		if(MagnetUpgradeLevel == MagnetUpgradeLevelMax)
		{
			return;
		}
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(MagnetUpgradePrice[MagnetUpgradeLevel]))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= MagnetUpgradePrice[MagnetUpgradeLevel];
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		// The level is raised only after charging, so the price read here is still the one for the
		// old level.
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+MagnetUpgradePrice[MagnetUpgradeLevel],GlobalGameData.TotalCoin);
		
		MagnetUpgradeLevel++;
		PlayerPrefs.SetInt("MagnetUpgradeLevel",MagnetUpgradeLevel);
		SetMagnetUpgradeStars();
	}
	
	void BuyCoinDouble()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		// The daily limit is checked before the balance, so a second try on the same day neither
		// charges nor shakes.
		if(!isAllowedBuyDoubleCoin)
		{

			return;
		}
		if(!CheckIsMoneyEnough(CoinDouble1Price))
		{

			return;
		}
		
		GlobalGameData.TotalCoin -= CoinDouble1Price;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+CoinDouble1Price,GlobalGameData.TotalCoin);
		
		AddCoinDouble(1);
		
	}

	void SetMagnetUpgradeStars()
	{
		// Stars with an index below the level play animation 0 and the rest play 1; at level 3
		// with five stars, stars 0–2 get 0 and stars 3–4 get 1.
		for(int i=0;i<MagnetUpgradeStars.UpgradeStars.Length;i++)
		{
			if(i<MagnetUpgradeLevel)
			{
				MagnetUpgradeStars.UpgradeStars[i].PlayAnim(0);
			}
			else
			{
				MagnetUpgradeStars.UpgradeStars[i].PlayAnim(1);

			}
			// The button update sits inside the star loop and gives the same result on each pass;
			// if UpgradeStars is empty, the button is not touched at all.
			if(MagnetUpgradeLevel == MagnetUpgradeLevelMax && MagnetUpgradeLevel>0)
			{
				MagnetUpgradeBtn.UpgradeBuyBG.PlayAnim(1);
				// At the maximum level the button background is moved to x = 0, its price text is
				// cleared, and the first child's renderer is hidden.
				MagnetUpgradeBtn.UpgradeBuyBG.transform.localPosition = new Vector3(0,MagnetUpgradeBtn.UpgradeBuyBG.transform.localPosition.y,MagnetUpgradeBtn.UpgradeBuyBG.transform.localPosition.z);


				MagnetUpgradeBtn.UpgradeBuyText.Text = string.Empty;
				if(MagnetUpgradeBtn.UpgradeBuyText.transform.childCount>0)
				{
					MagnetUpgradeBtn.UpgradeBuyText.transform.GetChild(0).renderer.enabled = false;

				}

			}
			else
			{
				MagnetUpgradeBtn.UpgradeBuyBG.PlayAnim(0);
				// Below the maximum, the button shows the price of the next upgrade.
				MagnetUpgradeBtn.UpgradeBuyText.Text = MagnetUpgradePrice[MagnetUpgradeLevel].ToString();
			}
		}
	}

	void ResetMagnetUpgrade()
	{
		// This only rewinds the level; no coins are returned.
		MagnetUpgradeLevel = 1;
		PlayerPrefs.SetInt("MagnetUpgradeLevel",1);
		SetMagnetUpgradeStars();
	}

	void BuyTongBox()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(TongBoxPrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= TongBoxPrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+TongBoxPrice,GlobalGameData.TotalCoin);
		// The purchased box type goes to the store menu first, and the black mask is shown
		// afterwards.
		theStoreMenu.GetBox(BoxType.BoxTong,0);
		
		theStoreMenu.ShowBlackMask();
	}

	void BuySilverBox()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(SilverBoxPrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= SilverBoxPrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+SilverBoxPrice,GlobalGameData.TotalCoin);
		theStoreMenu.GetBox(BoxType.BoxSilver,0);

		theStoreMenu.ShowBlackMask();
	}

	void BuyGoldBox()
	{
		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsMoneyEnough(GoldBoxPrice))
		{
			return;
		}
		
		GlobalGameData.TotalCoin -= GoldBoxPrice;
		PlayerPrefs.SetInt("TotalCoin",GlobalGameData.TotalCoin);
		TotalCoinText.SetUpCount(GlobalGameData.TotalCoin+GoldBoxPrice,GlobalGameData.TotalCoin);
		theStoreMenu.GetBox(BoxType.BoxGold,0);
		
		theStoreMenu.ShowBlackMask();
	}

	void BuyRandomBox()
	{

		if(GlobalGameData.StorePageBlockUI)
		{
			return;
		}
		if(!CheckIsGoldEnough(RandomBoxPrice))
		{
			return;
		}

			
			

		GlobalGameData.TotalGoldCoin -= RandomBoxPrice;
		PlayerPrefs.SetInt("TotalGoldCoin",GlobalGameData.TotalGoldCoin);
		TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin+RandomBoxPrice,GlobalGameData.TotalGoldCoin);
		// With thresholds 0.68, 0.91 and 0.995 the odds are about 68% wood, 23% tong, 8.5% silver
		// and 0.5% gold; r = 0.95 gives silver. Wood boxes come only from this random draw.
		float r = UnityEngine.Random.Range(0f,1f);
		BoxType BoxGetType = BoxType.BoxWood;

		if(r<0.68f)
		{
			BoxGetType = BoxType.BoxWood;
		}
		else if(r<0.91f)
		{
			BoxGetType = BoxType.BoxTong;
		}
		else if(r<0.995f)
		{
			BoxGetType = BoxType.BoxSilver;
		}
		else
		{
			BoxGetType = BoxType.BoxGold;
		}

		theStoreMenu.GetBox(BoxGetType,0);
		
		theStoreMenu.ShowBlackMask();

		
	}
}
