/*
 * Checks store rules through the StoreMenu scene objects. Inputs are ignored while the UI is
 * blocked or a page is sliding, and the store tutorial allows only its own steps. Car trials run
 * out and lock the car, and daily limits are keyed on day of year. Payments are blocked, upgrades
 * need the car, money and a free level, and box rewards are bounded. Most tests open the store
 * with given coin and gold totals through OpenStore, send button messages by object name and read
 * the results back from PlayerPrefs. Prices are checked through the coin totals left over.
 */
using System;
using System.Linq;
using AndroidDevice;
using UnityEngine;
using Xunit;

public class StoreRuleTests : GameTest
{
    [Fact]
    public void StoreGatesIgnoreInputWhileBlockedOrMoving()
    {
        // Opens with 50000 coins and 1000 gold. With StorePageBlockUI set, menu buttons, swipes
        // and upgrade buttons all leave the page, the scene and the coins unchanged.
        StoreMenuControl store = OpenStore(50000, 1000);
        GlobalGameData.StorePageBlockUI = true;
        Send("StoreMenu", "OnItems");
        Send("StoreMenu", "OnGetCoins");
        Send("StoreMenu", "OnPlay");
        Do("swipe left");
        Assert.Equal(PageState.Page_Vehicles, store.CurState);
        Assert.Equal(0, store.CurVehiclePageIndex);
        Assert.Equal("Store", Engine.LoadedScene);
        Send("Upgrade.Car7", "DoUpgrade2");
        Assert.Equal(50000, PlayerPrefs.GetInt("TotalCoin"));
        GlobalGameData.StorePageBlockUI = false;
        // The second page-left comes while the first slide is still moving and is ignored, so the
        // index moves from 0 to 1 only. OnBack during the slide is ignored too.
        Send("StoreMenu", "OnPageLeft");
        Send("StoreMenu", "OnPageLeft");
        Send("StoreMenu", "OnBack");
        Assert.Equal(1, store.CurVehiclePageIndex);
        Assert.True(store.isMovingPage);
        Run(1);
        Assert.False(store.isMovingPage);
        Assert.Equal("Store", Engine.LoadedScene);
    }

    [Fact]
    public void TutorialStoreOnlyTakesItsOwnSteps()
    {
        // The tutorial is passed but the store guide is not, so the store starts its own guide.
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("PiLi_Unlocked", 1);
        PlayerPrefs.SetInt("LastOpenDay", 0);
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleStore");
        Run(6);
        // Opening the store in the tutorial resets the stored PiLi unlock to 0 and does not give
        // the daily box, so LastOpenDay stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("PiLi_Unlocked"));
        Assert.Equal(0, PlayerPrefs.GetInt("LastOpenDay"));
        // Menu buttons, back and swipes outside the current guide step change neither scene nor
        // page, and the guide stays on step 0.
        Send("StoreMenu", "OnPlay");
        Send("StoreMenu", "OnMission");
        Send("StoreMenu", "OnVehicles");
        Send("StoreMenu", "OnBack");
        Do("swipe right");
        Run(1);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.True(Shown("StoreGuide.Step0"));
        Assert.False(Shown("StoreTasks"));
        Assert.Equal(0, Get<StoreMenuControl>("StoreMenu").CurVehiclePageIndex);
        Do("swipe left");
        Run(1);
        Assert.Equal(0, Get<StoreMenuControl>("StoreMenu").CurVehiclePageIndex);
    }

    [Fact]
    public void TrialsCountDownAndThenTheCarIsLocked()
    {
        OpenStore();
        // Page 3 holds Fly. The Try marker is on frame 1 while trials remain.
        TurnPages(3);
        Assert.Equal(1, Get<PackedSprite>("Upgrade.Fly.Try").CurrentAnim);
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        // The first trial run sets CarFlyTryTime to 1 and plays the car as a trial.
        Assert.Equal(1, PlayerPrefs.GetInt("CarFlyTryTime"));
        Assert.True(GlobalGameData.IsTryingCar);
        CarControl car = GlobalGameData.CurrentCarObject;
        // Trial HP is taken from AllSkillInfo.AllSkills[3,4,5] plus one, times 50. MP is 5 * 70 +
        // 50 = 400.
        Assert.Equal(((int)AllSkillInfo.AllSkills[3, 4, 5] + 1) * 50, car.HPMax);
        Assert.Equal(5 * 70 + 50, car.MPMax);
        Assert.Equal(1, car.thePressLargeCar);

        OpenStore();
        TurnPages(3);
        // After one trial the marker switches to frame 0, and the second run takes the counter to
        // 0.
        Assert.Equal(0, Get<PackedSprite>("Upgrade.Fly.Try").CurrentAnim);
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal(0, PlayerPrefs.GetInt("CarFlyTryTime"));

        OpenStore();
        TurnPages(3);
        // With no trials left the Try marker is hidden and the lock is shown. Play then stays in
        // the store and starts no trial.
        Assert.False(Get<UnityEngine.Renderer>("Upgrade.Fly.Try").enabled);
        Assert.True(Get<UnityEngine.Renderer>("Upgrade.Fly.LockIcon").enabled);
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.False(GlobalGameData.IsTryingCar);
    }

