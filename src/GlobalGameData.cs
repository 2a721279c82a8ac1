/*
 * Holds static state shared by all game scripts: game and gaming state, the current car, and
 * per-run counters (ThisTime*). It also holds best records (Best*), coin and item counts, and
 * flags for guide, store and audio. Fixed tables include upgrade defaults, purchase ids and
 * leaderboard ids. ResetValue clears the per-run counters, while RefreshCombo and
 * RefreshOneTimeBoost keep the run's highest values. UpdateBestRecord merges a run into
 * PlayerPrefs and reports three records to Game Center. Only the keys UpdateBestRecord writes are
 * stored; every other value lives in memory.
 */
using UnityEngine;

public static class GlobalGameData {

	public static GameState CurGameState = GameState.Gaming;		//当前游戏状态

	public static GamingState CurGamingState = GamingState.Normal;		//当前游戏环境

	/// <summary>
	/// 当前控制的汽车对象.
	/// </summary>
	public static CarControl CurrentCarObject;

	#region First Try Car
	public static int ThisTimeJumpPressCar = 0;

	public static int ThisTimeJumpTime = 0;

	public static bool FlyDead = false;
	#endregion


	//Equip相关
	public static int[] DefaultCarUpgrades1 = { 1, 2, 1, 2, 5, 3, 5, 7, 7 };

	public static int[] DefaultCarUpgrades2 = { 1, 1, 3, 2, 5, 3, 5, 2, 7 };

	public static int[] DefaultCarUpgrades3 = { 1, 2, 2, 3, 5, 3, 5, 3, 7 };

	public static float CurrentRunDistance = 0f;

	/// <summary>
	/// Distance covered in the latest frame. GeneratePrefabLogic adds it to its spawn counter when
	/// it is not spawning by time.
	/// </summary>
	public static float DeltaDistance = 0f;

	public static float ThisTimeBoostRunDistance = 0f;

	public static float ThisTimeOneTimeBoostRunDistance = 0f;

	public static int ThisTimeHitCarCount = 0;

	//运钞车
	public static int ThisTimeHitYunChaoCheCount = 0;
	//警车
	public static int ThisTimeHitJingCheCount = 0;
	//大卡车
	public static int ThisTimeHitDaKaCheCount = 0;
	//坦克
	public static int ThisTimeHitTankCount = 0;
	//陨石
	public static int ThisTimeHitByYunShiCount = 0;
	//路障
	public static int ThisTimeHitLuZhangCount = 0;

	public static float ThisTimeNoHitRunDistance = 0f;

	/// <summary>
	/// Starts true and is set back to true by ResetValue.
	/// </summary>
	public static bool IsInNoHitState = true;

	public static bool IsUsedFuHuo = false;

	public static int ThisTimeEscapeUFOCount = 0;

	public static int ThisTimeCombo = 0;

	public static TaskManager CurTaskManager;

	/// <summary>
	/// UpdateBestRecord touches only BestRunDistance, BestHitCarCount and BestCombo among these.
	/// </summary>
	public static float BestRunDistance = 0f;
	public static float BestBoostRunDistance = 0f;
	public static float BestOneTimeBoostRunDistance = 0f;
	public static int BestHitCarCount = 0;
	//运钞车
	public static int BestHitYunChaoCheCount = 0;
	//警车
	public static int BestHitJingCheCount = 0;
	//大卡车
	public static int BestHitDaKaCheCount = 0;
	//坦克
	public static int BestHitTankCount = 0;
	public static float BestNoHitRunDistance = 0f;
	public static int BestEscapeUFOCount = 0;
	public static int BestCombo = 0;
	

	/// <summary>
	/// GoldControl adds each collected coin's Value here.
	/// </summary>
	public static int ThisTimeCoin = 0;

	public static int TotalCoin = 0;

	public static int TotalGoldCoin = 0;

	public static CarType CurrentCarType = CarType.Fly;

	public static bool GoToStoreVehicle = true;

	public static int ItemLifeCount = 0;

	public static int ItemOpenDashCount = 0;

