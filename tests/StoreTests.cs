/*
 * Walks through the store screens. The tests cover opening the store and its daily reward box, the
 * store tutorial, the vehicle carousel, trying and buying cars, upgrades, the item shop and reward
 * boxes, the coin shop with its billing, Weibo and offer-wall paths, and the sound toggles. Most
 * tests call OpenStore with coin and gold totals, send button messages to named scene objects,
 * advance time with Run so page slides and animations finish, and read the outcome from
 * PlayerPrefs, GlobalGameData, label text and sprite frames. The store blocks input while
 * StorePageBlockUI is set or a slide is moving, so each test runs the clock before the next press.
 */
using System;
using System.Linq;
using AndroidDevice;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    [Fact]
    public void S1_StoreOpensWithTheCurrenciesLockedUntilTheSlideEnds()
    {
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("StoreGuideOver", 1);
        PlayerPrefs.SetInt("TotalCoin", 1234);
        PlayerPrefs.SetInt("TotalGoldCoin", 56);
        // Marks today as already opened, so no daily box interrupts the test.
        PlayerPrefs.SetInt("LastOpenDay", DateTime.Now.DayOfYear);
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleStore");
        Assert.Equal("1234", Text("TotalCoinText"));
        Assert.Equal("56", Text("TotalGoldCoinText"));
        // Pressed while the store is still sliding in, OnItems is ignored. The same press works
        // 1.5 s later.
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Assert.False(Shown("Items"));
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Assert.True(Shown("Items"));
    }

    [Fact]
    public void S1_FirstOpeningOfTheDayOpensARewardBox()
    {
        // Opens with 1000 coins and 10 gold, and the daily box not yet taken.
        OpenStore(1000, 10, dailyBoxTaken: false);
        Run(0.7f);
        Assert.True(Shown("DayReward"));
        // The UI stays blocked while the reward box is open.
        Assert.True(GlobalGameData.StorePageBlockUI);
        Run(5);
        // After about 5.7 s the box has paid out, saved today as LastOpenDay, brought the coin
        // label up to date, and lifted the block.
        Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("LastOpenDay"));
        // A box may pay coins, gold or a dash item, so any one rising counts as paid.
        Assert.True(PlayerPrefs.GetInt("TotalCoin") > 1000 || PlayerPrefs.GetInt("TotalGoldCoin") > 10
            || PlayerPrefs.GetInt("ItemOpenDashCount") > 0);
        Assert.Equal(PlayerPrefs.GetInt("TotalCoin").ToString(), Text("TotalCoinText"));
        Assert.False(GlobalGameData.StorePageBlockUI);
        Assert.False(Shown("DayReward"));
        NoErrors();
    }

    [Fact]
    public void S2_StoreTutorialTeachesSwipeBuyAndPlay()
    {
        // The store guide is not marked done, so opening the store starts the guide.
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("TotalCoin", 10000);
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleStore");
        Run(2);
        Assert.True(Shown("StoreGuide.Step0"));
        // Buttons outside the guide step are ignored, so Items stays hidden.
        Send("StoreMenu", "OnItems");
        Assert.False(Shown("Items"));
        // Two OnGuideNext presses are needed before step 1 shows.
        Send("StoreMenu", "OnGuideNext");
        Send("StoreMenu", "OnGuideNext");
        Run(1.5f);
        Assert.False(Shown("StoreGuide.Step0"));
        Assert.True(Shown("StoreGuide.Step1"));
        Send("StoreMenu", "OnGuideNext");
        Run(1.5f);
        // The guide has the player swipe to the PiLi page and then asks for the purchase.
        Do("swipe left");
        Run(1.5f);
        Assert.True(Shown("Page.PiLi"));
        Assert.True(Shown("StoreGuide.Step3"));
        // In the guide, OnPlay on PiLi unlocks it and takes all 10000 coins.
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("PiLi_Unlocked"));
        Assert.Equal(0, PlayerPrefs.GetInt("TotalCoin"));
        Assert.True(Shown("StoreGuide.Step4"));
        // A second OnPlay ends the guide, loads the Game scene and plays PiLi.
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("StoreGuideOver"));
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.Equal(CarType.PiLi, GlobalGameData.CurrentCarType);
    }

    [Fact]
    public void S3_PagesSlideAndTheCarouselWraps()
    {
        StoreMenuControl store = OpenStore();
        // The carousel wraps: right from index 0 reaches index 8, the Last page, and a left swipe
        // from 8 returns to 0. That makes nine vehicle pages.
        Send("StoreMenu", "OnPageRight");
        Run(1);
        Assert.Equal(8, store.CurVehiclePageIndex);
        Assert.True(Shown("Page.Last"));
        Assert.False(Shown("Page.Car7"));
        Do("swipe left");
        Run(1);
        Assert.Equal(0, store.CurVehiclePageIndex);
        // The coin shop opens with the offer-wall and wait panels hidden, and logs an OpenShop
        // analytics event.
        Send("StoreMenu", "OnGetCoins");
        Run(1.5f);
        Assert.Equal(PageState.Page_GetCoins, store.CurState);
        Assert.DoesNotContain(new[] { "CoinShop.JFQDesc", "CoinShop.JFQAddCoin", "CoinShop.PleaseWait" }, Shown);
        Assert.Contains("OpenShop {}", Apsalar.Events);
        Send("StoreMenu", "OnBack");
        Run(1.5f);
        Assert.Equal(PageState.Page_Vehicles, store.CurState);
        // The mission page lists three tasks. While it is open OnItems is ignored, and OnBack
        // returns to the vehicle pages and hides the tasks.
        Send("StoreMenu", "OnMission");
        Assert.True(Shown("StoreTasks"));
        Assert.Equal(3, Get<TaskManager>("StoreTasks").Tasks.Count(t => t != null));
        Send("StoreMenu", "OnItems");
        Assert.Equal(PageState.Page_Task, store.CurState);
        Send("StoreMenu", "OnBack");
        Assert.Equal(PageState.Page_Vehicles, store.CurState);
        Assert.False(Shown("StoreTasks"));
        Run(1);
        // Pressing back from the vehicle pages returns to the title screen and hides the vehicle
        // line.
        Send("StoreMenu", "OnBack");
        Run(1);
        Assert.True(Shown("TitleAll"));
        Assert.False(Shown("VehicleLine"));
    }

    [Fact]
    public void S4_PlayTriesTheEndCarTwiceThenNeedsItBought()
    {
        StoreMenuControl store = OpenStore();
        // Page 4 holds End. Play on it starts a trial game and records one use in CarEndTryTime.
        TurnPages(4);
        Assert.Equal(1, Get<PackedSprite>("Upgrade.End.Try").CurrentAnim);
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.True(GlobalGameData.IsTryingCar);
        Assert.Equal(CarType.End, GlobalGameData.CurrentCarType);
        Assert.Equal(1, PlayerPrefs.GetInt("CarEndTryTime"));
        // Clearing the trial count and selection leaves End to be bought.
        PlayerPrefs.SetInt("CarEndTryTime", 0);
        PlayerPrefs.SetInt("UsingCar", 0);
        // Reopens with 100000 coins. The first OnPlay on the locked End buys it for 80000, leaving
        // 20000, and stays in the store. The second OnPlay starts a normal game with car 4
        // selected.
        store = OpenStore(100000);
        TurnPages(4);
        Assert.True(Get<UnityEngine.Renderer>("Upgrade.End.LockIcon").enabled);
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.Equal(1, PlayerPrefs.GetInt("End_Unlocked"));
        Assert.Equal(20000, PlayerPrefs.GetInt("TotalCoin"));
        Send("StoreMenu", "OnPlay");
        Run(1.5f);
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.False(GlobalGameData.IsTryingCar);
        Assert.Equal(4, PlayerPrefs.GetInt("UsingCar"));
    }

    [Fact]
    public void S5_CarPagesUpgradeInSilverOrGoldResetAndUnlock()
    {
        // 40000 coins and 10 gold. Upgrade 2 starts at level 1, shown as star 0 filled and the
        // other four empty, and costs 500.
        OpenStore(40000, 10);
        Assert.Equal("Increase the money  ", Text("Upgrade.Car7.SkillDesc10"));
        PackedSprite[] stars = Get<StarLogic>("Upgrade.Car7.Upgrade2Stars").UpgradeStars;
        Assert.Equal(new[] { 0, 1, 1, 1, 1 }, stars.Select(x => x.CurrentAnim));
        Assert.Equal("500", Text("Upgrade.Car7.Upgrade2Btn.UpgradeBuyText"));
        // One silver upgrade costs 500, raises the level to 2, fills star 1 and sets the next
        // price to 1000.
        Send("Upgrade.Car7", "DoUpgrade2");
        Assert.Equal(39500, PlayerPrefs.GetInt("TotalCoin"));
        Assert.Equal(2, PlayerPrefs.GetInt("Car7_Upgrade2"));
        Assert.Equal(0, stars[1].CurrentAnim);
        Assert.Equal("1000", Text("Upgrade.Car7.Upgrade2Btn.UpgradeBuyText"));
        // Upgrade 1 is paid in gold: 10 gold goes to 5 and the level goes to 2, with coins
        // unchanged.
        Send("Upgrade.Car7", "DoUpgrade1");
        Assert.Equal(5, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.Equal(2, PlayerPrefs.GetInt("Car7_Upgrade1"));
        Assert.Equal(40000 - 500, PlayerPrefs.GetInt("TotalCoin"));
        // DoReset returns upgrade 2 to level 1 and empties star 1 again.
        Send("Upgrade.Car7", "DoReset");
        Assert.Equal(1, PlayerPrefs.GetInt("Car7_Upgrade2"));
        Assert.Equal(1, stars[1].CurrentAnim);

        TurnPages(2);
        // Muscle costs 30000 and is locked. DoSelectCarOnly neither buys nor selects it.
        Assert.Equal("30000", Text("Upgrade.Muscle.PriceText"));
        Assert.True(Get<UnityEngine.Renderer>("Upgrade.Muscle.LockIcon").enabled);
        Send("Upgrade.Muscle", "DoSelectCarOnly");
        Assert.Equal(0, PlayerPrefs.GetInt("UsingCar"));
        // DoSelectCar buys Muscle, makes it car 2, leaves 39500 - 30000 = 9500, shows Go and logs
        // a BuyCar event.
        Send("Upgrade.Muscle", "DoSelectCar");
        Assert.Equal(1, PlayerPrefs.GetInt("Muscle_Unlocked"));
        Assert.Equal(2, PlayerPrefs.GetInt("UsingCar"));
        Assert.Equal(9500, PlayerPrefs.GetInt("TotalCoin"));
        Assert.True(Get<UnityEngine.Renderer>("Upgrade.Muscle.Go").enabled);
        Assert.Contains("BuyCar {\"car\":\"Muscle\"}", Apsalar.Events);

        // Fly has trials left, so Try shows rather than Go.
        TurnPages(1);
        Assert.True(Get<UnityEngine.Renderer>("Upgrade.Fly.Try").enabled);
        Assert.False(Get<UnityEngine.Renderer>("Upgrade.Fly.Go").enabled);
        // The info page blocks the UI until a touch closes it, and the closing marks Fly_Info as
        // seen.
        Send("Upgrade.Fly", "OnClickInfo");
        Assert.True(Shown("Upgrade.Fly.InfoPage"));
        Assert.True(GlobalGameData.StorePageBlockUI);
        Do("touch down");
        Do("touch up");
        Run(1);
        Assert.False(Shown("Upgrade.Fly.InfoPage"));
        Assert.False(GlobalGameData.StorePageBlockUI);
        Assert.Equal(1, PlayerPrefs.GetInt("Fly_Info"));
    }

    [Fact]
    public void S6_ItemShopSellsItemsOnceADayForDoubleCoinAndShakesWhenShort()
    {
        // 20000 coins and 600 gold. Life, dash and mega dash together cost 12000, leaving 8000.
        OpenStore(20000, 600);
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Send("ItemShop", "BuyLife");
        Send("ItemShop", "BuyDash");
        Send("ItemShop", "BuyMageDash");
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLifeCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemOpenDashCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemMegaOpenDashCount"));
        Assert.Equal(8000, GlobalGameData.TotalCoin);
        // Double coin sells once a day. The second press buys nothing, and the first costs 800,
        // leaving 7200.
        Send("ItemShop", "BuyCoinDouble");
        Send("ItemShop", "BuyCoinDouble");
        Assert.Equal(1, PlayerPrefs.GetInt("ItemCoinDoubleCount"));
        Assert.Equal(7200, GlobalGameData.TotalCoin);
        // The magnet's first upgrade takes it to level 2, fills star 1 and shows the next price of
        // 5000. ResetMagnetUpgrade returns it to level 1.
        Send("ItemShop", "BuyUpgradeMagnet");
        Assert.Equal(2, PlayerPrefs.GetInt("MagnetUpgradeLevel"));
        Assert.Equal(0, Get<StarLogic>("ItemShop.MagnetUpgradeStars").UpgradeStars[1].CurrentAnim);
        Assert.Equal("5000", Text("ItemShop.MagnetUpgradeBtn.UpgradeBuyText"));
        Send("ItemShop", "ResetMagnetUpgrade");
        Assert.Equal(1, PlayerPrefs.GetInt("MagnetUpgradeLevel"));
        // The random box costs 500 gold, taking 600 down to 100, and blocks the UI while it opens,
        // so BuyLife is ignored.
        Send("ItemShop", "BuyRandomBox");
        Assert.Equal(100, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.True(GlobalGameData.StorePageBlockUI);
        Send("ItemShop", "BuyLife");
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLifeCount"));
        Run(6);
        Assert.False(GlobalGameData.StorePageBlockUI);
        int gold = PlayerPrefs.GetInt("TotalGoldCoin");
        // After the box closes, a second box purchase leaves gold unchanged and shakes the gold
        // counter.
        Send("ItemShop", "BuyRandomBox");
        Assert.Equal(gold, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.True(Get<CoinTextChange>("TotalGoldCoinText").animation.isPlaying);
    }

    [Fact]
    public void S7_BoxRewardsAreSavedAndTheCountersCountUp()
    {
        OpenStore(1000, 0);
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        // The gold box costs 100 coins. Its reward, with each gold counted as 100 coins, comes to
        // at least 6000, and the coin part is whole hundreds.
        Send("ItemShop", "BuyGoldBox");
        Assert.Equal(900, PlayerPrefs.GetInt("TotalCoin"));
        Run(3);
        int coins = PlayerPrefs.GetInt("TotalCoin"), gold = PlayerPrefs.GetInt("TotalGoldCoin");
        Assert.True(coins - 900 + gold * 100 >= 6000);
        Assert.Equal(0, (coins - 900) % 100);
        // Three more seconds let the counters count up to the saved totals and the block lift.
        Run(3);
        Assert.Equal(coins.ToString(), Text("TotalCoinText"));
        Assert.Equal(gold.ToString(), Text("TotalGoldCoinText"));
        Assert.False(GlobalGameData.StorePageBlockUI);
        Send("StoreMenu", "OnBack");
        Run(1.5f);
        Assert.False(Shown("Items"));
    }

    [Fact]
    public void S8_CoinShopAsksTheStoreWhichAnswersUnpaid()
    {
        OpenStore(0, 150);
        Send("StoreMenu", "OnGetCoins");
        Run(1.5f);
        Assert.Equal("$1.99", Text("CoinShop.CoinTexts1"));
        // Each purchase records its product id with the payment layer in press order, and silver
        // and golden presses log click events with their amounts.
        Send("CoinShop", "BuyCoin1");
        Send("CoinShop", "BuyCoin4");
        Send("CoinShop", "BuyDoubleCoin");
        Assert.Equal(new[] { "ft_carcraft_silver_1", "ft_carcraft_golden_4", "ft_carcraft_silver_0" }, UnityPlayer.currentActivity.Payments);
        Assert.Contains("ClickShopItemSilver {\"count\":30000}", Apsalar.Events);
        Assert.Contains("ClickShopItemGolden {\"count\":500}", Apsalar.Events);
        // The store answers unpaid, so coins stay 0 and double coin stays off.
        Run(1);
        Assert.Equal(0, PlayerPrefs.GetInt("TotalCoin"));
        Assert.False(GlobalGameData.IsHaveDoubleCoin);
        // The exchange turns 100 gold into 10000 coins. With only 50 gold left the second press
        // fails and shakes the gold counter.
        Send("CoinShop", "BuyExchange");
        Assert.Equal(50, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.Equal(10000, PlayerPrefs.GetInt("TotalCoin"));
        Send("CoinShop", "BuyExchange");
        Assert.Equal(50, PlayerPrefs.GetInt("TotalGoldCoin"));
        Assert.True(Get<CoinTextChange>("TotalGoldCoinText").animation.isPlaying);
    }

    [Fact]
    public void S8_WeiboRewardsOnceAndTheOfferWallPaysItsScore()
    {
        OpenStore();
        Send("StoreMenu", "OnGetCoins");
        Run(1.5f);
        // The first Weibo press opens the Weibo URL and then offers 2012 coins. A second press no
        // longer shows the offer.
        Send("CoinShop", "GetWeiBoCoin");
        Assert.Equal(GlobalGameData.URL_WeiBo, Application.OpenedURLs.Single());
        Run(1.5f);
        Assert.True(Shown("CoinShop.JFQAddCoin"));
        Assert.Equal("2012", Text("CoinShop.JFQAddCoinCount"));
        Send("CoinShop", "OnAddJFQCoin");
        Assert.Equal(2012, PlayerPrefs.GetInt("TotalCoin"));
        Send("CoinShop", "GetWeiBoCoin");
        Run(1.5f);
        Assert.False(Shown("CoinShop.JFQAddCoin"));

        // The free-coin button opens the offer-wall description and blocks the UI. Going on to the
        // wall clears both.
        Send("CoinShop", "BuyCoinFree");
        Assert.True(Shown("CoinShop.JFQDesc"));
        Assert.True(GlobalGameData.StorePageBlockUI);
        Send("CoinShop", "OnGoToJFQ");
        Assert.False(Shown("CoinShop.JFQDesc"));
        Assert.False(GlobalGameData.StorePageBlockUI);
        // Each score message carries a comma-separated value pair. After a score of 300 and a
        // reduce message, the offer still reads 300, and accepting it adds 300 for 2012 + 300 =
        // 2312.
        Send("CoinShop", "ImmobViewQueryScore", "300,0");
        Send("CoinShop", "ImmobViewReduceScore", "1,0");
        Assert.Equal("300", Text("CoinShop.JFQAddCoinCount"));
        Send("CoinShop", "OnAddJFQCoin");
        Assert.Equal(2312, PlayerPrefs.GetInt("TotalCoin"));
    }

    [Fact]
    public void S9_SoundAndMusicTogglesAreKeptAndMute()
    {
        OpenStore();
        Run(1);
        // The sound toggle stores IsAudioOn = 0, switches the button state and silences effects,
        // but leaves the listener volume at 1.
        Send("AudioButtons", "OnAudioBtn");
        Assert.Equal(0, PlayerPrefs.GetInt("IsAudioOn", 1));
        Assert.Equal(1, Get<UIRadioBtn>("SoundButton").State);
        AudioManager.Instance.PlaySound("ButtonClick");
        Assert.False(AudioManager.Instance.GetSound("ButtonClick").isPlaying);
        Assert.Equal(1f, AudioListener.volume);
        // The music toggle stores the mute flag, hides the background music and drops the listener
        // volume to 0.
        Send("AudioButtons", "OnMusicBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("IsMuteAudioBG"));
        Assert.False(AudioManager.Instance.currtBG.gameObject.activeSelf);
        Assert.Equal(0f, AudioListener.volume);
        // Toggling both back restores volume 1, effect playback and the background music.
        Send("AudioButtons", "OnAudioBtn");
        Send("AudioButtons", "OnMusicBtn");
        Assert.Equal(1f, AudioListener.volume);
        AudioManager.Instance.PlaySound("ButtonClick");
        Assert.True(AudioManager.Instance.GetSound("ButtonClick").isPlaying);
        Assert.True(AudioManager.Instance.currtBG.gameObject.activeSelf);
    }
}
