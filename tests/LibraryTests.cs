/*
 * Exercises the support libraries one piece at a time: the object pool, typed preferences, screen
 * rates, ad cache paths and files, and the saved local ad list. It also covers device queries,
 * calls into the Android activity, analytics events, the notification dialog, the Java message
 * relay, the scene singleton and debug-only logging. Most tests call the library directly and read
 * values back from the device, activity or prefs objects it uses. The dialog test instead taps
 * screen positions and lets frames run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AndroidDevice;
using Lantevan.Base;
using Lantevan.BannerAd;
using UnityEngine;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void L1_PoolReusesFreeElementsAndCreatesWhenEmpty()
    {
        int made = 0;
        List<int> freed = new List<int>(), taken = new List<int>();
        // The factory counts up, so created elements are 1, 2, 3 in order. The two hooks record
        // every element freed or taken.
        Pool<int> pool = new Pool<int>(() => ++made) { WhenFree = freed.Add, WhenBusy = taken.Add };
        // Creating two elements puts [1, 2] on the free list and fires the free hook for each.
        pool.IncreaseFreeElement(2);
        Assert.Equal(new[] { 1, 2 }, pool.FreeList);
        // The first free element (1) is taken, then the only one left (2). With the free list
        // empty, the factory makes 3.
        Assert.Equal(1, pool.GetFreeElement());
        Assert.Equal(2, pool.GetFreeElementRandom());
        Assert.Equal(3, pool.GetFreeElement());
        // Trace: FreeElement(1) gives free [1]; FreeAll adds 2 and 3. The freed log is therefore
        // 1, 2 from creation, then 1, then 2, 3.
        pool.FreeElement(1);
        pool.FreeAll();
        Assert.Empty(pool.BusyList);
        Assert.Equal(new[] { 1, 2, 3 }, pool.FreeList);
        Assert.Equal(new[] { 1, 2, 1, 2, 3 }, freed);
        Assert.Equal(new[] { 1, 2, 3 }, taken);
    }

    [Fact]
    public void L2_PreferencesKeepTypedValuesWithDefaultsAndSaveToTheFile()
    {
        string file = Path.GetTempFileName();
        // Reopening the same file after Save shows that values persist, including a string with a
        // space.
        PlayerPrefs.Open(file);
        Assert.True(DefaultPreferenceUtil.GetBoolean("sound", true));
        DefaultPreferenceUtil.SetBoolean("sound", false);
        DefaultPreferenceUtil.SetInt("level", 3);
        DefaultPreferenceUtil.SetFloat("volume", 0.5f);
        DefaultPreferenceUtil.SetString("name", "a b");
        DefaultPreferenceUtil.Save();
        PlayerPrefs.Open(file);
        Assert.False(DefaultPreferenceUtil.GetBoolean("sound", true));
        Assert.Equal(3, DefaultPreferenceUtil.GetInt("level", 0));
        Assert.Equal(0.5f, DefaultPreferenceUtil.GetFloat("volume", 1f));
        Assert.Equal("a b", DefaultPreferenceUtil.GetString("name", string.Empty));
        // A key never set returns the given default.
        Assert.Equal(7, DefaultPreferenceUtil.GetInt("missing", 7));
        File.Delete(file);
    }

    [Fact]
    public void L3_ScreenRatesFollowTheOrientation()
    {
        // Portrait 960 × 1708 gives a rate of 2, and the long side's standard value is 854, half
        // of 1708. Landscape swaps the sides with the same results.
        Screen.width = 960;
        Screen.height = 1708;
        Assert.Equal(2f, ScreenUtil.rateX);
        Assert.True(ScreenUtil.isPortrait);
        Assert.Equal(854, ScreenUtil.STANDARD_HEIGHT);
        Screen.width = 1708;
        Screen.height = 960;
        Assert.Equal(2f, ScreenUtil.rate.x);
        Assert.Equal(2f, ScreenUtil.rateY);
        Assert.False(ScreenUtil.isPortrait);
        Assert.Equal(854, ScreenUtil.STANDARD_WIDTH);
    }

    [Fact]
    public void L4_AdCacheSavesByOrientationAndFindsFiles()
    {
        // The path is the package, an orientation suffix and .jpg under /sdcard/.gameAd/.
        Assert.Equal("/sdcard/.gameAd/com.x_PORTRAIT.jpg", GameADContacts.GenerateSavePathBy("com.x", true));
        Assert.Equal("/sdcard/.gameAd/com.x_LANDSCAPE.jpg", GameADContacts.GenerateSavePathBy("com.x", false));
        // After the reset, the current feature suffix is the portrait one.
        Assert.Equal(GameADContacts.SUFFIX_PORTRAIT, GameADContacts.currentFeatureAdSuffix);
        Assert.True(Directory.Exists(GameAdCache.CACHE_ICON_ROOT));
        // A unique file name keeps files left by other runs from affecting the checks. Both files
        // are deleted at the end.
        string name = "test-" + Guid.NewGuid() + ".png";
        Assert.False(GameAdCache.ExistIcon(name));
        File.WriteAllText(GameAdCache.CACHE_ICON_ROOT + name, "icon");
        File.WriteAllText(GameAdCache.CACHE_ROOT + name, "ad");
        Assert.True(GameAdCache.ExistIcon(name));
        Assert.True(GameAdCache.Exist(name));
        File.Delete(GameAdCache.CACHE_ICON_ROOT + name);
        File.Delete(GameAdCache.CACHE_ROOT + name);
    }

    [Fact]
    public void L5_LocalAdInfoPackageRoundTripsThroughPrefs()
    {
        // Nothing is saved in fresh prefs, so loading returns null.
        Assert.Null(LocalAdInfoPackage.LoadLocalAdInfoPackage());
        LocalAdInfoPackage package = new LocalAdInfoPackage();
        package.localAdInfoList.Add(new LocalAdInfo("com.a") { showCount = 2 });
        package.localAdInfoList.Add(new LocalAdInfo("com.b"));
        package.Save();
        LocalAdInfoPackage loaded = LocalAdInfoPackage.LoadLocalAdInfoPackage();
        Assert.Equal(2, loaded.Contains("com.a").showCount);
        Assert.Null(loaded.Contains("com.c"));
        // Contains returns the stored entry or null. A new com.b object compares equal to the
        // loaded one.
        Assert.True(loaded.Contains("com.b").Equals(new LocalAdInfo("com.b")));
        // Remove finds the saved com.a entry from a new object whose showCount differs, leaving
        // one entry.
        loaded.Remove(new LocalAdInfo("com.a"));
        Assert.Null(loaded.Contains("com.a"));
        Assert.Single(loaded.localAdInfoList);
    }

    [Fact]
    public void L6_PlatformReadsTheDevice()
    {
        // Registers an extra installed package for isInstalled to find.
        Device.InstalledPackages.Add("com.other.game");
        Assert.Equal(Device.PackageName, PlatformUtil.packageName);
        Assert.Equal("US", PlatformUtil.country);
        Assert.Equal("English", PlatformUtil.language);
        Assert.True(PlatformUtil.isInstalled("com.other.game"));
        Assert.False(PlatformUtil.isInstalled("com.missing"));
    }

    [Fact]
    public void L7_ThirdPartCallsReachTheActivity()
    {
        UnityAndroidActivity activity = UnityPlayer.currentActivity;
        ThirdPartUtil.SetDebug(true);
        Assert.True(FelDebug.DEBUG);
        ThirdPartUtil.ShowOfferWall();
        // Each ShowOfferWall call raises the activity's count by one.
        Assert.Equal(1, activity.OfferWallShown);
        ThirdPartUtil.ShowAdMob();
        // SetAdMobPosition(10, 20) leaves the banner's y at 20.
        ThirdPartUtil.SetAdMobPosition(10, 20);
        Assert.True(activity.BannerShown);
        Assert.Equal(20, activity.BannerY);
        ThirdPartUtil.HideAdMob();
        Assert.False(activity.BannerShown);
    }

    [Fact]
    public void L8_AnalyticsEventsCarryTheirPairs()
    {
        Assert.Equal(Device.DeviceId, ApsalarUtil.udid);
        ApsalarUtil.Event("Level", "score", 12, "car", "Fly");
        // The event is recorded as its name, a space, then the pairs as a JSON object in the order
        // given. Numbers are unquoted and strings quoted.
        Assert.Equal("Level {\"score\":12,\"car\":\"Fly\"}", Apsalar.Events[0]);
    }

    [Fact]
    public void L9_NotificationDialogDrawsAndTheAnswerIsSentToTheDevice()
    {
        Load("Store");
        FTNotificationEnable dialog = Find("FTNotificationEnable").GetComponent<FTNotificationEnable>();
        dialog.Show();
        Engine.Frame();
        // After one frame the dialog has drawn its content element through GUI.
        Assert.Contains(GUI.Drawn, d => d.Key.name == "content");
        // Taps land 10 units inside the rectangles at (15, 350) and (300, 345) relative to the
        // dialog. The first sends false at once and hides the dialog on the next frame; the second
        // sends true.
        Tap(dialog.transform.position.x + 15 + 10, dialog.transform.position.y + 350 + 10);
        Assert.False(UnityPlayer.currentActivity.NotificationEnabled);
        Engine.Frame();
        Assert.False(dialog.gameObject.activeSelf);
        dialog.Show();
        Engine.Frame();
        Tap(dialog.transform.position.x + 300 + 10, dialog.transform.position.y + 345 + 10);
        Assert.True(UnityPlayer.currentActivity.NotificationEnabled);
    }

    static void Tap(float guiX, float guiY)
    {
        // GUI y counts down from the top and mouse y up from the bottom, so y is flipped with
        // Screen.height. One frame pressed, then one frame released.
        Input.mousePosition = new Vector3(guiX, Screen.height - guiY, 0);
        Input.touching = true;
        Engine.Frame();
        Input.touching = false;
        Engine.Frame();
    }

    /// <summary>
    /// Receives the relayed method name; SendMessage finds the private Ping by name.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public string Heard;
        void Ping() { Heard = "ping"; }
    }

    [Fact]
    public void L10_MessageReceiverNamesItselfAndRelaysJavaMessages()
    {
        GameObject go = new GameObject("Receiver");
        Probe probe = go.AddComponent<Probe>();
        // Adding the receiver renames its object, so the Java side can address it by that name.
        // The relayed "Ping" reaches the probe on the same object.
        go.AddComponent<AndroidMessageReceiver>();
        Assert.Equal("AndroidMessageReceiver", go.name);
        UnityPlayer.UnitySendMessage("AndroidMessageReceiver", "AndroidMsgReceiver", "Ping");
        Assert.Equal("ping", probe.Heard);
    }

    class Solo : SingletonMonoBehaviour<Solo> { }

    [Fact]
    public void L11_SingletonIsFoundInTheSceneAndClearedOnDestroy()
    {
        // Without a Solo in the scene, the instance is null. Once one is added it is found, and
        // destroying it clears the instance after a frame.
        Assert.Null(Solo.instance);
        Solo solo = new GameObject("Solo").AddComponent<Solo>();
        Assert.Same(solo, Solo.instance);
        UnityEngine.Object.Destroy(solo.gameObject);
        Engine.Frame();
        Assert.Null(Solo.instance);
    }

    [Fact]
    public void L12_DebugLogOnlyInDebugBuilds()
    {
        // The reset leaves isDebugBuild false, so the first message is dropped and only "loud"
        // reaches Log.
        DebugUtil.Log("quiet");
        Debug.isDebugBuild = true;
        DebugUtil.Log("loud");
        Assert.Equal(new[] { "loud" }, Log);
    }
}