	public static int ItemMegaOpenDashCount = 0;

	public static int ItemCoinDoubleCount = 0;

	public static GameObject CurFeiDie = null;
	

	public static int[] TaskIndexes = new int[] { 0, 1, 2 };

	public static float[] MagnetLastTime = new float[] { 15, 20, 25, 30, 40 };

	public static bool StorePageBlockUI = false;

	public static bool HaveComboLine = false;

	public static bool IsInGuide = false;

	public static int GuideCarStep = 0;

	public static int ThisTimeTankBulletKill = 0;

	public static bool IsTryingCar = false;

	public static bool IsStoreInGuide = false;

	public static int[] OverBox = new int[5];

	public static bool IsOpeningBox = false;

	public static bool IsGoToStore = false;

	/// <summary>
	/// An int flag, where 1 means on. GoldControl's homing pickup plays its sound only when this is
	/// 1.
	/// </summary>
	public static int IsAudioOn = 1;

	public static int IsMuteAudioBG = 0;

	public static int PromptRatingCoinCount = 500;

	public static bool IsToShowPromptRating = false;

	public static bool IsProductListReceived = false;

	public static string URL_WeiBo = "https://social.example/studio-page";

	public static bool IsADShowed = false;

	public static bool IsUsingAdWall = true;

	public static bool IsInDebug = false;

