/*
 * Drives the Store scene's title screen through button messages and checks what it shows and where
 * it sends the player. Each test seeds PlayerPrefs or GlobalGameData before Load, advances play
 * with Run, fires handlers with Send, then asserts on named objects, texts, the loaded scene or
 * recorded calls such as opened URLs and leaderboard scores. Prefs set earlier in a test still
 * hold for later Load calls in the same test, and T5 depends on that.
 */
using System;
using AndroidDevice;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void T1_TitleShowsTheDaysStatsAndDropsTheBoard()
    {
        PlayerPrefs.SetFloat("TotalRunDistance", 12.5f);
        PlayerPrefs.SetFloat("BestRunDistance", 3.3f);
        PlayerPrefs.SetInt("TotalHitCar", 9);
        PlayerPrefs.SetInt("BestHitCarCount", 4);
        PlayerPrefs.SetInt("BestCombo", 6);
        Load("Store");
        Run(3);
        // TotalDays is negative once the current date is past the fixed date, and the cast
        // truncates toward zero, so being 100.6 days past gives -100 and the label must read 100.
        int days = (int)new DateTime(2012, 12, 21).Subtract(DateTime.Now).TotalDays;
        Assert.Equal((-days).ToString(), Text("TitleUI.LeftDayText"));
        Assert.Equal(1, Get<PackedSprite>("TitleUI.LeftDay").CurrentAnim);
        // Distances are expected without their decimal point: 12.5 shows as 125, and 3.3 below
        // shows as 33.
        Assert.Equal("125", Text("Profile.TotalRun"));
        Assert.Equal("33", Text("Profile.OneTimeRun"));
        Assert.Equal("9", Text("Profile.TotalDestroy"));
        Assert.Equal("4", Text("Profile.OneTileDestroy"));
        Assert.Equal("6", Text("Profile.BestCombo"));
        Assert.True(Shown("TitleAll"));
        Assert.InRange(Find("TitleUI.TitleBoard").transform.localPosition.y, -4.01f, 4.01f);
        // The precision argument compares after rounding to one decimal place; while the title is
        // up, the store menu is expected to wait at -260.
        Assert.Equal(-260f, Find("StoreMenu").transform.localPosition.y, 1);
        NoErrors();
    }

    [Fact]
    public void T1_BackFromARunGoesStraightToTheStore()
    {
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("StoreGuideOver", 1);
        PlayerPrefs.SetInt("LastOpenDay", DateTime.Now.DayOfYear);
        GlobalGameData.IsGoToStore = true;
        Load("Store");
        Run(2);
        // With IsGoToStore set, the store menu is expected at 0 instead of -260 and the title is
        // expected hidden.
        Assert.Equal(0f, Find("StoreMenu").transform.localPosition.y, 1);
        Assert.False(Shown("TitleAll"));
        Send("StoreMenu", "OnItems");
        Run(1.5f);
        Assert.True(Shown("Items"));
    }

    [Fact]
    public void T2_ProfileAndCreditsOpenAndGoBack()
    {
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleProfile");
        Assert.True(Shown("Profile"));
        Assert.False(Shown("TitleAll"));
        // The first back press right after opening is expected to leave the profile up; only the
        // press after Run(1) closes it.
        Send("TitleUI", "OnProfileBack");
        Assert.True(Shown("Profile"));
        Run(1);
        Send("TitleUI", "OnProfileBack");
        Assert.False(Shown("Profile"));
        Assert.True(Shown("TitleAll"));
        Run(1);
        Send("TitleUI", "OnTitleCredit");
        Assert.True(Shown("Credits"));
        Run(1);
        Send("TitleUI", "OnCreditBack");
        Assert.False(Shown("Credits"));
        Assert.True(Shown("TitleAll"));
    }

    [Fact]
    public void T3_LeaderboardReportsTheStoredBests()
    {
        PlayerPrefs.SetFloat("BestRunDistance", 123.45f);
        PlayerPrefs.SetInt("BestCombo", 8);
        PlayerPrefs.SetInt("BestHitCarCount", 30);
        Load("Store");
        // No Run comes before this, so the scores must be reported right after load; 123.45 is
        // expected as 1234, which is ten times the distance with the fraction dropped.
        Send("TitleUI", "OnGameCenter");
        Assert.Equal(1234, GameCenterBinding.Scores[GlobalGameData.LBID_BestRunDistance]);
        Assert.Equal(8, GameCenterBinding.Scores[GlobalGameData.LBID_BestCombo]);
        Assert.Equal(30, GameCenterBinding.Scores[GlobalGameData.LBID_BestHitCarCount]);
        Assert.Contains("[leaderboards AllTime]", Log);
    }

    [Fact]
    public void T4_MoreGamesOpenTheirLinks()
    {
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleMoreGame");
        Assert.Equal("http://www.studio.example/mobile/Links/list/46.html", Application.OpenedURLs[0]);
        // The dialog is switched on by hand so the Santa link has an open dialog to close, and
        // after Run(1) it is expected hidden.
        Find("TitleUI.MoreGameDlg").SetActive(true);
        Send("TitleUI", "OnMoreGameSanta");
        Assert.Equal(GlobalGameData.URL_Santa, Application.OpenedURLs[1]);
        Run(1);
        Assert.False(Shown("TitleUI.MoreGameDlg"));
    }

    [Fact]
    public void T5_StoreButtonStartsTheTutorialTheFirstTimeElseOpensTheStore()
    {
        Load("Store");
        Run(3);
        // Without IsGuidePass, the store button starts the tutorial in the Game scene with Car7
        // selected.
        Send("TitleUI", "OnTitleStore");
        Run(1.5f);
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.True(GlobalGameData.IsInGuide);
        Assert.Equal(CarType.Car7, GlobalGameData.CurrentCarType);

        // This pref stays set across the next Load calls, so both later sections run as a player
        // who has passed the guide.
        PlayerPrefs.SetInt("IsGuidePass", 1);
        Load("Store");
        Run(3);
        Assert.True(Shown("TitleUI.GuideBtn"));
        Send("TitleUI", "OnTitleStore");
        Run(2);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.Equal(0f, Find("StoreMenu").transform.localPosition.y, 1);

        Load("Store");
        Run(3);
        // The guide button is expected to restart the tutorial from car step 0.
        Send("TitleUI", "OnTitleGuide");
        Run(1.5f);
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.Equal(0, GlobalGameData.GuideCarStep);
    }
}
