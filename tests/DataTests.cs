/*
 * Checks the static game data in GlobalGameData. ResetValue must clear the per-run counters and
 * flags while keeping the coin total. The combo and boost bests must keep the larger value, and
 * UpdateBestRecord must store bests, add up totals and report leaderboard scores. The tests also
 * cover car names, the iPad screen check and the texts BasicSample hands to SampleUI.
 */
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void G15_ResetValueClearsEveryRunCounterIncludingTheOneTimeBoost()
    {
        GlobalGameData.ThisTimeCoin = 5;
        GlobalGameData.ThisTimeHitCarCount = 3;
        GlobalGameData.ThisTimeHitTankCount = 1;
        GlobalGameData.ThisTimeJumpPressCar = 2;
        GlobalGameData.ThisTimeTankBulletKill = 4;
        GlobalGameData.ThisTimeOneTimeBoostRunDistance = 31f;
        GlobalGameData.IsInNoHitState = false;
        GlobalGameData.IsUsedFuHuo = true;
        GlobalGameData.TotalCoin = 900;
        GlobalGameData.ResetValue();
        Assert.Equal(0, GlobalGameData.ThisTimeCoin + GlobalGameData.ThisTimeHitCarCount + GlobalGameData.ThisTimeHitTankCount
            + GlobalGameData.ThisTimeJumpPressCar + GlobalGameData.ThisTimeTankBulletKill);
        Assert.Equal(0f, GlobalGameData.ThisTimeOneTimeBoostRunDistance);
        // IsInNoHitState was set false above, so true here shows ResetValue sets it back rather
        // than leaving it alone.
        Assert.True(GlobalGameData.IsInNoHitState);
        Assert.False(GlobalGameData.IsUsedFuHuo);
        // TotalCoin was 900 before the reset, so this shows the lifetime total survives it.
        Assert.Equal(900, GlobalGameData.TotalCoin);
    }

    [Fact]
    public void G15_BestsKeepTheHighestAndTheRecordAddsUpAndReports()
    {
        GlobalGameData.RefreshCombo(12);
        GlobalGameData.RefreshCombo(8);
        Assert.Equal(12, GlobalGameData.ThisTimeCombo);
        GlobalGameData.RefreshOneTimeBoost(5f);
        GlobalGameData.RefreshOneTimeBoost(2f);
        Assert.Equal(5f, GlobalGameData.ThisTimeOneTimeBoostRunDistance);

        PlayerPrefs.SetInt("BestCombo", 20);
        GlobalGameData.BestCombo = 20;
        GlobalGameData.CurrentRunDistance = 123.45f;
        GlobalGameData.ThisTimeHitCarCount = 4;
        GlobalGameData.UpdateBestRecord();
        // The same run is recorded twice. The best distance stays 123.45 while the totals add up,
        // 123.45 + 123.45 = 246.9 and 4 + 4 = 8.
        GlobalGameData.UpdateBestRecord();
        Assert.Equal(123.45f, PlayerPrefs.GetFloat("BestRunDistance"));
        Assert.Equal(20, PlayerPrefs.GetInt("BestCombo"));
        // Compared to three decimal places because the float sum need not equal 246.9 exactly.
        Assert.Equal(246.9f, PlayerPrefs.GetFloat("TotalRunDistance"), 3);
        Assert.Equal(8, PlayerPrefs.GetInt("TotalHitCar"));
        // A run of 123.45 is reported as the integer 1234, not as the float distance.
        Assert.Equal(1234, GameCenterBinding.Scores[GlobalGameData.LBID_BestRunDistance]);
        Assert.Equal(20, GameCenterBinding.Scores[GlobalGameData.LBID_BestCombo]);
    }

    [Fact]
    public void G15_CarNamesAndTheIpadScreen()
    {
        Assert.Equal("LBJN", GlobalGameData.GetCarName(CarType.LBJN));
        Assert.Equal("Car7", GlobalGameData.GetCarName(CarType.Normal));
        // An undefined car type, cast from 20, gives an empty name instead of throwing.
        Assert.Equal(string.Empty, GlobalGameData.GetCarName((CarType)20));
        Assert.False(GlobalGameData.IsIpad());
        Screen.width = 768;
        // Portrait 768 by 1024 counts as an iPad, but the same size in landscape does not, so the
        // check depends on orientation.
        Screen.height = 1024;
        Assert.True(GlobalGameData.IsIpad());
        Screen.width = 1024;
        Screen.height = 768;
        Assert.False(GlobalGameData.IsIpad());
    }

    [Fact]
    public void G16_BasicSampleGivesTheSampleUiItsTexts()
    {
        GameObject go = new GameObject("Sample");
        BasicSample sample = go.AddComponent<BasicSample>();
        sample.helpText = "Swipe to turn";
        sample.statusText = "Ready";
        // One frame is enough for BasicSample to pass its texts to the SampleUI on the same
        // object.
        Engine.Frame();
        Assert.Equal("Swipe to turn", go.GetComponent<SampleUI>().HelpText);
        Assert.Equal("Ready", go.GetComponent<SampleUI>().StatusText);
    }
}
