/*
 * Plays full runs in the Game scene. Each test first seeds PlayerPrefs or GlobalGameData and then
 * starts a run. It advances simulated time with Run, gives input through Do and Send, drops
 * objects onto the road with Place, and then checks the car and the per-run counters in
 * GlobalGameData. Preferences have to be written before Load or StartRun because the run reads
 * them when it starts. Run calls add up, so each assertion depends on every earlier Run in the
 * same test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
    [Fact]
    public void G1_RunStartsWithTheStoredCarItsUpgradesAndItems()
    {
        // Unlocks LBJN, stores its three upgrade levels, two dash items and a finished tutorial,
        // and makes it the selected car, all before the scene loads.
        PlayerPrefs.SetInt("LBJN_Unlocked", 1);
        PlayerPrefs.SetInt("LBJN_Upgrade1", 3);
        PlayerPrefs.SetInt("LBJN_Upgrade2", 2);
        PlayerPrefs.SetInt("LBJN_Upgrade3", 3);
        PlayerPrefs.SetInt("ItemOpenDashCount", 2);
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("UsingCar", (int)CarType.LBJN);
        Load("Game");
        CarControl car = GlobalGameData.CurrentCarObject;
        Assert.Equal("LBJN", car.name);
        Assert.False(car.gameObject.activeSelf);
        // Expected HP follows (n + 1) * 50. Here n is 5, giving 300.
        Assert.Equal((5 + 1) * 50, car.HPMax);
        // Expected MP follows level * 70 + 50: 3 * 70 + 50 = 210 for an upgrade level of 3.
        Assert.Equal(3 * 70 + 50, car.MPMax);
        Assert.Equal(2, car.theDashAdd);
        Assert.True(GlobalGameData.HaveComboLine);
        Assert.True(Shown("ComboLine"));
        // The dash button label shows the stored ItemOpenDashCount of 2.
        Assert.Equal("2", Text("DashButton.Count"));
        // The car stays hidden at load and is shown by about 1.2 s, while its opening sequence is
        // still running.
        Run(1.2f);
        Assert.True(car.gameObject.activeSelf);
        Assert.True(car.IsOpening);
        // By about 3.2 s the opening has ended and the car sits on the road at y = 0.
        Run(2);
        Assert.False(car.IsOpening);
        Assert.Equal(0f, car.transform.position.y);
        // Checked to one decimal place, so any x from -20.05 to -19.95 passes.
        Assert.Equal(-20f, Find("DashButton").transform.position.x, 1);
        Run(5);
        // After about 8.2 s the car must lead the camera follower by 0.5 to 3 units, and the
        // unused dash button has been hidden.
        float behind = car.transform.position.x - Find("CameraFollow").transform.position.x;
        Assert.InRange(behind, 0.5f, 3f);
        Assert.False(Shown("DashButton"));
        NoErrors();
    }

    [Fact]
    public void G2_TiltSteersTouchBoostsAndTheRoadEdgeHurts()
    {
        CarControl car = StartRun(CarType.Car7);
        // Holding a touch boosts the car to an x speed above 4, and releasing it lets the speed
        // fall back below 2 within two seconds.
        Do("touch down");
        Run(2);
        Assert.True(car.IsBoosting);
        Assert.True(car.Speed.x > 4);
        Do("touch up");
        Run(2);
        Assert.True(car.Speed.x < 2);
        // A tilt of 0.3 moves the car toward negative z. After two more seconds it is held at
        // exactly -MaxZ, and scraping that edge has cost HP.
        Do("tilt 0.3");
        Run(0.5f);
        Assert.True(car.transform.position.z < -0.1f);
        Run(2);
        Assert.Equal(-car.MaxZ, car.transform.position.z, 3);
        Assert.True(car.HP < car.HPMax);
        // Resets the tilt so the input does not stay set after the test.
        Do("tilt 0");
    }

    [Fact]
    public void G2_SpeedRisesEvery200WithATip()
    {
        CarControl car = StartRun(CarType.Car7);
        float min = car.MinSpeedX;
        // Teleports the car 200 units ahead so the 200 distance step is crossed within one second
        // of running.
        car.transform.position += new Vector3(200, 0, 0);
        Run(1);
        Assert.True(GlobalGameData.CurrentRunDistance >= 200);
        // Each step raises the minimum x speed by 0.5.
        Assert.Equal(min + 0.5f, car.MinSpeedX);
        // The speed-up tip fades in above half alpha and is fully faded (alpha 0 to two decimals)
        // two seconds later.
        Assert.True(Find("GameHUD.TipSpeedUp").renderer.material.color.a > 0.5f);
        Run(2);
        Assert.Equal(0f, Find("GameHUD.TipSpeedUp").renderer.material.color.a, 2);
    }

    /// <summary>
    /// Releases any held touch, starts a run with the given car and swipes up, which triggers that
    /// car's skill. Each call starts a new run, so the checks after it see only that car.
    /// </summary>
    static CarControl Skill(CarType type)
    {
        Do("touch up");
        CarControl car = StartRun(type);
        Do("slide up");
        return car;
    }

    [Fact]
    public void G3_SlideUpUsesEachCarsSkill()
    {
        // Muscle jumps: the run records one jump, the car rises above 0.2 and lands back at y = 0
        // within about 2.4 s.
        CarControl car = Skill(CarType.Muscle);
        Run(0.4f);
        Assert.Equal(1, GlobalGameData.ThisTimeJumpTime);
        Assert.True(car.transform.position.y > 0.2f);
        Run(2);
        Assert.Equal(0f, car.transform.position.y);

        // Fly keeps the car in the air, draws MP while flying and plays the PlayerFly loop.
        car = Skill(CarType.Fly);
        Run(1);
        Assert.True(car.transform.position.y > 0.2f);
        Assert.True(car.MP < car.MPMax);
        Assert.True(AudioManager.Instance.GetSound("PlayerFly").isPlaying);

        // Bat turns the car body to alpha 0.3, and a car placed in its path then passes through
        // without costing HP.
        car = Skill(CarType.Bat);
        Run(1);
        Assert.Equal(0.3f, car.CarShow.renderer.material.color.a, 2);
        int hp = car.HP;
        Place("Cars", 0.6f, 0);
        Run(1);
        Assert.Equal(hp, car.HP);

        // Tank fires exactly one shell at once, with no time run.
        car = Skill(CarType.Tank);
        Assert.Single(Engine.All(), g => g.name == "TankShell(Clone)");

        // Last spawns two lasers at once and costs 5 MP. After a second, its fly and explode
        // buttons act as separate commands.
        car = Skill(CarType.Last);
        Assert.Equal(2, Engine.All().Count(g => g.name == "Laser(Clone)"));
        Assert.Equal(car.MPMax - 5, car.MP);
        Run(1);
        Send("Last", "OnPressFly");
        Run(0.5f);
        Assert.True(car.transform.position.y > 0.1f);
        int mp = car.MP;
        // Explode costs 50 MP on the spot and shows the explosion object, which hides again within
        // 2.5 s.
        Send("Last", "OnPressExplode");
        Assert.Equal(mp - 50, car.MP);
        Assert.True(car.SkillExplode.activeSelf);
        Run(2.5f);
        Assert.False(car.SkillExplode.activeSelf);
        NoErrors();
    }

    [Fact]
    public void G4_CollisionsHurtCountAndGiveItems()
    {
        CarControl car = StartRun(CarType.Car7);
        Run(3);
        // A side hit costs no HP, but it counts as a car hit, pays coins and does not start the
        // no-hit state.
        SideHit();
        Assert.Equal(car.HPMax, car.HP);
        Assert.Equal(1, GlobalGameData.ThisTimeHitCarCount);
        Assert.True(GlobalGameData.ThisTimeCoin > 0);
        Assert.False(GlobalGameData.IsInNoHitState);

        ClearRoad();
        // Boosting into a car ahead costs exactly ReduceHP_Car.
        Do("touch down");
        Place("Cars", 0.7f, 0);
        Run(0.5f);
        Assert.Equal(car.HPMax - car.ReduceHP_Car, car.HP);
        ClearRoad();
        Run(3);
        // A road block costs a further 20 HP, counts as a block hit and leaves one of the two
        // broken-block objects behind.
        Place("RoadBlocks", 0.7f, 0);
        Run(0.5f);
        Assert.Equal(1, GlobalGameData.ThisTimeHitLuZhangCount);
        Assert.Equal(car.HPMax - car.ReduceHP_Car - 20, car.HP);
        Assert.Contains(Engine.All(), g => g.name == "RoadBlockDown1(Clone)" || g.name == "RoadBlockDown2(Clone)");

        // Pickup 2 heals back to HPMax, pickup 5 shows the box tip on frame 1, pickup 3 starts the
        // coin magnet and pickup 1 dashes the car up to DashingSpeed.
        Place("Pickups", 0.7f, 0, 2);
        Run(0.5f);
        Assert.Equal(car.HPMax, car.HP);
        Place("Pickups", 0.7f, 0, 5);
        Run(0.5f);
        Assert.True(Shown("TipGetBox"));
        Assert.Equal(1, Get<PackedSprite>("TipGetBox.Box").CurrentAnim);
        Place("Pickups", 0.7f, 0, 3);
        Run(0.5f);
        Assert.True(car.HaveCoinCollectionTime > 0);
        Place("Pickups", 0.7f, 0, 1);
        Run(0.5f);
        Assert.True(car.Speed.x >= car.DashingSpeed - 0.01f);
        // A car hit during that dash costs no HP.
        Place("Cars", 0.7f, 0);
        Run(0.5f);
        Assert.Equal(car.HPMax, car.HP);
        NoErrors();
    }

    [Fact]
    public void G5_CoinsFlyInDoubledTheMagnetRobsCarsAndDistancePays()
    {
        // Double coin is switched on and the magnet upgrade set to level 3 before the run starts.
        // The magnet time then reads 25.
        GlobalGameData.IsHaveDoubleCoin = true;
        PlayerPrefs.SetInt("MagnetUpgradeLevel", 3);
        CarControl car = StartRun(CarType.Car7);
        Run(3);
        Assert.True(Find("DoubleCoinSign").renderer.enabled);
        Assert.Equal(25f, car.HaveCoinCollectionTimeMax);
        Place("Coins", 0.4f, 0);
        Run(0.5f);
        // One coin counts as 2 because of the doubling.
        Assert.Equal(2, GlobalGameData.ThisTimeCoin);
        Place("Pickups", 0.4f, 0, 3);
        Run(0.5f);
        // With the magnet on, a nearby car gives up 3 to 5 coins. Doubled, that adds 6 to 10 to
        // the 2 already held, so the total is 8 to 12.
        Place("Cars", 0.3f, 0.35f);
        Run(2);
        Assert.InRange(GlobalGameData.ThisTimeCoin, 2 + 2 * 3, 2 + 2 * 5);
        int coins = GlobalGameData.ThisTimeCoin;
        // Jumping 20 units ahead pays a distance bonus. It has not arrived after 0.5 s but adds
        // exactly 200 by 1.5 s.
        car.transform.position += new Vector3(20, 0, 0);
        Run(0.5f);
        Assert.Equal(coins, GlobalGameData.ThisTimeCoin);
        Run(1);
        Assert.Equal(coins + 200, GlobalGameData.ThisTimeCoin);
    }

    [Fact]
    public void G6_CombosCountTimeOutAndKeepTheBest()
    {
        // Stores one dash item. OnUseDash spends it, so the stored count ends at 0.
        PlayerPrefs.SetInt("ItemOpenDashCount", 1);
        CarControl car = StartRun(CarType.Car7);
        Send("GameUI", "OnUseDash");
        // Three cars spaced one unit apart are all hit during the dash, so the combo label reads
        // 3.
        for (int i = 0; i < 3; i++) Place("Cars", 1.5f + i, 0);
        Run(1);
        Assert.Equal("3", Text("ComboCount"));
        Assert.Equal(3, GlobalGameData.ThisTimeHitCarCount);
        // The best combo is recorded only after the combo times out. It is still 0 after one
        // second and 3 after 6.5 s.
        Assert.Equal(0, GlobalGameData.ThisTimeCombo);
        Run(5.5f);
        Assert.Equal(3, GlobalGameData.ThisTimeCombo);
        Assert.Equal(0, PlayerPrefs.GetInt("ItemOpenDashCount"));
    }

    [Fact]
    public void G7_SpawnersFollowTheGamingStateAndHazardsCome()
    {
        // Tank starts in the meteor state. Boosting for six seconds brings the normal state, with
        // meteor bursts left on the road.
        PlayerPrefs.SetInt("UsingCar", (int)CarType.Tank);
        Load("Game");
        Run(3);
        CarControl car = GlobalGameData.CurrentCarObject;
        Assert.Equal(GamingState.YunShi, GlobalGameData.CurGamingState);
        Do("touch down");
        Run(6);
        Assert.Equal(GamingState.Normal, GlobalGameData.CurGamingState);
        Assert.Contains(Engine.All(), g => g.name == "Meteor.Burst(Clone)" || g.name == "BlueMeteor.Burst(Clone)");
        Run(3);
        Assert.NotEmpty(Get<EnemyManager>("EnemyManager").EnemyCarList);
        // In the normal state enemy cars come but road blocks do not. Forcing the LuZhang state
        // makes road blocks appear within three seconds.
        Assert.DoesNotContain(Engine.All(), g => g.name == "RoadBlock(Clone)");
        GlobalGameData.CurGamingState = GamingState.LuZhang;
        Run(3);
        Assert.Contains(Engine.All(), g => g.name == "RoadBlock(Clone)");
        Do("touch up");

        EmptyRoad();
        ClearRoad();
        Assert.False(car.IsDead);
        // The UFO is placed ahead and raised by 0.5. Within a second it becomes the current UFO,
        // and the car passes beneath and beyond it.
        GameObject ufo = Place("UFO", 1f, 0);
        ufo.transform.position += new Vector3(0, 0.5f, 0);
        Run(1);
        Assert.Same(ufo, GlobalGameData.CurFeiDie);
        Assert.True(car.transform.position.x > ufo.transform.position.x);
        Do("touch down");
        // Boosting for six seconds escapes the UFO: the current UFO is cleared and the escape
        // count becomes 1.
        Run(6);
        Assert.Null(GlobalGameData.CurFeiDie);
        Assert.Equal(1, GlobalGameData.ThisTimeEscapeUFOCount);
        // A pickup placed after the escape brings the yellow gas car, not the plain one.
        Place("Pickups", 2f, 0);
        Run(0.1f);
        Assert.Contains(Engine.All(), g => g.name == "GasCar.Yellow(Clone)");
        Assert.DoesNotContain(Engine.All(), g => g.name == "GasCar(Clone)");
    }

    [Fact]
    public void G8_HudShowsCoinsDistanceBestMilestonesAndTheTaskBanner()
    {
        // The stored best of 50 shows as "500", so the HUD shows distance times 10.
        PlayerPrefs.SetFloat("BestRunDistance", 50);
        PlayerPrefs.SetFloat("Sensitivity", 0.2f);
        CarControl car = StartRun(CarType.Car7);
        Assert.Equal("500", Text("BestDistance"));
        // The distance label may trail the live value by up to 5 displayed units.
        Assert.InRange(int.Parse(Text("Distance")), GlobalGameData.CurrentRunDistance * 10 - 5, GlobalGameData.CurrentRunDistance * 10);
        Assert.Equal(0.2f, GlobalGameData.Sensitivity);
        Place("Coins", 0.4f, 0);
        Run(0.5f);
        Assert.Equal("1", Text("Coins"));
        car.transform.position += new Vector3(100, 0, 0);
        Run(5);
        // Once the run passes the stored best, the best label follows the live distance.
        Assert.Equal(Text("Distance"), Text("BestDistance"));
        Assert.Contains(Engine.All(), g => g.name == "Milestone0(Clone)");
        Assert.Equal("Run 1000 meters in one game", Text("TaskBanner.DescSingle"));
        Assert.True(Get<PackedSprite>("TaskBanner.Complete").renderer.enabled);
        // Escape opens the pause screen. Its slider writes the sensitivity to both PlayerPrefs and
        // GlobalGameData.
        Do("key escape");
        Run(0.5f);
        Do("slider 0.8");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("Sensitivity"));
        Assert.Equal(0.8f, GlobalGameData.Sensitivity);
    }
}