	/// <summary>
	/// Clears the run's counts and flags. Coin totals, item counts and the Best* values are left
	/// untouched.
	/// </summary>
	public static void ResetValue() {
		ThisTimeTankBulletKill = 0;
		
		CurrentRunDistance = 0f;
		ThisTimeBoostRunDistance = 0f;
		ThisTimeOneTimeBoostRunDistance = 0f;

		DeltaDistance = 0f;
		
		ThisTimeCoin = 0;

		ThisTimeHitCarCount = 0;
		//运钞车
		ThisTimeHitYunChaoCheCount = 0;
		//警车
		ThisTimeHitJingCheCount = 0;
		//大卡车
		ThisTimeHitDaKaCheCount = 0;
		//坦克
		ThisTimeHitTankCount = 0;
		//陨石
		ThisTimeHitByYunShiCount = 0;
		//路障
		ThisTimeHitLuZhangCount = 0;

		ThisTimeNoHitRunDistance = 0f;

		IsInNoHitState = true;

		IsUsedFuHuo = false;
		ThisTimeEscapeUFOCount = 0;

		ThisTimeCombo = 0;

		ThisTimeJumpPressCar = 0;

		ThisTimeJumpTime = 0;

		FlyDead = false;

		IsToShowPromptRating = false;
		
		// Checked for null because no task manager may be set. SetActiveRecursively deactivates
		// its children as well.
		if (CurTaskManager != null) {
			CurTaskManager.ResetCurTaskPreState();
			CurTaskManager.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Keeps the largest value seen. If the current combo is 12 and 8 arrives, it stays 12.
	/// </summary>
	public static void RefreshCombo(int newCombo) {
		ThisTimeCombo = Mathf.Max(ThisTimeCombo, newCombo);
	}

	public static void RefreshOneTimeBoost(float boostDistance) {
		ThisTimeOneTimeBoostRunDistance = Mathf.Max(ThisTimeOneTimeBoostRunDistance, boostDistance);
	}

	/// <summary>
	/// Writes only on a strictly greater value, so a tie causes no PlayerPrefs write. The int
	/// overload below follows the same rule.
	/// </summary>
	private static void UpdateSingleRecord(float curValue, ref float bestValue, string key) {
		if (curValue > bestValue) {
			PlayerPrefs.SetFloat(key, curValue);
			bestValue = curValue;
		}
	}

	private static void UpdateSingleRecord(int curValue, ref int bestValue, string key) {		
		if (curValue > bestValue) {
			PlayerPrefs.SetInt(key, curValue);
			bestValue = curValue;
		}
	}

	public static string URL_NinjaMustDie = "https://store.example/app/game-one";
	public static string URL_NinjaEye = "https://store.example/app/game-two";
	public static string URL_HungryBirds = "https://store.example/app/game-three";
	public static string URL_Santa = "https://store.example/app/game-four";
	public static string ThisGameURL = "https://store.example/app/this-game";

	public static string[] CoinPrices = new string[] {
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty
	};

	public static string AdWall = "AdWall";

	public static string AdWallAdId = "YOUR_AD_WALL_ID";

	public static int DeadTime = 0;

	public static bool IsHaveDoubleCoin = false;


	/// <summary>
	/// Steps run in this order: update the three bests, add this run to the lifetime totals, reload
	/// the bests from PlayerPrefs so memory matches storage, then report them.
	/// </summary>
	public static void UpdateBestRecord() {
		UpdateSingleRecord(CurrentRunDistance, ref BestRunDistance, "BestRunDistance");
		UpdateSingleRecord(ThisTimeHitCarCount, ref BestHitCarCount, "BestHitCarCount");
		UpdateSingleRecord(ThisTimeCombo, ref BestCombo, "BestCombo");
		// The totals grow on every call, so calling this twice for one run counts that run twice.
		PlayerPrefs.SetFloat("TotalRunDistance", 
			PlayerPrefs.GetFloat("TotalRunDistance", 0f) + CurrentRunDistance);

		PlayerPrefs.SetInt("TotalHitCar", 
			PlayerPrefs.GetInt("TotalHitCar", 0) + ThisTimeHitCarCount);

		BestRunDistance = PlayerPrefs.GetFloat("BestRunDistance", 0f);
		BestCombo = PlayerPrefs.GetInt("BestCombo", 0);
		BestHitCarCount = PlayerPrefs.GetInt("BestHitCarCount", 0);

		// Distance is reported in tenths and truncated by the int cast. For example, 123.45
		// becomes 1234.
		GameCenterBinding.reportScore((int)(BestRunDistance * 10), LBID_BestRunDistance);
		GameCenterBinding.reportScore(BestCombo, LBID_BestCombo);
		GameCenterBinding.reportScore(BestHitCarCount, LBID_BestHitCarCount);
	}

	//IAP
	public static string[] IAP_GetCoinIDs = new string[] {
		"NewTheEndEscapeDoubleCoin",
		"NewTheEndEscape30000SilverCoins",
		"NewTheEndEscape100000SilverCoins",
		"NewTheEndEscape300000SilverCoins",
		"NewTheEndEscape500GoldenCoins",
		"NewTheEndEscape2000GoldenCoins",
		"NewTheEndEscape300000SilverCoinsAnd3000GoldenCoins"
	};
	
	public static string LBID_BestRunDistance = "TheEndEscape_BestRunDistance";
	public static string LBID_BestCombo = "TheEndEscape_BestCombo";
	public static string LBID_BestHitCarCount = "TheEndEscape_BestHitCarCount";

	public static bool IsEnglishVersion = true;

	public static float Sensitivity = 0.5f;

	#region 汽车相关
	/// <summary>
	/// Returns the enum member's name for the listed values and an empty string for any other
	/// value.
	/// </summary>
	public static string GetCarName(CarType carType) {
		switch (carType) {
		case CarType.Car7:
			return "Car7";

		case CarType.PiLi:
			return "PiLi";

		case CarType.Muscle:
			return "Muscle";

		case CarType.Fly:
			return "Fly";

		case CarType.End:
			return "End";

		case CarType.LBJN:
			return "LBJN";

		case CarType.Bat:
			return "Bat";

		case CarType.Tank:
			return "Tank";

		case CarType.Last:
			return "Last";

		}
		return string.Empty;
	}
	#endregion

	/// <summary>
	/// Returns true only when width divided by height lies strictly between 0.7 and 0.8. A 768x1024
	/// screen gives 0.75 and returns true. The same screen in landscape gives 1.33 and returns
	/// false.
	/// </summary>
	public static bool IsIpad() {
		float width = Screen.width;
		float height = Screen.height;
		if (width / height > 0.7f && width / height < 0.8f) {
			return true;
		} else {
			return false;
		}
	}
}
