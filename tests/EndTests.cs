/*
 * Plays whole runs through pause, death, revive, the end menu and tasks, checking the time scale,
 * the dialogs shown, saved preferences and the loaded scene. Runs start with StartRun and deaths
 * come from Crash. The UI is driven with Send and the host's Do commands, as a player's input
 * would be. Each Run length is chosen so a timed step has finished before the next assertion: a
 * slow-down, a box opening, a count-up or a scene change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndTests : GameTest
{
    /// <summary>Runs the car into a car ahead with its last hit point.</summary>
    static void Crash(CarControl car)
    {
        // With HP at 1, a single hit kills. The touch is held for the second it takes to reach a
        // car placed 0.7 ahead in the same lane, then released so later steps start with no touch
        // held.
        car.HP = 1;
        Do("touch down");
        Place("Cars", 0.7f, 0);
        Run(1);
        Do("touch up");
        Assert.True(car.IsDead);
    }

    [Fact]
    public void G9_PauseResumesRestartsAndQuitsToTheStore()
    {
        StartRun(CarType.Car7);
        // Escape first slows time to 0.25. Only after 0.3 s does it reach 0 with the pause dialog
        // and tasks shown.
        Do("key escape");
        Assert.Equal(0.25f, Time.timeScale);
        Run(0.3f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PauseDialog"));
        Assert.True(Shown("GameTasks"));
        Send("GameUI", "OnResume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("PauseDialog"));
        // The current car is kept so the test can check it is destroyed once OnRestart has run and
        // one frame has passed.
        CarControl before = GlobalGameData.CurrentCarObject;
        Send("GameUI", "OnPause");
        Run(0.3f);
        Send("GameUI", "OnRestart");
        Engine.Frame();
        Assert.True(before == null);
        // A restart puts the listener volume back at 1 and reloads the Game scene.
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("Game", Engine.LoadedScene);
        Run(3);
        Send("GameUI", "OnPause");
        Run(0.3f);
        // Quitting from pause leads to the Store with IsGoToStore set. The end menu's OnMainMenu
        // in G11 leaves it false.
        Send("GameUI", "OnQuit");
        Run(1);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.True(GlobalGameData.IsGoToStore);
    }

    [Fact]
    public void G10_DeathOpensTheBoxesThenOffersARevive()
    {
        // One life item, which the revive later spends down to 0.
        PlayerPrefs.SetInt("ItemLifeCount", 1);
        CarControl car = StartRun(CarType.Car7);
        // Pickup prefab 6 is placed in the car's lane half a second before the crash.
        Place("Pickups", 0.5f, 0, 6);
        Run(0.5f);
        Crash(car);
        // Right after the crash the car is deactivated, time runs at 0.3 and a Wreck object
        // exists.
        Assert.False(car.gameObject.activeSelf);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Contains(Engine.All(), g => g.name.StartsWith("Wreck"));
        // 3.5 s later the box is opening, with exactly one Box clone present.
        Run(3.5f);
        Assert.True(GlobalGameData.IsOpeningBox);
        Assert.Single(Engine.All(), g => g.name == "Box(Clone)");
        Run(5);
        // The box may pay out coins, gold or a dash item, so any one of the three counts growing
        // passes.
        Assert.True(PlayerPrefs.GetInt("TotalCoin") > 0 || PlayerPrefs.GetInt("TotalGoldCoin") > 0 || PlayerPrefs.GetInt("ItemOpenDashCount") > 0);
        Assert.True(Shown("ReviveDialog"));
        // The dialog shows the saved life count, 1, while the game is frozen at time scale 0.
        Assert.Equal("1", Text("ReviveDialog.Count"));
        Assert.Equal(0f, Time.timeScale);
        Send("GameUI", "OnUseRecover");
        Run(1);
        // One second after OnUseRecover the car is in its opening state. Four more seconds bring
        // it back alive at full HP, with the life item spent.
        Assert.True(car.IsOpening);
        Run(4);
        Assert.False(car.IsDead);
        Assert.Equal(car.HPMax, car.HP);
        Assert.True(GlobalGameData.IsUsedFuHuo);
        Assert.Equal(0, PlayerPrefs.GetInt("ItemLifeCount"));
        // The road is cleared so the second crash meets only the car Crash places. With no lives
        // left, no revive is offered and the end menu appears.
        ClearRoad();
        Crash(car);
        Run(7);
        Assert.False(Shown("ReviveDialog"));
        Assert.True(Shown("EndMenu"));
        NoErrors();
    }

    [Fact]
    public void G11_EndMenuCountsUpAsksForARatingAndLeads()
    {
        CarControl car = StartRun(CarType.Car7);
        // The 600 coins earned this run are saved as TotalCoin and later shown by the end menu's
        // count-up.
        GlobalGameData.ThisTimeCoin = 600;
        Crash(car);
        Run(7);
        Assert.True(Shown("EndMenu"));
        Assert.True(Shown("RateDialog"));
        Assert.Equal(600, PlayerPrefs.GetInt("TotalCoin"));
        // The one car hit in the crash is what reaches the best-hit-car leaderboard.
        Assert.Equal(1, GameCenterBinding.Scores[GlobalGameData.LBID_BestHitCarCount]);
        Send("EndMenu", "OnPlayAgain");
        Send("EndMenu", "OnRateNo");
        Run(1.5f);
        Assert.False(Shown("RateDialog"));
        // The distance label is the run distance times 10, truncated. For example, 12.34 shows as
        // "123".
        Assert.Equal(((int)(GlobalGameData.CurrentRunDistance * 10)).ToString(), Text("EndMenu.Distance"));
        Run(5);
        Assert.Equal("600", Text("EndMenu.TotalCoin"));
        Assert.True(Shown("EndMenu.AgainBtn"));
        Assert.True(GlobalGameData.IsADShowed);
        Send("EndMenu", "OnGameCenter");
        // OnGameCenter opens the all-time leaderboards, seen as a line in the captured output.
        Assert.Contains("[leaderboards AllTime]", Log);
        Send("EndMenu", "OnMainMenu");
        Run(1.5f);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.False(GlobalGameData.IsGoToStore);

        // On a test-drive car the end menu offers no play-again button. Escape returns to the
        // Store with IsGoToStore set.
        GlobalGameData.IsTryingCar = true;
        car = StartRun(CarType.Car7);
        Crash(car);
        Run(8);
        Assert.False(Shown("EndMenu.AgainBtn"));
        Do("key escape");
        Run(1.5f);
        Assert.Equal("Store", Engine.LoadedScene);
        Assert.True(GlobalGameData.IsGoToStore);
    }

    [Fact]
    public void G12_TasksShowProgressCompleteAndMakeWayForTheNext()
    {
        // Slot task indexes 0, 5 and 2, with AllGameRun at 9500. That makes the second slot's
        // progress text begin with 95.
        PlayerPrefs.SetInt("CurTask1", 0);
        PlayerPrefs.SetInt("CurTask2", 5);
        PlayerPrefs.SetInt("CurTask3", 2);
        PlayerPrefs.SetInt("AllGameRun", 9500);
        CarControl car = StartRun(CarType.Car7);
        Task[] tasks = Get<TaskManager>("GameTasks").Tasks;
        Assert.Equal("Run 1000 meters in one game", tasks[0].DescSingle.Text + tasks[0].DescTwo_1.Text);
        Assert.StartsWith("Progress: 95", tasks[1].DescTwo_2.Text);
        Run(3);
        Assert.StartsWith("Progress: ", tasks[0].DescTwo_2.Text);
        // Moving the car 100 units ahead completes the first slot's task (state 1) but not the
        // third's.
        car.transform.position += new Vector3(100, 0, 0);
        Run(4);
        Assert.Equal(1, PlayerPrefs.GetInt("CurTaskState1"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurTaskState3"));
        Crash(car);
        Run(20);
        // After the end flow, slot 1 has moved on to task 6 and slot 2 to task 7, while slot 3
        // stays at 2.
        Assert.Equal(6, PlayerPrefs.GetInt("CurTask1"));
        Assert.Equal(7, PlayerPrefs.GetInt("CurTask2"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurTask3"));
        // The new first task's text is column 2 of row 6 in AllTasks.
        Assert.Equal(AllTaskInfo.AllTasks[6, 2], Get<TaskManager>("GameTasks").Tasks[0].DescSingle.Text);
        Assert.True(PlayerPrefs.GetInt("TotalCoin") > 0 || PlayerPrefs.GetInt("TotalGoldCoin") > 0 || PlayerPrefs.GetInt("ItemOpenDashCount") > 0);

        Send("EndMenu", "OnResetTasks");
        Assert.False(PlayerPrefs.HasKey("CurTask1"));
        // Setting every slot to the row count, one past the last task index, makes the clear-all
        // marker appear at full scale with the ClearAllTask text.
        int last = AllTaskInfo.AllTasks.GetLength(0);
        PlayerPrefs.SetInt("CurTask1", last);
        PlayerPrefs.SetInt("CurTask2", last);
        PlayerPrefs.SetInt("CurTask3", last);
        StartRun(CarType.Car7);
        Assert.Equal(1f, Find("GameTasks.ClearAll").transform.localScale.x);
        Assert.Equal(AllTaskInfo.ClearAllTask, Get<TaskManager>("GameTasks").Tasks[0].DescSingle.Text);
    }
}
