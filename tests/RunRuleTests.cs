/*
 * Checks the rules of a run in play: damage by car type and obstacle, hit counting per enemy kind,
 * tank shells and lasers, combo rewards and a refused revive. It also covers spawner limits, the
 * magnet, the UFO and the task checks. Tests start runs with StartRun, usually on an empty road,
 * and place what the car meets with Place. Results are read from the car, GlobalGameData counters
 * and saved preferences. Several tests start more than one run in sequence; each StartRun reloads
 * the Game scene, so the car variable is reassigned to the new run's car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunRuleTests : GameTest
{
    /// <summary>
    /// Like the end tests' Crash, but without lowering HP or expecting death, so the caller checks
    /// the outcome.
    /// </summary>
    static void Ram(string spawner, int prefab = 0)
    {
        Do("touch down");
        Place(spawner, 0.7f, 0, prefab);
        Run(1);
        Do("touch up");
    }

    [Fact]
    public void DamageDependsOnTheCarAndWhatItHits()
    {
        CarControl car = StartRun(CarType.Car7);
        Ram("Trucks");
        // A truck costs Car7 exactly ReduceHP_Car.
        Assert.Equal(car.HPMax - car.ReduceHP_Car, car.HP);

        // The Tank takes no damage from a truck or a car, even after two seconds of steering at
        // tilt 0.5. Both hits are counted.
        car = StartRun(CarType.Tank);
        Ram("Trucks");
        Ram("Cars");
        Do("tilt 0.5");
        Run(2);
        Do("tilt 0");
        Assert.Equal(car.HPMax, car.HP);
        Assert.Equal(2, GlobalGameData.ThisTimeHitCarCount);

        // The End car takes no damage from a road block or a car, and the block is counted
        // separately.
        car = StartRun(CarType.End);
        Ram("RoadBlocks");
        Ram("Cars");
        Assert.Equal(car.HPMax, car.HP);
        Assert.Equal(1, GlobalGameData.ThisTimeHitLuZhangCount);

        car = StartRun(CarType.LBJN);
        Ram("Cars");
        Assert.Equal(car.HPMax, car.HP);
        // The LBJN keeps its HP. MP drops by about ReduceHP_Car (2 points of slack allowed) and
        // the shield object is shown.
        Assert.True(car.MP <= car.MPMax - car.ReduceHP_Car + 2);
        Assert.True(car.ShieldOnObj.activeSelf);

        // With a dash used, a truck 1.5 ahead and a car 2.5 ahead are both hit within a second at
        // no HP cost.
        PlayerPrefs.SetInt("ItemOpenDashCount", 1);
        car = StartRun(CarType.Car7);
        Send("GameUI", "OnUseDash");
        Place("Trucks", 1.5f, 0);
        Place("Cars", 2.5f, 0);
        Run(1);
        Assert.Equal(car.HPMax, car.HP);
        Assert.Equal(2, GlobalGameData.ThisTimeHitCarCount);
    }

    [Fact]
    public void EnemyCarsCountOnceByKind()
    {
        CarControl car = StartRun(CarType.Car7);
        CarEnemyControl police = Place("Police", 2, 0).GetComponent<CarEnemyControl>();
        // Hitting the police car twice and then destroying it counts it only once.
        police.OnHit(car.transform.position, 1, true);
        police.OnHit(car.transform.position, 1, true);
        police.DirectDestroy(true, false);
        CarEnemyControl cash = Place("CashTrucks", 2, 0.3f).GetComponent<CarEnemyControl>();
        // The cash truck reports true on two checks with a frame in between and still exists after
        // the first. The truck's check returns false.
        Assert.True(cash.CheckBoxCarReduceHP(55, true));
        Engine.Frame();
        Assert.True(cash != null);
        Assert.True(cash.CheckBoxCarReduceHP(55, true));
        CarEnemyControl truck = Place("Trucks", 2, -0.3f).GetComponent<CarEnemyControl>();
        Assert.False(truck.CheckBoxCarReduceHP(55, true));
        truck.DirectDestroy(true, false);
        // Trucks prefab 1 is pressed from above, adding the jump-press count.
        Place("Trucks", 3, 0, 1).GetComponent<CarEnemyControl>().OnUpPress();
        Place("Cars", 4, 0).GetComponent<CarEnemyControl>().OnHit(car.transform.position, 1, false);
        Engine.Frame();
        Assert.True(police == null && cash == null && truck == null);
        // Four cars counted in all. Two entries remain on the enemy list once the three destroyed
        // cars are gone.
        Assert.Equal(4, GlobalGameData.ThisTimeHitCarCount);
        Assert.Equal(1, GlobalGameData.ThisTimeHitJingCheCount);
        Assert.Equal(1, GlobalGameData.ThisTimeHitYunChaoCheCount);
        Assert.Equal(1, GlobalGameData.ThisTimeHitDaKaCheCount);
        Assert.Equal(1, GlobalGameData.ThisTimeHitTankCount);
        Assert.Equal(1, GlobalGameData.ThisTimeJumpPressCar);
        Assert.Equal(2, Get<EnemyManager>("EnemyManager").EnemyCarList.Count);
    }

    [Fact]
    public void ShellsAndLasersDestroyCarsAndShellsPullPickups()
    {
        CarControl car = StartRun(CarType.Tank);
        // The car and the block sit 1.3 ahead, either side of the lane at ±0.08. One shot destroys
        // both, but only the car adds to the hit and tank-kill counts.
        GameObject target = Place("Cars", 1.3f, 0.08f);
        GameObject block = Place("RoadBlocks", 1.3f, -0.08f);
        Do("slide up");
        Do("touch up");
        Run(1);
        Assert.True(target == null);
        Assert.True(block == null);
        Assert.Equal(1, GlobalGameData.ThisTimeTankBulletKill);
        Assert.Equal(1, GlobalGameData.ThisTimeHitCarCount);
        Assert.Contains(Engine.All(), g => g.name == "ShellExplode(Clone)");
        Run(1);
        int hp = car.HP;
        // HP is lowered by 50, and pickup 2 is placed in the shell's path. After 1.5 s HP is back
        // at its former value, so the shot brought the pickup to the car.
        car.HP = hp - 50;
        Place("Pickups", 1.3f, 0.08f, 2);
        Do("slide up");
        Do("touch up");
        Run(1.5f);
        Assert.Equal(hp, car.HP);

        // The Last car's shot removes a car 2 ahead within 0.2 s.
        StartRun(CarType.Last);
        target = Place("Cars", 2, 0);
        Do("slide up");
        Do("touch up");
        Run(0.2f);
        Assert.True(target == null);
        Assert.Equal(1, GlobalGameData.ThisTimeHitCarCount);
    }

    [Fact]
    public void DamageEndsTheComboAndFullCombosDashOrHeal()
    {
        CarControl car = StartRun(CarType.Car7);
        // Two combos show "2". The damage from the ram ends the combo, while ThisTimeCombo keeps
        // the 2 reached.
        car.CheckCombo(true);
        car.CheckCombo(true);
        Assert.Equal("2", Text("ComboCount"));
        Ram("Cars");
        Assert.True(car.HP < car.HPMax);
        Assert.Equal(2, GlobalGameData.ThisTimeCombo);

        // An LBJN with upgrade 3 fills the combo line after five combos and is then dashing or set
        // up to dash.
        PlayerPrefs.SetInt("LBJN_Upgrade2", 3);
        PlayerPrefs.SetInt("ItemOpenDashCount", 1);
        car = StartRun(CarType.LBJN);
        ComboLineControl line = Get<ComboLineControl>("ComboLine");
        for (int i = 1; i <= 5; i++) car.CheckCombo(true);
        Assert.True(line.IsFullState);
        Assert.True(car.Speed.x >= car.DashingSpeed - 0.01f || car.OpenDashDistance > 0);

        // A Bat with upgrade 2 completes one round after six combos. HP becomes 10 + (int)(15 × 2
        // × 1.5) = 10 + 45 = 55.
        PlayerPrefs.SetInt("Bat_Upgrade2", 2);
        car = StartRun(CarType.Bat);
        car.HP = 10;
        line = Get<ComboLineControl>("ComboLine");
        for (int i = 1; i <= 6; i++) car.CheckCombo(true);
        Assert.Equal(1, line.round);
        Assert.Equal(10 + (int)(15 * 2 * 1.5f), car.HP);
    }

    [Fact]
    public void ReviveRefusedEndsTheRunAndPauseWaitsForItsTurn()
    {
        PlayerPrefs.SetInt("ItemLifeCount", 2);
        CarControl car = StartRun(CarType.Car7);
        Send("GameUI", "OnPause");
        Run(0.3f);
        // A second OnPause while already paused keeps time frozen at 0.
        Send("GameUI", "OnPause");
        Assert.Equal(0f, Time.timeScale);
        Send("GameUI", "OnResume");
        car.HP = 1;
        Ram("Cars");
        Run(4);
        Assert.True(Shown("ReviveDialog"));
        // Pause is ignored while the revive dialog is up.
        Send("GameUI", "OnPause");
        Assert.False(Shown("PauseDialog"));
        // Refusing the revive leads to the end menu without spending either life item or setting
        // IsUsedFuHuo.
        Send("GameUI", "OnNotUseRecover");
        Run(3);
        Assert.True(Shown("EndMenu"));
        Assert.Equal(2, PlayerPrefs.GetInt("ItemLifeCount"));
        Assert.False(GlobalGameData.IsUsedFuHuo);
    }

    [Fact]
    public void SpawnersKeepToTheirStateTheirFirstPicksAndTheirLifespan()
    {
        // The road is left with its spawners running. Guide spawners are absent because StartRun
        // marks the tutorial as passed.
        StartRun(CarType.Tank, emptyRoad: false);
        Assert.DoesNotContain(Engine.All(), g => g.name.StartsWith("Spawner.Guide_"));
        GeneratePrefabLogic cars = Spawner("Cars").GetComponent<GeneratePrefabLogic>();
        cars.DistanceOnlyOne = 1000;
        GeneratePrefabLogic teams = Spawner("PoliceTeams").GetComponent<GeneratePrefabLogic>();
        GeneratePrefabLogic blocks = Spawner("RoadBlocks").GetComponent<GeneratePrefabLogic>();
        // With LastTime 1, the block spawner object is gone after the 3 s run.
        blocks.LastTime = 1;
        GlobalGameData.CurGamingState = GamingState.Normal;
        Do("touch down");
        Run(3);
        Assert.True(blocks == null);
        // In the Normal state only plain enemy cars come out, and no police team.
        Assert.All(Get<EnemyManager>("EnemyManager").EnemyCarList, c => Assert.Equal("EnemyCar(Clone)", c.name));
        Assert.DoesNotContain(Engine.All(), g => g.name == "PoliceTeam(Clone)");
        GlobalGameData.CurGamingState = GamingState.JingCheSmart;
        // In the JingCheSmart state, setting mGenTime to mGenCD lets a police team spawn within
        // 0.1 s. Both of its first two children join the enemy list.
        teams.mGenTime = teams.mGenCD;
        Run(0.1f);
        GameObject team = Engine.All().First(g => g.name == "PoliceTeam(Clone)");
        Assert.Contains(team.transform.GetChild(0).gameObject, Get<EnemyManager>("EnemyManager").EnemyCarList);
        Assert.Contains(team.transform.GetChild(1).gameObject, Get<EnemyManager>("EnemyManager").EnemyCarList);
        Do("touch up");
    }

    [Fact]
    public void TheMagnetRobsEachCarOnceAndTheUfoBurnsWhenClose()
    {
        CarControl car = StartRun(CarType.Car7);
        // Pickup 3 is collected, then a car placed beside the player is robbed of its coins within
        // 2 s.
        Place("Pickups", 0.4f, 0, 3);
        Run(0.5f);
        CarEnemyControl enemy = Place("Cars", 0.2f, 0.35f).GetComponent<CarEnemyControl>();
        Run(2);
        int coins = GlobalGameData.ThisTimeCoin;
        Assert.True(enemy.IsCoinBeCollected);
        // Moving the same car beside the player again adds no coins. At least 3 s of the magnet's
        // time have been used up by then.
        enemy.transform.position = car.transform.position + new Vector3(0.2f, 0, 0.35f);
        Run(2);
        Assert.Equal(coins, GlobalGameData.ThisTimeCoin);
        Assert.True(car.HaveCoinCollectionTime < car.HaveCoinCollectionTimeMax - 3);

        ClearRoad();
        Run(3);
        // A UFO placed 0.1 behind and raised by 0.5 damages the car within a second, and its fire
        // effect emits.
        GameObject ufo = Place("UFO", -0.1f, 0);
        ufo.transform.position += new Vector3(0, 0.5f, 0);
        Run(1);
        Assert.True(car.HP < car.HPMax);
        Assert.True(ufo.GetComponent<FeiDieControl>().CarOnUFOFire.emit);
    }

    [Fact]
    public void TaskChecksFollowTheirKindTheGuideAndTheSavedState()
    {
        PlayerPrefs.SetInt("CurTask1", 33);
        PlayerPrefs.SetInt("CurTask2", 6);
        PlayerPrefs.SetInt("CurTask3", 5);
        PlayerPrefs.SetInt("AllGameRun", 9990);
        StartRun(CarType.Muscle);
        TaskManager tasks = GlobalGameData.CurTaskManager;
        // CheckSingleTask returns 1, 2 or 0 depending on the task, its flag and the run distance;
        // -1 gives 0. During the guide it returns 0, and RealTimeCheckTask returns null.
        Assert.Equal(1, tasks.CheckSingleTask(33, false));
        Assert.Equal(0, tasks.CheckSingleTask(6, true));
        GlobalGameData.CurrentRunDistance = 300;
        Assert.Equal(2, tasks.CheckSingleTask(6, false));
        Assert.Equal(0, tasks.CheckSingleTask(5, false));
        Assert.Equal(1, tasks.CheckSingleTask(5, true));
        Assert.Equal(0, tasks.CheckSingleTask(-1, true));
        GlobalGameData.IsInGuide = true;
        Assert.Equal(0, tasks.CheckSingleTask(33, true));
        Assert.Null(tasks.RealTimeCheckTask());
        GlobalGameData.IsInGuide = false;

        // After ResetCurTaskPreState, RealTimeCheckTask returns each of the three tasks once, in
        // slot order, then null. This leaves CurTaskState2 at 1.
        tasks.ResetCurTaskPreState();
        Assert.Same(tasks.Tasks[0], tasks.RealTimeCheckTask());
        Assert.Same(tasks.Tasks[1], tasks.RealTimeCheckTask());
        Assert.Same(tasks.Tasks[2], tasks.RealTimeCheckTask());
        Assert.Null(tasks.RealTimeCheckTask());
        Assert.Equal(1, PlayerPrefs.GetInt("CurTaskState2"));
        GlobalGameData.CurrentRunDistance = 0;
        tasks.gameObject.SetActiveRecursively(true);
        // With the distance back at 0 and the task panel activated, CheckTask reports a positive
        // value. After 10 s slot 2 has moved on and its saved state is cleared.
        Assert.True(tasks.CheckTask() > 0);
        Run(10);
        Assert.NotEqual(6, PlayerPrefs.GetInt("CurTask2"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurTaskState2"));
    }
}