    [Fact]
    public void DailyLimitsHoldUntilAnotherDay()
    {
        // Buying double coin is refused while LastBuyDoubleDay equals today and allowed once it is
        // set to yesterday.
        PlayerPrefs.SetInt("LastBuyDoubleDay", DateTime.Now.DayOfYear);
        OpenStore(5000);
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Send("ItemShop", "BuyCoinDouble");
        Assert.Equal(0, PlayerPrefs.GetInt("ItemCoinDoubleCount"));
        PlayerPrefs.SetInt("LastBuyDoubleDay", DateTime.Now.DayOfYear - 1);
        // Leaving and reopening the Items page lets the shop read the changed day.
        Send("StoreMenu", "OnBack");
        Run(1.5f);
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Send("ItemShop", "BuyCoinDouble");
        Assert.Equal(1, PlayerPrefs.GetInt("ItemCoinDoubleCount"));

        // The daily box shows when LastOpenDay differs from today. A day ahead of today counts
        // too.
        PlayerPrefs.SetInt("LastOpenDay", DateTime.Now.DayOfYear - 1);
        OpenStore(0, 0, dailyBoxTaken: false);
        Run(1);
        Assert.True(Shown("DayReward"));
        // Six seconds lets the box finish and save today, so the next opening shows nothing.
        Run(6);
        OpenStore(0, 0, dailyBoxTaken: false);
        Run(1);
        Assert.False(Shown("DayReward"));
        PlayerPrefs.SetInt("LastOpenDay", DateTime.Now.DayOfYear + 1);
        OpenStore(0, 0, dailyBoxTaken: false);
        Run(1);
        Assert.True(Shown("DayReward"));
    }

