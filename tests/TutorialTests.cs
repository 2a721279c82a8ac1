/*
 * Plays the tutorial with scripted input and checks the sequence of stages it reaches. The long
 * test starts from the title's store button. For each of the three tutorial cars it waits with
 * Stage, asserts the GamingState reached after timed waits, scripts touches and slides with Do,
 * and puts objects on the road with Place. The second test tries the end dialog's buttons on their
 * own. Counters in GlobalGameData, and prefs written at the end, confirm that each stage was
 * completed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Read on each use, so after a stage switch it returns that stage's car rather than the first
    /// one.
    /// </summary>
    static CarControl Car { get { return GlobalGameData.CurrentCarObject; } }

    /// <summary>Waits out the opening of a tutorial scene with the spawners stopped.</summary>
    static void Stage(CarType car)
    {
        Assert.Equal("Game", Engine.LoadedScene);
        EmptyRoad();
        Run(3);
        // The car type shows which tutorial stage the scene opened on: Car7 first, then Fly, then
        // Tank.
        Assert.Equal(car, GlobalGameData.CurrentCarType);
    }

    [Fact]
    public void G13_TutorialRunsThroughItsStagesToTheGuideOverDialog()
    {
        Load("Store");
        Run(3);
        Send("TitleUI", "OnTitleStore");
        Run(1.5f);
        Stage(CarType.Car7);
        Assert.Equal(GamingState.Guide_Tilt, GlobalGameData.CurGamingState);
        Run(5);
        Assert.Equal(GamingState.Guide_Speed, GlobalGameData.CurGamingState);
        Assert.True(Shown("Hint.Speed"));
        Do("touch down");
        Run(3);
        Do("touch up");
        Assert.Equal(GamingState.Guide_HitSide, GlobalGameData.CurGamingState);
        // HP is raised to 5 first; the hit from the placed object is expected to leave 1 HP rather
        // than kill the car, and after Run(1) HP is expected back at HPMax.
        Car.HP = 5;
        Do("touch down");
        Place("Guide_Combo", 0.7f, 0);
        Run(0.7f);
        Do("touch up");
        Assert.Equal(1, Car.HP);
        Assert.False(Car.IsDead);
        Run(1);
        Assert.Equal(Car.HPMax, Car.HP);
        ClearRoad();
        Run(2);
        // The first side hit moves the state to Guide_Combo, and the third one ends the combo
        // stage.
        SideHit("Guide_Combo");
        Assert.Equal(GamingState.Guide_Combo, GlobalGameData.CurGamingState);
        SideHit("Guide_Combo");
        SideHit("Guide_Combo");
        Assert.Equal(GamingState.Guide_ComboOver, GlobalGameData.CurGamingState);
        Run(3);
        Assert.Equal(GamingState.Guide_BigCar, GlobalGameData.CurGamingState);
        Run(9);
        Assert.Equal(GamingState.Guide_UFO, GlobalGameData.CurGamingState);
        Assert.NotNull(GlobalGameData.CurFeiDie);
        Do("touch down");
        Run(8);
        Do("touch up");
        // GuideCarStep counts finished car stages: it reads 1 here and 2 after the Fly stage,
        // before the Tank stage opens.
        Assert.Equal(1, GlobalGameData.GuideCarStep);

        Stage(CarType.Fly);
        Assert.Equal(GamingState.Guide_Fly, GlobalGameData.CurGamingState);
        Run(6);
        Assert.Equal(GamingState.Guide_FlySkill, GlobalGameData.CurGamingState);
        Do("slide up");
        Run(2);
        Assert.Equal(GamingState.Guide_FlyPress, GlobalGameData.CurGamingState);
        Do("touch up");
        Run(1);
        // A single press is wanted here, because the jump-press counter must read exactly 1 after
        // this slide.
        Place("Guide_FlyPress", 1.2f, 0);
        Do("slide up");
        Run(0.5f);
        Do("touch up");
        Run(0.6f);
        Assert.Equal(1, GlobalGameData.ThisTimeJumpPressCar);
        Assert.Equal(2, GlobalGameData.GuideCarStep);
        Run(3);

        Stage(CarType.Tank);
        Run(6);
        Assert.Equal(GamingState.Guide_TankHit, GlobalGameData.CurGamingState);
        Do("touch down");
        for (int i = 0; i < 3; i++)
        {
            Place("Guide_TankHit", 0.6f, 0);
            Run(1);
        }
        Do("touch up");
        Run(2);
        Assert.Equal(GamingState.Guide_TankShoot, GlobalGameData.CurGamingState);
        // Each of the three rounds places a target and fires with a slide, which gives the three
        // bullet kills checked below.
        for (int i = 0; i < 3; i++)
        {
            Place("Guide_TankShoot", 1.3f, 0);
            Do("slide up");
            Do("touch up");
            Run(1.5f);
        }
        Assert.Equal(3, GlobalGameData.ThisTimeTankBulletKill);
        Assert.False(Shown("GuideOverDialog"));
        // The end dialog appears only after a further wait, and the coin total and IsGuidePass are
        // checked after another one.
        Run(3);
        Assert.True(Shown("GuideOverDialog"));
        Assert.False(Shown("GuideOverDialog.Title"));
        Run(3);
        Assert.Equal(10000, PlayerPrefs.GetInt("TotalCoin"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsGuidePass"));
        Assert.Equal(1.2f, Find("GuideOverDialog.Play").transform.localScale.x, 2);
        Send("GameUI", "OnGuideStore");
        // One frame is enough for the scene change; the IsGoToStore flag set here is what the
        // title tests use to open straight on the store menu.
        Engine.Frame();
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.True(GlobalGameData.IsGoToStore);
        Assert.False(GlobalGameData.IsInGuide);
        NoErrors();
    }

    [Fact]
    public void G13_GuideOverButtonsLeadToTheTitleOrARealRun()
    {
        // IsInGuide is set directly so the dialog handlers can be tried without playing the
        // tutorial.
        GlobalGameData.IsInGuide = true;
        Load("Game");
        Send("GameUI", "OnGuideTitle");
        Engine.Frame();
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.False(GlobalGameData.IsGoToStore);
        // After the title button, IsGoToStore stays false, so the Store scene opens on its title;
        // the real-run button reloads Game with the guide flag cleared.
        Load("Game");
        Send("GameUI", "OnGuideRealGo");
        Engine.Frame();
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.False(GlobalGameData.IsInGuide);
    }
}