    [Fact]
    public void PurchasesWaitWhileTheUiIsBlockedAndTheLastProductSellsNothing()
    {
        OpenStore();
        Send("StoreMenu", "OnGetCoins");
        Run(1.5f);
        GlobalGameData.StorePageBlockUI = true;
        // While the UI is blocked, neither the coin purchase nor the Weibo link records a payment
        // or opens a URL.
        Send("CoinShop", "BuyCoin2");
        Send("CoinShop", "GetWeiBoCoin");
        Assert.Empty(UnityPlayer.currentActivity.Payments);
        Assert.Empty(Application.OpenedURLs);
        GlobalGameData.StorePageBlockUI = false;
        // BuyCoin7 records no payment, even with the block cleared.
        Send("CoinShop", "BuyCoin7");
        Assert.Empty(UnityPlayer.currentActivity.Payments);
        // BuyCoin6 sends product ft_carcraft_golden_6. The store answers unpaid, so gold stays 0
        // and the billing log line ends with "not paid]".
        Send("CoinShop", "BuyCoin6");
        Run(2);
        Assert.Equal(new[] { "ft_carcraft_golden_6" }, UnityPlayer.currentActivity.Payments);
        Assert.Equal(0, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.EndsWith("not paid]", Log.Single(l => l.StartsWith("[billing")));
    }

    [Fact]
    public void UpgradesNeedTheCarTheMoneyAndAFreeStar()
    {
        PlayerPrefs.SetInt("PiLi_Unlocked", 1);
        PlayerPrefs.SetInt("UsingCar", 1);
        // 100500 coins and 3 gold. The PiLi level-2 upgrade costs 500, which leaves the 100000 the
        // coin arithmetic below starts from.
        OpenStore(100500, 3);
        Send("Upgrade.PiLi", "DoUpgrade2");
        Assert.Equal(2, PlayerPrefs.GetInt("PiLi_Upgrade2"));
        Send("StoreMenu", "OnPageRight");
        Run(1);
        // Car7 upgrade 1 is paid in gold. With only 3 gold it stays at level 1 and the gold
        // counter plays its shake animation.
        Send("Upgrade.Car7", "DoUpgrade1");
        Assert.Equal(1, PlayerPrefs.GetInt("Car7_Upgrade1", 1));
        Assert.True(Get<CoinTextChange>("TotalGoldCoinText").animation.isPlaying);
        // Six presses take Car7 upgrade 2 from 1 to its cap of 5. Four succeed for 500 + 1000 +
        // 3000 + 5000 = 9500, and the price label then goes empty.
        for (int i = 0; i < 6; i++) Send("Upgrade.Car7", "DoUpgrade2");
        Assert.Equal(5, PlayerPrefs.GetInt("Car7_Upgrade2"));
        Assert.Equal(100000 - 500 - 1000 - 3000 - 5000, PlayerPrefs.GetInt("TotalCoin"));
        Assert.Equal(string.Empty, Text("Upgrade.Car7.Upgrade2Btn.UpgradeBuyText"));
        TurnPages(2);
        // Muscle is not owned, so its upgrade writes no key at all.
        Send("Upgrade.Muscle", "DoUpgrade3");
        Assert.False(PlayerPrefs.HasKey("Muscle_Upgrade3"));
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        // Five magnet presses reach level 5. Four succeed for 2000 + 5000 + 10000 + 20000, leaving
        // 100000 - 9500 - 37000 = 53500.
        for (int i = 0; i < 5; i++) Send("ItemShop", "BuyUpgradeMagnet");
        Assert.Equal(5, PlayerPrefs.GetInt("MagnetUpgradeLevel"));
        Assert.Equal(100000 - 9500 - 2000 - 5000 - 10000 - 20000, PlayerPrefs.GetInt("TotalCoin"));
    }

    [Fact]
    public void BoxRewardsFollowTheirTypeAndRoundToHundreds()
    {
        Load("Store");
        GameObject prefab = Get<StoreMenuControl>("StoreMenu").Box;
        // Opens every box type under twelve fixed random seeds. The cap arrays are indexed by
        // (int)type, so the four types must map to 0 to 3 in the order listed.
        foreach (BoxType type in new[] { BoxType.BoxWood, BoxType.BoxTong, BoxType.BoxSilver, BoxType.BoxGold })
            for (int seed = 1; seed <= 12; seed++)
            {
                UnityEngine.Random.seed = seed;
                int coins = PlayerPrefs.GetInt("TotalCoin"), gold = PlayerPrefs.GetInt("TotalGoldCoin");
                int items = PlayerPrefs.GetInt("ItemOpenDashCount") + PlayerPrefs.GetInt("ItemMegaOpenDashCount") + PlayerPrefs.GetInt("ItemLifeCount");
                OpenBox box = ((GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity)).GetComponent<OpenBox>();
                box.SetBoxType(type);
                box.Open(0);
                Run(0.6f);
                int addCoins = PlayerPrefs.GetInt("TotalCoin") - coins, addGold = PlayerPrefs.GetInt("TotalGoldCoin") - gold;
                int addItems = PlayerPrefs.GetInt("ItemOpenDashCount") + PlayerPrefs.GetInt("ItemMegaOpenDashCount") + PlayerPrefs.GetInt("ItemLifeCount") - items;
                // Coin rewards are whole hundreds.
                Assert.Equal(0, addCoins % 100);
                int[] maxCoins = { 900, 1900, 5800, 19800 }, maxGold = { 9, 19, 58, 198 };
                Assert.InRange(addCoins, 0, maxCoins[(int)type]);
                Assert.InRange(addGold, 0, maxGold[(int)type]);
                Assert.InRange(addItems, 0, 1);
                // A wood box gives exactly one reward: coins, gold or a single item. Gold and
                // silver boxes each guarantee a minimum of coins or of gold.
                if (type == BoxType.BoxWood) Assert.Equal(1, (addCoins > 0 ? 1 : 0) + (addGold > 0 ? 1 : 0) + addItems);
                if (type == BoxType.BoxGold) Assert.True(addCoins >= 3000 || addGold >= 30);
                if (type == BoxType.BoxSilver) Assert.True(addCoins >= 1000 || addGold >= 10);
            }
        OpenBox fixedBox = ((GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity)).GetComponent<OpenBox>();
        int before = PlayerPrefs.GetInt("TotalCoin");
        fixedBox.SetBoxType(BoxType.BoxGold);
        // A fixed reward of 10000 is added by Open(1) at once, with no time run.
        fixedBox.SetFixedReward(10000);
        fixedBox.Open(1);
        Assert.Equal(before + 10000, PlayerPrefs.GetInt("TotalCoin"));
    }
}
