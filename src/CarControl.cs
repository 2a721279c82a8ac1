/*
 * Drives a car in a lane-based runner. For the player instance, each Update reads tilt and touch,
 * lets UpdateSpeed change the Speed vector, then moves the transform by hand, clamped to the lane
 * band and the ground. Other instances cruise forward or drift after being knocked. Collisions,
 * pickups and cooldown skills change HP, MP, combo and coin state, and the bars are redrawn by
 * iTween tweens after each change. Many steps are deferred by method-name strings given to Invoke
 * or as iTween oncomplete callbacks, so renaming those methods silently breaks the chain. Death
 * runs through ReduceHP, PlayerDead, ResetTimeScale and then either the recover dialog or Dead,
 * BlackOut and End.
 */
using UnityEngine;

/**
 * 主控制脚本
 **/

public class CarControl : MonoBehaviour
{
    /// <summary>
    /// Animation whose "Run" clip Start sets to triple speed when this field is assigned.
    /// </summary>
    public Animation PiliCheRun;

    public float ForwardForce = 4.0f;
    public float SpinForce = 0.5f;
    
    /// <summary>
    /// Velocity in units per second that Update adds to the position each frame: x is forward
    /// speed, z is sideways drift and y is vertical speed for jumps and flight. Outside the opening
    /// drop the Rigidbody does not move the car.
    /// </summary>
    public Vector3 Speed = new Vector3(0, 0, 0);

    public float MinSpeedX = 1.0f;
    public float MaxSpeedX = 5.0f;
    public float SpeedReduce = 0.01f;

    /// <summary>
    /// Half width of the lane band. Update clamps position z to [-MaxZ, MaxZ], and resting on
    /// either limit counts as scraping the wall in UpdateSpeed.
    /// </summary>
    public float MaxZ = 0.4f;

    public int HP = 100;
    public int HPMax = 100;

    public int MP = 100;
    public int MPMax = 100;

    public bool IsInControl;
    /// <summary>
    /// Seconds of damage immunity that Hurt starts after a hit that costs HP. Update counts it down
    /// through PlayerJustHit.
    /// </summary>
    public float PlayerJustHitAdd = 3.0f;
    public float DashingTimeMax = 5.0f;
    public float DashingSpeed = 5.0f;

    /// <summary>
    /// True during the entry drop. Physics moves the car, Update only counts OpenTime down, and
    /// ReduceHP and Hurt ignore damage.
    /// </summary>
    public bool IsOpening = true;

    public int HitGroundTime = 2;

    public Vector3 OpenSpeed = new Vector3(8, 2, 0);

    public Vector3 GravityForce = new Vector3(0, -9.8f, 0);
    /// <summary>
    /// Length in seconds of the opening drop. Recover restores it from OpenTimeOrig before dropping
    /// the car again.
    /// </summary>
    public float OpenTime = 1.7f;

    private Rigidbody mRigidBody;

    private float MinSpeedXOrig;
    private float OpenTimeOrig;

    public bool IsDead = false;

    public GameObject[] CarCrashEffects;
    public GameObject SpeedUpEffect;
    public ParticleEmitter[] SpeedUpEffectEmits;
    public ParticleEmitter[] SpeedFlyEffectEmits;
    public ParticleEmitter[] SpeedUpDashEffectEmits;
    public ParticleEmitter CarFire;

    public GameObject HitEffect;

    /// <summary>
    /// Remaining immunity seconds. Hurt applies nothing while this is above zero.
    /// </summary>
    private float PlayerJustHit;
    public TrailRenderer TrailerLeft;
    public TrailRenderer TrailerRight;
    private bool isDashing = false;

    /// <summary>
    /// Seconds left on an item dash. They are counted down only once the opening-dash distance is
    /// passed and no short dash is holding speed.
    /// </summary>
    private float DashingTime = 0;
    /// <summary>
    /// Grace time set to 1.5 when a dash ends. During it, YunShi and YunShiBlue hits are ignored,
    /// LuZhang deals no damage, and car hits are handled as dash hits.
    /// </summary>
    private float DashingOverTime = 0;

    public GameObject CarSmall;
    public GameObject CarFront;
    public GameObject CarBack;
    public GameObject RoadPlane;
    public GameObject BlackMask;

    /// <summary>
    /// Cooldown between accepted UFO hits. Each accepted hit adds 0.5 plus a random amount between
    /// -0.3 and 0.3 seconds.
    /// </summary>
    private float UFODestroyCD = 0;
    private float UFODestroyCDMax = 0.5f;

    /// <summary>
    /// Cooldown between wall-scrape sparks and wall damage, refilled by HitRoadCDMax plus or minus
    /// 0.3 seconds.
    /// </summary>
    private float HitRoadCD = 0;
    public float HitRoadCDMax = 0.5f;
    public float carWidth = 0.5f;

    public int ReduceHP_HitRoad = 10;
    public int ReduceHP_Car = 30;
    public int ReduceHP_Yunshi = 50;
    public int ReduceHP_YunshiBlue = 80;
    /// <summary>
    /// Cost of a UFO hit. It comes out of MP for LBJN and Last cars when they have enough,
    /// otherwise out of HP.
    /// </summary>
    private int ReduceHP_UFO = 10;
    private int ReduceHP_LuZhang = 20;

    public GameObject HPBar;
    public GameObject HPBarBG;
    public GameObject MPBar;
    public GameObject MPBarBG;
    public GameObject MPBarFlag;

    public CameraSmoothFollow Camfollow;

    public GameObject[] LuZhangDown;
    public GameObject GoldPrefab;
    public GameObject SilverPrefab;

    public int CoinCountMin = 1;
    public int CoinCountMax = 3;
    /// <summary>
    /// Seconds left on the magnet. While above zero, CheckCoinCollection pulls coins from nearby
    /// enemy cars.
    /// </summary>
    public float HaveCoinCollectionTime = 0;
    /// <summary>
    /// Magnet duration. Start replaces it with an entry of GlobalGameData.MagnetLastTime when the
    /// stored upgrade level is 1 to 5.
    /// </summary>
    public float HaveCoinCollectionTimeMax = 30f;
    public float MinCoinCollectionDistance = 0.6f;
    public EnemyManager theEnemyManager;
    public GameObject LightningObj;
    public GameUIManager theUIManager;

    /// <summary>
    /// isJumping is set when a Muscle car's jump is requested and cleared by JumpOver.
    /// isJumpingStart becomes true only when DoJump lifts the car 0.1 seconds later.
    /// </summary>
    private bool isJumping;
    private bool isJumpingStart;

    public Transform CarShadow;
    public GameObject DestroyFire;

    private float RecoverHPCD;
    private bool IsDeadInAir;
    public GameObject TankBulletObj;

    public int AutoRecoverHP = 3;
    private float RecoverHPCDMax = 5;
    /// <summary>
    /// Height that flight steers toward in UpdateSpeed.
    /// </summary>
    private float FlyHeight = 0.6f;

    private bool isRotating;
    private bool rotateSide;
    private bool isFlying;
    public Animation TransformAnim;

    public Transform ShootPoint;
    public Transform ShootPoint2;
    public Transform ShootToPoint;
    public Transform ShootToPoint2;
    public GameObject TankFireEffect;
    public float AddForceTime = 1f;
    public float FireBulletTime = 1f;

    public bool IsHaveMP = false;
    public bool IsHaveMPFlag = true;
    private float ReduceMPCD;
    private float RecoverMPCD;
    public GameObject MPObject;

    public GameObject MagnetEffect;
    public GameObject MagnetEffectSpark;
    public GameObject MagnetEffectPlane;
    private int MagnetLevel = 1;
    public GameObject Shield;
    public GameObject ShieldOnObj;
    public GameObject CarFollowShadow;
    public GameObject CarFollowShadow1;
    public GameObject CarFollowShadow2;
    public GameObject CarFollowShadow3;
    public GameObject CarFollowShadow4;
    /// <summary>
    /// Recent positions for the Bat car, newest at index 0. The four follow shadows read the z of
    /// entries 1, 3, 6 and 9, so they lag by increasing amounts.
    /// </summary>
    public Vector3[] PrePosition = new Vector3[10];
    private float prePositionTime = 0;
    private float totalTime = 0;
    public GameObject CarShow;
    public GameObject BatCarShadow;
    private bool isHiding = false;

    public GameObject EndMenu;
    public GameObject Laser;
    private AutoShine carAutoShine;

    public SpeedParticleControl speedParticle;
    public ParticleSystem SpeedUpAhead;

    public float OpenDashDistance = 0;

    public GameObject[] Hints;

    /// <summary>
    /// Guide timers in seconds: the first is shared by the tilt, fly and tank intro steps, the
    /// others time the big-car step and the pause after the combo step.
    /// </summary>
    private float GuideTiltTime = 5f;
    private float GuideBigCarTime = 10f;
    private float GuideComboOverTime = 3f;
    public GamingState baseGamingState = GamingState.Guide_Tilt;

    /// <summary>
    /// Guide state already scheduled to become current through LaterSetNextGuideState. The checks
    /// against it keep a transition from being scheduled on every frame.
    /// </summary>
    private GamingState nextGamingState = GamingState.Guide_Tilt;

    public bool IsNeedShowDragHint = false;
    public GameObject GuideDrag;
    public GameObject GuideDragHand;
    private bool isLocalUp = true;
    public GameObject GetItemEffect;

    /// <summary>
    /// Boxes picked up this run, counted per kind with BoxWood, BoxTong, BoxSilver and BoxGold at
    /// indexes 0 to 3. ResetTimeScale opens them after death and clears the counts.
    /// </summary>
    private int[] GetBoxCount = new int[4];
    public GameObject TipGetBox;
    public PackedSprite TipGetBoxBox;

    public AudioSource AudioBoostRun;
    private AudioSource AudioNormalRun;

    public GameObject BGMusicObj;

    private GameObject carCrashAnim;
    public bool IsBoosting = false;

    private Transform MagnetEffectTarget;
    private Vector3 MagnetEffectDir;
    public ParticleEmitter MagnetEmitter;

    /// <summary>
    /// Screen y baseline for detecting an upward swipe in Update.
    /// </summary>
    private float mousePreY;

    public UIControl theUIControl;
    private bool isUFOFiring = false;

    private bool IsShowingDialog;
    public GameObject Box;
    private bool IsUsedRecover;
    /// <summary>
    /// Nonzero while a short dash holds the car at DashingSpeed. ShortDash sets it and only
    /// ShortDashOver clears it.
    /// </summary>
    private float ShortDashingTime;
    private Vector3 GenerateCoinPosition;
    /// <summary>
    /// Tank ram hits this run, used to move the tank guide on after 3.
    /// </summary>
    private int TankHitKill;
    private int CurCombo;
    public GameObject HealEffectPrefab;
    public GameObject UFOObject;

    /// <summary>
    /// Loops the guide hand: each call starts a 2 second rise from local y 10 to 50 and names
    /// itself as the oncomplete callback. The loop continues as long as GuideDragHand is active
    /// when a rise finishes.
    /// </summary>
    private void OnDragHandReachTop()
    {
        if (GuideDragHand.active)
        {
            iTween.MoveFrom(GuideDragHand, iTween.Hash("y", 10, "islocal", true));
            iTween.MoveTo(GuideDragHand, iTween.Hash("y", 50, "islocal", true,
                                          "time", 2, "oncomplete", "OnDragHandReachTop", "oncompletetarget", gameObject));
        }
    }

    void Start()
    {
        TipGetBox.SetActiveRecursively(false);
        // Outside the guide, the drag hint is shown once per car type. The PlayerPrefs flag
        // IsCarUsed_ plus the car type is set the first time, so later runs skip the hint.
        if (IsNeedShowDragHint)
        {
            if (GlobalGameData.IsInGuide || PlayerPrefs.GetInt("IsCarUsed_" + GlobalGameData.CurrentCarType, 0) != 0)
            {
                IsNeedShowDragHint = false;
            }
            else
            {
                PlayerPrefs.SetInt("IsCarUsed_" + GlobalGameData.CurrentCarType, 1);
                ShowDragHint();
            }
        }
        AudioNormalRun = GetComponent<AudioSource>();

        // The upgrade level picks the magnet duration. A stored level outside 1 to 5 keeps the
        // inspector value. MagnetLevel also widens the coin range in CheckCoinCollection.
        MagnetLevel = PlayerPrefs.GetInt("MagnetUpgradeLevel", 1);
        switch (MagnetLevel)
        {
            case 1:
                HaveCoinCollectionTimeMax = GlobalGameData.MagnetLastTime[0];
                break;
            case 2:
                HaveCoinCollectionTimeMax = GlobalGameData.MagnetLastTime[1];
                break;
            case 3:
                HaveCoinCollectionTimeMax = GlobalGameData.MagnetLastTime[2];
                break;
            case 4:
                HaveCoinCollectionTimeMax = GlobalGameData.MagnetLastTime[3];
                break;
            case 5:
                HaveCoinCollectionTimeMax = GlobalGameData.MagnetLastTime[4];
                break;
        }

        // Magnet particles stay off until a magnet item sets their emission.
        MagnetEmitter.minEmission = MagnetEmitter.maxEmission = 0;

        // The first guide state depends on the car type. A car type other than Normal, Fly or Tank
        // leaves CurGamingState as it was. Outside the guide the run starts in the YunShi state.
        if (GlobalGameData.IsInGuide)
        {
            if (GlobalGameData.CurrentCarType == CarType.Normal)
            {
                GlobalGameData.CurGamingState = GamingState.Guide_Tilt;
            }
            else if (GlobalGameData.CurrentCarType == CarType.Fly)
            {
                GlobalGameData.CurGamingState = GamingState.Guide_Fly;
            }
            else if (GlobalGameData.CurrentCarType == CarType.Tank)
            {
                GlobalGameData.CurGamingState = GamingState.Guide_Tank;
            }
        }
        else
        {
            GlobalGameData.CurGamingState = GamingState.YunShi;
        }
        GlobalGameData.CurGameState = GameState.Gaming;

        if (GetComponent<AutoShine>() != null)
        {
            carAutoShine = GetComponent<AutoShine>();
            carAutoShine.End();
        }

        // The starting values are kept because SetMinSpeed raises MinSpeedX with distance and
        // Recover needs the full OpenTime again.
        MinSpeedXOrig = MinSpeedX;
        OpenTimeOrig = OpenTime;

        if (PiliCheRun != null)
        {
            PiliCheRun["Run"].speed = 3;
        }

        totalTime = prePositionTime = 0;

        // Player-only setup: stored records, the opening drop, the trails, the HP bar, the camera
        // follower and whether the MP bar is shown.
        if (IsInControl)
        {
            GlobalGameData.BestRunDistance = PlayerPrefs.GetFloat("BestRunDistance", 0);
            GlobalGameData.TotalCoin = PlayerPrefs.GetInt("TotalCoin", 0);

            // The car stays kinematic for one second, then LaterSetKinematic releases it with
            // OpenSpeed. Update ends the drop when OpenTime runs out.
            if (IsOpening)
            {
                Invoke("LaterSetKinematic", 1f);

            }
            TrailerLeft.time = 0;
            TrailerRight.time = 0;
            Invoke("RefreshHP", 0.5f);

            Camfollow = Camera.mainCamera.transform.parent.GetComponent<CameraSmoothFollow>();

            GlobalGameData.ResetValue();

            if (!IsHaveMP)
            {
                MPObject.SetActiveRecursively(false);
            }
            else
            {
                MPObject.SetActiveRecursively(true);
            }
        }

        // The shield-hit flash is tinted translucent red and then hidden until a shielded hit
        // shows it.
        if (ShieldOnObj != null)
        {
            iTween.ColorTo(ShieldOnObj, iTween.Hash("a", 0.55f, "r", 1, "g", 0, "b", 0, "time", 0.1f));
            ShieldOnObj.SetActiveRecursively(false);
        }
        // Starts the endless shield pulse, which alternates with OnShieldColorOn.
        OnShieldColorOff();

        // The follow shadows start fully transparent. Every PrePosition slot is filled with the
        // spawn point so the Bat shadows start on the car and not at the origin.
        if (CarFollowShadow != null)
        {
            CarFollowShadow.SetActiveRecursively(true);
            iTween.ColorTo(CarFollowShadow1, iTween.Hash("a", 0));
            iTween.ColorTo(CarFollowShadow2, iTween.Hash("a", 0));
            iTween.ColorTo(CarFollowShadow3, iTween.Hash("a", 0));
            iTween.ColorTo(CarFollowShadow4, iTween.Hash("a", 0));
            for (int i = 0; i < PrePosition.Length; i++)
            {
                PrePosition[i] = transform.position;
            }
        }

        if (GlobalGameData.CurrentCarType == CarType.Last)
        {
            SkillExplode.SetActiveRecursively(false);
        }
        // The first guide hint appears after 3 seconds.
        if (GlobalGameData.IsInGuide)
        {
            ShowHint(0, 3f);
        }
    }

    /// <summary>
    /// Slides the hint at this index from local y 30 up to 42 and fades it in over 0.5 seconds,
    /// both after the delay.
    /// </summary>
    private void ShowHint(int index, float delay)
    {
        Hints[index].SetActiveRecursively(true);
        iTween.MoveFrom(Hints[index], iTween.Hash("y", 30, "islocal", true, "delay", delay));
        iTween.MoveTo(Hints[index], iTween.Hash("y", 42, "time", 0.5f, "easetype", "linear", "delay", delay));
        iTween.ColorFrom(Hints[index], iTween.Hash("a", 0, "delay", delay));
        iTween.ColorTo(Hints[index], iTween.Hash("a", 1, "time", 0.5f, "delay", delay));
    }

    /// <summary>
    /// Slides the hint up to y 70 while fading it out. OnHintComplete deactivates it, receiving the
    /// index through oncompleteparams. With isShowNext the next entry appears 0.5 seconds later, so
    /// Hints must be ordered in the order the guide steps run.
    /// </summary>
    private void HideHint(int index, bool isShowNext)
    {
        iTween.MoveTo(Hints[index], iTween.Hash("y", 70, "time", 0.5f, "easetype", "linear",
                                                "oncomplete", "OnHintComplete", "oncompletetarget", gameObject, "oncompleteparams", index));
        iTween.ColorTo(Hints[index], iTween.Hash("a", 0, "time", 0.5f));
        if (isShowNext)
        {
            ShowHint(index + 1, 0.5f);
        }
    }

    private void OnHintComplete(int index)
    {
        Hints[index].SetActiveRecursively(false);
    }

    /// <summary>
    /// Together with OnShieldColorOff this forms an endless pulse: each one-second tween names the
    /// other as its oncomplete, swinging the shield's alpha between 0 and 0.2.
    /// </summary>
    private void OnShieldColorOn()
    {
        if (Shield != null)
        {
            iTween.ColorTo(Shield, iTween.Hash("a", 0.0f, "r", 0, "g", 0, "b", 1, "time", 1,
                                "oncomplete", "OnShieldColorOff", "oncompletetarget", gameObject));
        }
    }
    private void OnShieldColorOff()
    {
        if (Shield != null)
        {
            iTween.ColorTo(Shield, iTween.Hash("a", 0.2f, "r", 0, "g", 0, "b", 1, "time", 1,
                                "oncomplete", "OnShieldColorOn", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Sets the engine fire from the HP fraction, then slides the bar. Example: HP 45 of 100 gives
    /// 0.45, which lies in [0.3, 0.6), so small flames of size 0.025 to 0.04 are emitted. Below 0.3
    /// the flames are twice that size, and from 0.6 up there is no fire.
    /// </summary>
    void RefreshHP()
    {
        float HPRate = HP * 1f / HPMax;
        if (HPRate >= 0.6f)
        {
            CarFire.emit = false;
        }
        else if (HPRate >= 0.3f)
        {
            CarFire.particleEmitter.minSize = 0.025f;
            CarFire.particleEmitter.maxSize = 0.040f;
            CarFire.emit = true;

        }
        else
        {
            CarFire.particleEmitter.minSize = 0.05f;
            CarFire.particleEmitter.maxSize = 0.080f;
            CarFire.emit = true;
        }
        // The bar's x is HPBarOrigPos + OneStepSize * HP, the same formula SetHP uses. HP 100
        // lands at -78.4 + 11.6 = -66.8 and HP 0 at -78.4.
        iTween.MoveTo(HPBar, iTween.Hash("x", HPBarOrigPos + OneStepSize * HP, "islocal", true, "time", 0.5f));
    }

    /// <summary>
    /// The MP bar is mirrored: x = -MPBarOrigPos - OneStepSizeMP * MP. MP 100 gives 50 - 10.55 =
    /// 39.45 and MP 0 gives 50.
    /// </summary>
    void RefreshMP()
    {
        iTween.MoveTo(MPBar, iTween.Hash("x", -MPBarOrigPos - OneStepSizeMP * MP, "islocal", true, "time", 0.1f));
        if (IsHaveMPFlag)
        {
            // Above half of MPMax (integer division, so 51 of 100 counts) the bar returns to full
            // colour. At or below half its green and blue drop to 0.5.
            if (MP > MPMax / 2)
            {
                iTween.ColorTo(MPBar, iTween.Hash("g", 1f, "b", 1f, "time", 0.2f));
            }
            else
            {
                iTween.ColorTo(MPBar, iTween.Hash("g", 0.5f, "b", 0.5f, "time", 0.2f));
            }
        }
    }

    private void LaterShowAD()
    {
        SDK.ShowMoGoAD();
    }

    /// <summary>
    /// Finishes a death. It stops the engine loops, spawns a random crash effect (kept in
    /// carCrashAnim so Recover can hide it), deactivates the car, detaches the camera with a
    /// quarter of its forward drift, and drops time to 0.3 speed. ResetTimeScale is invoked after 1
    /// second of scaled time, about 3.3 real seconds.
    /// </summary>
    void PlayerDead()
    {
        if (!GlobalGameData.IsInGuide)
        {
            Invoke("LaterShowAD", 0.1f);
        }
        TipGetBox.SetActiveRecursively(false);
        AudioManager.Instance.PlaySound("PlayerBlowed");
        AudioNormalRun.Stop();
        AudioBoostRun.Stop();
        IsDead = true;

        carCrashAnim = Instantiate(CarCrashEffects[Random.Range(0, CarCrashEffects.Length)], transform.position, Quaternion.identity) as GameObject;

        print("SetActiveFalse");
        gameObject.SetActiveRecursively(false);
        Camfollow.FollowTarget = null;
        Camfollow.PreSpeed.x = Camfollow.PreSpeed.x / 4;
        Camfollow.PreSpeed.z = 0;

        speedParticle.SetSpeed(0);
        Time.timeScale = 0.3f;
        Invoke("ResetTimeScale", 1f);
    }

    private void LaterMaxHP()
    {
        HP = HPMax;
        RefreshHP();
    }

    /// <summary>
    /// Takes damage straight from HP, without the shield and immunity checks that Hurt adds.
    /// Nothing happens while dashing, in the opening drop or already dead.
    /// </summary>
    void ReduceHP(int reduceHP)
    {
        if (isDashing || IsOpening || IsDead)
        {
            return;
        }

        Camfollow.Shake();
        HP -= reduceHP;
        RefreshHP();
        // In the guide the car cannot die: HP is held at 1 and refilled to HPMax a second later.
        if (HP <= 0)
        {
            print("HP <= 0");
            if (GlobalGameData.IsInGuide)
            {
                HP = 1;
                RefreshHP();
                Invoke("LaterMaxHP", 1f);
                return;
            }
            // The combo ends with the run. A Muscle or Fly car killed above the ground is marked
            // IsDeadInAir and keeps falling. Update calls PlayerDead on the frame it reaches y 0.
            CheckCombo(false);
            if (GlobalGameData.CurrentCarType == CarType.Muscle || GlobalGameData.CurrentCarType == CarType.Fly)
            {
                if (transform.position.y > 0)
                {
                    isFlying = false;
                    AudioManager.Instance.StopSound("PlayerFly");
                    IsDeadInAir = true;
                    GlobalGameData.FlyDead = true;
                }
                else
                {
                    PlayerDead();
                }
            }
            else
            {
                PlayerDead();
            }

        }
    }

    /// <summary>
    /// Spends MP and reports whether it could. A negative amount adds MP, capped at MPMax, which is
    /// how regeneration and the gas item refill. Example: MP 3 with cost 5 returns false and leaves
    /// MP unchanged outside the guide; in the guide MP is first refilled to MPMax and the call
    /// returns true.
    /// </summary>
    bool ReduceMP(int reduceMP)
    {
        if (MP < reduceMP)
        {
            if (GlobalGameData.IsInGuide)
            {
                MP = MPMax;
            }
            else
            {
                return false;
            }
        }
        MP -= reduceMP;
        MP = Mathf.Min(MP, MPMax);
        RefreshMP();
        return true;
    }

    /// <summary>
    /// Hands the car to physics for the opening drop, with OpenSpeed as its launch velocity.
    /// </summary>
    void LaterSetKinematic()
    {
        rigidbody.isKinematic = false;
        rigidbody.velocity = OpenSpeed;
    }

    /// <summary>
    /// Runs 1 second after DoJump: makes the body kinematic again and allows the next jump. The
    /// jump height comes from Speed.y, not from physics.
    /// </summary>
    void JumpOver()
    {
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
        isJumping = false;
    }

    /// <summary>
    /// Fades out the drag hint the first time a skill is used, then deactivates it through
    /// OnGuideDragHide.
    /// </summary>
    void HideGuideDrag()
    {
        if (IsNeedShowDragHint)
        {
            iTween.ColorTo(GuideDrag, iTween.Hash("a", 0, "time", 1, "oncomplete", "OnGuideDragHide", "oncompletetarget", gameObject));
            IsNeedShowDragHint = false;
        }
    }

    void OnGuideDragHide()
    {
        GuideDrag.SetActiveRecursively(false);
    }

    /// <summary>
    /// Lift-off 0.1 seconds after a Muscle car's swipe. With Speed.y 1.8 and the pull of 4 per
    /// second squared in UpdateSpeed, the car peaks after 0.45 seconds at about 0.4 units and lands
    /// after 0.9 seconds, before JumpOver runs at 1 second.
    /// </summary>
    private void DoJump()
    {
        HideGuideDrag();
        isJumpingStart = true;
        AddForceTime = 1f;
        Speed.y = 1.8f;
        Invoke("JumpOver", 1f);
        AudioManager.Instance.PlaySound("CarJump");
    }

    /// <summary>
    /// The bullet force adds forward speed into x. Example: Speed (4, 0, 0) has normalized x 1,
    /// giving 100 * 4 + 150 = 550 forward, 50 up and 0 sideways. Sideways drift angles the shot
    /// along z.
    /// </summary>
    private void FireBullet()
    {
        HideGuideDrag();
        GameObject bullet = Instantiate(TankBulletObj, ShootPoint.position, TankBulletObj.transform.rotation) as GameObject;
        TankBulletControl bulletControl = bullet.GetComponent<TankBulletControl>();
        bulletControl.SetForce(new Vector3(100 * Speed.x + 150 * Speed.normalized.x, 50, 150 * Speed.normalized.z));
        GameObject fireOne = Instantiate(TankFireEffect, ShootPoint.position, Quaternion.identity) as GameObject;
        fireOne.transform.parent = transform;
        AudioManager.Instance.PlaySound("CarTankShoot");
    }

    /// <summary>
    /// Costs 5 MP. It spawns one bolt from each shoot point, each reaching 6 units ahead and down
    /// to the ground (the y offset is -1.1 times the height), and tilts both 10 degrees when the
    /// car is in the air.
    /// </summary>
    private void FireLaser()
    {
        HideGuideDrag();
        if (!ReduceMP(5))
        {
            return;
        }
        GameObject tmpLaser = Instantiate(Laser, ShootPoint.position, Quaternion.identity) as GameObject;
        LightningBolt laserControl = tmpLaser.GetComponent<LightningBolt>();
        laserControl.source = ShootPoint;
        laserControl.duration = 0.4f;
        laserControl.isOffset = true;
        laserControl.Offset = new Vector3(6, -transform.position.y * 1.1f, 0);

        GameObject tmpLaser2 = Instantiate(Laser, ShootPoint2.position, Quaternion.identity) as GameObject;
        LightningBolt laserControl2 = tmpLaser2.GetComponent<LightningBolt>();
        laserControl2.source = ShootPoint2;
        laserControl2.duration = 0.4f;
        laserControl2.isOffset = true;
        laserControl2.Offset = new Vector3(6, -transform.position.y * 1.1f, 0);

        if (transform.position.y > 0)
        {
            tmpLaser.transform.eulerAngles = new Vector3(0, 0, -10);
            tmpLaser2.transform.eulerAngles = new Vector3(0, 0, -10);
        }

        AudioManager.Instance.PlaySound("CarLastShoot");
    }

    public void InitHitEffect(Vector3 pos)
    {
        Instantiate(HitEffect, pos, Quaternion.identity);
    }

    /// <summary>
    /// Accelerates by ForwardForce per second up to MaxSpeedX. With 4 and a 0.02 second frame,
    /// Speed.x grows by 0.08 per frame.
    /// </summary>
    void SpeedUp()
    {
        Speed.x += ForwardForce * Time.deltaTime;
        if (Speed.x >= MaxSpeedX)
        {
            Speed.x = MaxSpeedX;
        }

        for (int i = 0; i < SpeedUpEffectEmits.Length; i++)
        {
            SpeedUpEffectEmits[i].emit = true;
        }
    }

    /// <summary>
    /// Last step of leaving Bat invisibility, run when the fade tween on CarFollowShadow1
    /// completes. Until then isHiding stays true, so Hurt still ignores damage during the 0.5
    /// second fade.
    /// </summary>
    private void OnShadowHide()
    {
        AudioManager.Instance.StopSound("CarInvRun");
        isHiding = false;
        CarFollowShadow.SetActiveRecursively(false);
    }

    /// <summary>
    /// Runs the same fade-back as the invisibility exits in UpdateSpeed, but only while hiding.
    /// </summary>
    private void BatNotHide()
    {
        if (isHiding)
        {
            iTween.ColorTo(CarShow, iTween.Hash("a", 1f, "time", 0.5f));
            BatCarShadow.SetActiveRecursively(true);
            iTween.ColorTo(BatCarShadow, iTween.Hash("a", 1f, "time", 0.5f));
            iTween.ColorTo(CarFollowShadow1, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnShadowHide", "oncompletetarget", gameObject));
            iTween.ColorTo(CarFollowShadow2, iTween.Hash("a", 0, "time", 0.5f));
            iTween.ColorTo(CarFollowShadow3, iTween.Hash("a", 0, "time", 0.5f));
            iTween.ColorTo(CarFollowShadow4, iTween.Hash("a", 0, "time", 0.5f));
        }
    }

    /// <summary>
    /// Player-only, once per frame. It sets speed lines and engine audio, turns tilt into sideways
    /// speed, scrapes walls, ticks cooldowns, runs the car type's swipe skill, then applies boost
    /// or drag, dashes, jumps, flight, invisibility and MP regeneration. It only changes Speed and
    /// state; Update moves the transform afterwards.
    /// </summary>
    private void UpdateSpeed(float spinForce, bool isBoosting, bool isJustPressBoost)
    {
        // Speed lines show only within 0.3 of top speed. Example: Speed.x 5 gives (5 - 3) / 4.5 ≈
        // 0.44.
        if (MaxSpeedX - Speed.x <= 0.3f)
        {
            speedParticle.SetSpeed((Speed.x - 3) / 4.5f);
        }
        else
        {
            speedParticle.SetSpeed(0);
        }

        // IsBoosting still holds last frame's value here, so the start and stop sounds fire only
        // on the frame a touch begins or ends. It is updated after the audio block.
        if (isBoosting)
        {
            CheckOneTimeBoost(true);
            if (!IsBoosting)
            {
                print("Just Boost");
                if (GlobalGameData.CurrentCarType == CarType.Fly || GlobalGameData.CurrentCarType == CarType.LBJN
                    || GlobalGameData.CurrentCarType == CarType.Bat || GlobalGameData.CurrentCarType == CarType.Last)
                {
                    AudioManager.Instance.PlaySound("CarStartBoostAir");
                }
                else
                {
                    AudioManager.Instance.PlaySound("CarStartBoostEngine");
                }
            }


            if (!isFlying && GlobalGameData.IsAudioOn == 1)
            {
                if (!AudioBoostRun.isPlaying)
                {
                    AudioBoostRun.Play();
                }
                if (AudioNormalRun.isPlaying)
                {
                    AudioNormalRun.Stop();
                }
                // The boost engine pitch follows speed. Speed.x 5 with MaxSpeedX 5 gives 0.7 + 1.5
                // / 5 = 1.0, and the pitch is capped at 1.5.
                AudioBoostRun.pitch = 0.7f + (Speed.x - 3.5f) / MaxSpeedX;
                AudioBoostRun.pitch = Mathf.Min(1.5f, AudioBoostRun.pitch);
            }

        }
        else
        {
            if (IsBoosting)
            {
                if (GlobalGameData.CurrentCarType == CarType.Fly || GlobalGameData.CurrentCarType == CarType.LBJN
                    || GlobalGameData.CurrentCarType == CarType.Bat || GlobalGameData.CurrentCarType == CarType.Last)
                {
                    AudioManager.Instance.PlaySound("CarSlowAir");
                }
                else
                {
                    AudioManager.Instance.PlaySound("CarSlowEngine");
                }
            }
            CheckOneTimeBoost(false);
            if (GlobalGameData.IsAudioOn == 1)
            {
                AudioBoostRun.pitch = 0.7f + (Speed.x - 3.5f) / MaxSpeedX;
                AudioBoostRun.pitch = Mathf.Min(1.5f, AudioBoostRun.pitch);

                // Without boost and below 3.5 speed, the normal engine loop replaces the boost
                // loop.
                if (Speed.x < 3.5f)
                {
                    if (AudioBoostRun.isPlaying)
                    {
                        AudioBoostRun.Stop();
                    }
                    if (!AudioNormalRun.isPlaying)
                    {
                        AudioNormalRun.Play();
                    }
                }
            }
        }

        if (GlobalGameData.IsAudioOn != 1)
        {
            if (AudioBoostRun.isPlaying)
            {
                AudioBoostRun.Stop();
            }
            if (AudioNormalRun.isPlaying)
            {
                AudioNormalRun.Stop();
            }
        }

        IsBoosting = isBoosting;

        // newRotate is the tilt size times 400, nudged slightly away from zero. Example: spinForce
        // 0.3 gives 0.3001 * 400 ≈ 120.
        float deltaSpinforce = 0.0001f;
        float newRotate = 0;
        if (spinForce > 0)
        {
            newRotate = Mathf.Abs((spinForce + deltaSpinforce) * 400);
        }
        else if (spinForce < 0)
        {
            newRotate = Mathf.Abs((spinForce - deltaSpinforce) * 400);
        }

        // Positive tilt steers toward -z. While still drifting the other way (Speed.z > 0) the
        // push is five times stronger (divided by 20 instead of 100). Example: SpinForce 0.5 and
        // newRotate 120 lower Speed.z by 3 per second against the drift and by 0.6 per second with
        // it. At the -MaxZ limit the drift is damped instead.
        if (spinForce > 0.05)
        {
            if (transform.position.z > -MaxZ)
            {
                if (Speed.z > 0)
                {
                    Speed.z -= SpinForce * Time.deltaTime * newRotate / 20;
                }
                else
                {
                    Speed.z -= SpinForce * Time.deltaTime * newRotate / 100;
                }
            }
            else
            {
                // At the wall, drift decays at SpeedReduce * 600 per second, which is 6 with the
                // default 0.01, so pushing into the wall does not build up speed.
                Speed.z -= Speed.z * SpeedReduce * 600 * Time.deltaTime;
            }
        }
        else if (spinForce < -0.05)
        {
            if (transform.position.z < MaxZ)
            {
                if (Speed.z < 0)
                {
                    Speed.z += SpinForce * Time.deltaTime * newRotate / 20;
                }
                else
                {
                    Speed.z += SpinForce * Time.deltaTime * newRotate / 100;
                }
            }
            else
            {
                Speed.z -= Speed.z * SpeedReduce * 600 * Time.deltaTime;
            }
        }
        else if (Mathf.Abs(Speed.z) > 0.05)
        {
            // Inside the tilt dead zone of ±0.05, drift decays at SpeedReduce * 400 per second and
            // snaps to zero once it is below 0.05.
            Speed.z -= Speed.z * SpeedReduce * 400 * Time.deltaTime;
        }
        else
        {
            Speed.z = 0;
        }

        if (HitRoadCD > 0)
        {
            HitRoadCD -= Time.deltaTime;
        }

        if (UFODestroyCD > 0)
        {
            UFODestroyCD -= Time.deltaTime;
        }

        // While resting on ±MaxZ outside dash and invisibility, a spark appears on the touching
        // side each time the cooldown runs out. Non-Tank cars that are not flying also lose
        // ReduceHP_HitRoad through Hurt, without slowing down. At the wall the cooldown is
        // decremented both here and above, so it runs out faster.
        if (!isDashing && !isHiding)
        {
            if (transform.position.z <= -MaxZ)
            {
                HitRoadCD -= Time.deltaTime;
                if (HitRoadCD <= 0)
                {
                    HitRoadCD += HitRoadCDMax + Random.Range(-0.3f, 0.3f);
                    Instantiate(HitEffect, new Vector3(transform.position.x + carWidth, transform.position.y + 0.08f, transform.position.z - carWidth / 2), Quaternion.identity);
                    if (GlobalGameData.CurrentCarType != CarType.Tank && !isFlying)
                    {
                        Hurt(ReduceHP_HitRoad, false);
                    }
                }
            }
            else if (transform.position.z >= MaxZ)
            {
                HitRoadCD -= Time.deltaTime;
                if (HitRoadCD <= 0)
                {
                    HitRoadCD += HitRoadCDMax + Random.Range(-0.3f, 0.3f);
                    Instantiate(HitEffect, new Vector3(transform.position.x + carWidth, transform.position.y + 0.08f, transform.position.z + carWidth / 2), Quaternion.identity);
                    if (GlobalGameData.CurrentCarType != CarType.Tank && !isFlying)
                    {
                        Hurt(ReduceHP_HitRoad, false);
                    }
                }
            }
        }

        // Shot cooldown shared by the Tank bullet and the Last laser: a shot sets it to 0 and it
        // counts back up to 1 second.
        if (FireBulletTime < 1)
        {
            FireBulletTime += Time.deltaTime;
        }

        if (ExplodeCD > 0)
        {
            ExplodeCD -= Time.deltaTime;
        }

        // A swipe runs the car type's skill unless the car is falling dead. Muscle jumps (once per
        // jump, 0.1 seconds later), Fly takes off for 1 MP, Bat turns invisible for 2 MP but only
        // above 10 MP, and Tank and Last fire when the 1 second shot cooldown is ready.
        if (isJustPressBoost)
        {
            if (!IsDeadInAir)
            {
                if (GlobalGameData.CurrentCarType == CarType.Muscle)
                {
                    if (!isJumping)
                    {
                        GlobalGameData.ThisTimeJumpTime++;
                        isJumping = true;
                        isJumpingStart = false;
                        Invoke("DoJump", 0.1f);
                        for (int i = 0; i < SpeedUpEffectEmits.Length; i++)
                        {
                            SpeedUpEffectEmits[i].emit = true;
                        }
                    }
                }
                else if (GlobalGameData.CurrentCarType == CarType.Fly)
                {
                    if (ReduceMP(1))
                    {
                        TransformAnim.Play("Fly");
                        isFlying = true;
                        AudioManager.Instance.PlaySound("PlayerFly");
                        HideGuideDrag();
                    }
                }
                else if (GlobalGameData.CurrentCarType == CarType.Bat)
                {
                    if (MP > 10)
                    {
                        if (ReduceMP(2))
                        {
                            HideGuideDrag();
                            isHiding = true;
                            AudioManager.Instance.PlaySound("CarInvStart");
                            AudioManager.Instance.PlaySound("CarInvRun");
                            iTween.ColorTo(CarShow, iTween.Hash("a", 0.3f, "time", 0.5f));
                            iTween.ColorTo(BatCarShadow, iTween.Hash("a", 0.1f, "time", 0.5f));
                            iTween.Stop(CarFollowShadow1);
                            CarFollowShadow.SetActiveRecursively(true);
                            iTween.ColorTo(CarFollowShadow1, iTween.Hash("a", 0.25f, "time", 0.5f));
                            iTween.ColorTo(CarFollowShadow2, iTween.Hash("a", 0.20f, "time", 0.5f));
                            iTween.ColorTo(CarFollowShadow3, iTween.Hash("a", 0.15f, "time", 0.5f));
                            iTween.ColorTo(CarFollowShadow4, iTween.Hash("a", 0.1f, "time", 0.5f));
                        }
                    }
                }
                else if (GlobalGameData.CurrentCarType == CarType.Tank)
                {
                    if (FireBulletTime >= 1)
                    {
                        FireBulletTime = 0;
                        FireBullet();
                    }
                }
                else if (GlobalGameData.CurrentCarType == CarType.Last)
                {
                    if (FireBulletTime >= 1)
                    {
                        FireBulletTime = 0;
                        FireLaser();
                    }
                }
            }


        }

        // Releasing boost ends flight for Fly cars and for flying Last cars, fades a hiding Bat
        // car back in, and stops the boost particles. So a Fly car's flight lasts only while the
        // touch is held.
        if (isBoosting && !IsDeadInAir)
        {
            SpeedUp();
        }
        else
        {
            if (GlobalGameData.CurrentCarType == CarType.Fly)
            {
                TransformAnim.Play("FlyOver");
                isFlying = false;
                AudioManager.Instance.StopSound("PlayerFly");
            }
            else if (GlobalGameData.CurrentCarType == CarType.Last && isFlying)
            {
                TransformAnim.Play("FlyOver");
                isFlying = false;
                AudioManager.Instance.StopSound("PlayerFly");
            }

            if (GlobalGameData.CurrentCarType == CarType.Bat)
            {
                if (isHiding)
                {
                    iTween.ColorTo(CarShow, iTween.Hash("a", 1f, "time", 0.5f));
                    BatCarShadow.SetActiveRecursively(true);
                    iTween.ColorTo(BatCarShadow, iTween.Hash("a", 1f, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow1, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnShadowHide", "oncompletetarget", gameObject));
                    iTween.ColorTo(CarFollowShadow2, iTween.Hash("a", 0, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow3, iTween.Hash("a", 0, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow4, iTween.Hash("a", 0, "time", 0.5f));
                }
            }

            for (int i = 0; i < SpeedUpEffectEmits.Length; i++)
            {
                SpeedUpEffectEmits[i].emit = false;
            }
        }

        // Below MinSpeedX, speed closes the gap at a rate equal to the gap per second. Otherwise
        // drag removes SpeedReduce * 100 of speed per second, which is skipped mid-jump. Example:
        // Speed.x 2, MinSpeedX 3 and a 0.02 second frame give 2.02.
        if (Speed.x < MinSpeedX)
        {
            Speed.x += (MinSpeedX - Speed.x) * Time.deltaTime;
        }
        else if (!isJumping)
        {
            Speed.x -= Speed.x * SpeedReduce * 100 * Time.deltaTime;
        }

        //Dash
        if (isDashing)
        {
            // Dash priority: an opening dash holds double DashingSpeed until the run distance
            // reaches OpenDashDistance, and a short dash holds DashingSpeed until ShortDashOver.
            // Only then does the item-dash timer count down. When it reaches zero the effects stop
            // and DashingOverTime starts 1.5 seconds of grace.
            if (OpenDashDistance > GlobalGameData.CurrentRunDistance)
            {
                Speed.x = DashingSpeed * 2;
            }
            else if (ShortDashingTime > 0)
            {
                Speed.x = DashingSpeed;
            }
            else
            {
                SpeedUpAhead.startColor = new Color(1, 0.5f, 0, 1);
                DashingTime -= Time.deltaTime;
                if (DashingTime <= 0)
                {
                    SpeedUpAhead.enableEmission = false;
                    for (int i = 0; i < SpeedUpDashEffectEmits.Length; i++)
                    {
                        SpeedUpDashEffectEmits[i].emit = false;
                    }
                    isDashing = false;

                    if (carAutoShine != null)
                    {
                        carAutoShine.End();
                    }

                    DashingTime = 0;
                    DashingOverTime = 1.5f;

                    AudioManager.Instance.StopSound("InGameBoostLoop");
                }
                else
                {
                    Speed.x = DashingSpeed;
                }
            }
        }
        else
        {
            if (DashingOverTime > 0)
            {
                DashingOverTime -= Time.deltaTime;
            }
        }

        // Between the swipe and DoJump (isJumpingStart still false) the car gains a fifth of
        // ForwardForce per second. AddForceTime falls by 2 per second from the 1 that DoJump sets.
        if (isJumping)
        {
            if (!isJumpingStart)
            {
                Speed.x += ForwardForce * 0.2f * Time.deltaTime;
            }
            if (AddForceTime > 0)
            {
                AddForceTime -= Time.deltaTime*2;
            }
        }

        // Flight drains 2 MP every 0.15 seconds, about 13 per second, and lands the car when MP
        // runs out. Below FlyHeight the vertical speed equals the remaining gap, 0.6 at the ground
        // and easing as it closes. Above FlyHeight, Speed.y decays by 2 per second down to zero.
        if (isFlying)
        {
            ReduceMPCD += Time.deltaTime;
            if (ReduceMPCD >= 0.15f)
            {
                ReduceMPCD = 0;
                if (!ReduceMP(2))
                {
                    TransformAnim.Play("FlyOver");
                    isFlying = false;
                    AudioManager.Instance.StopSound("PlayerFly");
                }
            }

            if (transform.position.y < FlyHeight)
            {
                Speed.y = (FlyHeight - transform.position.y);
            }
            else
            {
                Speed.y -= 2 * Time.deltaTime;
                Speed.y = Mathf.Max(0, Speed.y);
            }
            // In the fly guide, the first flight during Guide_FlySkill schedules Guide_FlyPress
            // one second later.
            if (GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_FlySkill && nextGamingState != GamingState.Guide_FlyPress)
            {
                GuideDrag.SetActiveRecursively(false);
                nextGamingState = GamingState.Guide_FlyPress;
                Invoke("LaterSetNextGuideState", 1);
            }
        }
        else
        {
            // When not flying, gravity of 4 per second squared acts while rising or above the
            // ground. Update floors y at 0.
            if (Speed.y > 0 || transform.position.y > 0)
            {
                Speed.y -= 4 * Time.deltaTime;
            }
        }

        // Invisibility costs 2 MP every 0.1 seconds, 20 per second. When MP runs out the car fades
        // back in, and OnShadowHide ends the invisibility after the 0.5 second fade.
        if (isHiding)
        {
            ReduceMPCD += Time.deltaTime;
            if (ReduceMPCD >= 0.1f)
            {
                ReduceMPCD = 0;
                if (!ReduceMP(2))
                {
                    iTween.ColorTo(CarShow, iTween.Hash("a", 1f, "time", 0.5f));
                    BatCarShadow.SetActiveRecursively(true);
                    iTween.ColorTo(BatCarShadow, iTween.Hash("a", 1f, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow1, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnShadowHide", "oncompletetarget", gameObject));
                    iTween.ColorTo(CarFollowShadow2, iTween.Hash("a", 0, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow3, iTween.Hash("a", 0, "time", 0.5f));
                    iTween.ColorTo(CarFollowShadow4, iTween.Hash("a", 0, "time", 0.5f));
                }
            }
        }

        // MP regeneration: the timer runs at half speed for LBJN and double speed for Last, and
        // every 2 timer-seconds adds 1 + MPMax / 75 (integer division). Example: MPMax 100 adds 2
        // MP every 2 seconds, every 4 seconds for LBJN and every 1 second for Last.
        if (GlobalGameData.CurrentCarType == CarType.LBJN)
        {
            RecoverMPCD += Time.deltaTime / 2;
        }
        else if (GlobalGameData.CurrentCarType == CarType.Last)
        {
            RecoverMPCD += Time.deltaTime * 2;
        }
        else
        {
            RecoverMPCD += Time.deltaTime;
        }
        if (RecoverMPCD >= 2f)
        {
            RecoverMPCD = 0;
            ReduceMP(-(1 + MPMax / 75));
        }
    }

    private void InitSingleMagnetEffect()
    {

    }

    /// <summary>
    /// While the magnet runs, each pulled coin raises magnet particles to 150 for a second.
    /// LaterMagnetReset then returns them to the steady 100 if the magnet is still on.
    /// </summary>
    private void InitMagnetEffect(Transform target)
    {
        if (HaveCoinCollectionTime > 0)
        {
            MagnetEmitter.minEmission = MagnetEmitter.maxEmission = 150;
            Invoke("LaterMagnetReset", 1);
        }
    }

    private void LaterMagnetReset()
    {
        if (HaveCoinCollectionTime > 0)
        {
            MagnetEmitter.minEmission = MagnetEmitter.maxEmission = 100;
        }
    }

    /// <summary>
    /// While the magnet runs, each enemy car in EnemyCarList within MinCoinCollectionDistance that
    /// has not paid yet is marked and gives Random.Range(3, 3 + MagnetLevel) coins. The integer
    /// overload excludes its upper bound, so level 1 gives exactly 3 coins and level 5 gives 3 to
    /// 7. When the timer ends, the particles and the loop sound stop.
    /// </summary>
    void CheckCoinCollection()
    {
        if (HaveCoinCollectionTime > 0)
        {
            for (int i = 0; i < theEnemyManager.EnemyCarList.Count; i++)
            {
                CarEnemyControl tmp = theEnemyManager.EnemyCarList[i].GetComponent<CarEnemyControl>();
                if (!tmp.IsCoinBeCollected)
                {
                    Vector3 GetDir = tmp.transform.position - transform.position;
                    if (GetDir.magnitude <= MinCoinCollectionDistance)
                    {
                        InitMagnetEffect(tmp.transform);
                        tmp.IsCoinBeCollected = true;
                        AddCoin(Random.Range(3, 3 + MagnetLevel), tmp.transform.position, true, false);
                    }
                }
            }

            HaveCoinCollectionTime -= Time.deltaTime;
            if (HaveCoinCollectionTime <= 0)
            {
                MagnetEmitter.minEmission = MagnetEmitter.maxEmission = 0;
                AudioManager.Instance.StopSound("InGameGetMagnetLoop");
            }
        }
    }

    /// <summary>
    /// An instance that is not the player removes itself from the enemy manager's list when
    /// destroyed, so later scans of EnemyCarList skip it.
    /// </summary>
    void OnDestroy()
    {
        if (!IsInControl)
        {
            if (theEnemyManager != null && theEnemyManager.EnemyCarList.Contains(gameObject))
            {
                theEnemyManager.EnemyCarList.Remove(gameObject);
            }
        }
    }

    void CheckHPRecover()
    {
    }

    public void AsyncSetNextGuideState(float delay)
    {
        Invoke("LaterSetNextGuideState", delay);
    }

    /// <summary>
    /// Makes the scheduled state current, hides the hint of the step just finished and shows the
    /// next. The hint index is the state's offset from baseGamingState minus one, so the state
    /// right after baseGamingState hides hint 0 and shows hint 1. Entering Guide_UFO spawns a UFO
    /// 10 units ahead at height 0.5.
    /// </summary>
    void LaterSetNextGuideState()
    {
        GlobalGameData.CurGamingState = nextGamingState;
        HideHint((int)nextGamingState - (int)baseGamingState - 1, true);
        if (GlobalGameData.CurGamingState == GamingState.Guide_UFO)
        {
            Instantiate(UFOObject, new Vector3(transform.position.x + 10, 0.5f, transform.position.z), Quaternion.identity);
        }
    }

    /// <summary>
    /// Hides the current step's hint, taken as the current state's offset from baseGamingState,
    /// without showing another.
    /// </summary>
    public void EndGuide()
    {
        GuideDrag.SetActiveRecursively(false);
        HideHint((int)GlobalGameData.CurGamingState - (int)baseGamingState, false);
    }

    /// <summary>
    /// Shows the black mask and fades it in over the second half of delay, then loads the Game
    /// scene when delay has passed.
    /// </summary>
    public void ReloadScene(float delay)
    {
        BlackMask.SetActiveRecursively(true);
        iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", delay / 2, "delay", delay / 2));
        Invoke("RealReloadScene", delay);
    }

    public void LaterOverGuide()
    {
        theUIControl.DelayLaterOverGuide();
    }

    void RealReloadScene()
    {
        Application.LoadLevel("Game");
    }

    private void ShowDragHint()
    {
        GuideDrag.SetActiveRecursively(true);
        OnDragHandReachTop();
    }

    void Update()
    {
        // Guide progress for the three guide car types. Steps with empty cases here are moved on
        // elsewhere: collisions, CheckCombo and UpdateSpeed.
        if (GlobalGameData.IsInGuide)
        {
            if (GlobalGameData.CurrentCarType == CarType.Normal)
            {
                switch (GlobalGameData.CurGamingState)
                {
                    case GamingState.Guide_Tilt:
                        if (nextGamingState != GamingState.Guide_Speed)
                        {
                            GuideTiltTime -= Time.deltaTime;
                            if (GuideTiltTime <= 0)
                            {
                                nextGamingState = GamingState.Guide_Speed;
                                Invoke("LaterSetNextGuideState", 1);
                            }
                        }
                        break;
                    case GamingState.Guide_Speed:
                        // The speed step passes once Speed.x reaches 4.
                        if (nextGamingState != GamingState.Guide_HitSide && Speed.x >= 4)
                        {
                            nextGamingState = GamingState.Guide_HitSide;
                            Invoke("LaterSetNextGuideState", 1);
                        }
                        break;
                    case GamingState.Guide_HitSide:
                        break;
                    case GamingState.Guide_Combo:
                        break;
                    // This step sets both the current and the next state at once, so the later
                    // LaterSetNextGuideState call only swaps the hints.
                    case GamingState.Guide_ComboOver:
                        GuideComboOverTime -= Time.deltaTime;
                        if (GuideComboOverTime <= 0)
                        {
                            nextGamingState = GamingState.Guide_BigCar;
                            GlobalGameData.CurGamingState = GamingState.Guide_BigCar;
                            Invoke("LaterSetNextGuideState", 0.5f);
                        }
                        break;
                    // After 10 seconds of the big-car step, hint 5 is hidden and hint 6 shown here
                    // before the UFO step is scheduled.
                    case GamingState.Guide_BigCar:
                        GuideBigCarTime -= Time.deltaTime;
                        if (GuideBigCarTime <= 0)
                        {
                            HideHint(5, true);
                            nextGamingState = GamingState.Guide_UFO;
                            GlobalGameData.CurGamingState = GamingState.Guide_UFO;
                            Invoke("LaterSetNextGuideState", 0.5f);
                        }
                        break;
                    case GamingState.Guide_UFO:
                        break;
                }
            }
            else if (GlobalGameData.CurrentCarType == CarType.Fly)
            {
                switch (GlobalGameData.CurGamingState)
                {
                    case GamingState.Guide_Fly:
                        if (nextGamingState != GamingState.Guide_FlySkill)
                        {
                            GuideTiltTime -= Time.deltaTime;
                            if (GuideTiltTime <= 0)
                            {
                                // The drag hint appears 2 seconds after the fly intro ends, one
                                // second after the skill step starts.
                                Invoke("ShowDragHint", 2f);
                                nextGamingState = GamingState.Guide_FlySkill;
                                Invoke("LaterSetNextGuideState", 1);
                            }
                        }
                        break;
                    case GamingState.Guide_FlySkill:
                        break;
                    case GamingState.Guide_FlyPress:
                        break;
                }
            }
            else if (GlobalGameData.CurrentCarType == CarType.Tank)
            {
                switch (GlobalGameData.CurGamingState)
                {
                    case GamingState.Guide_Tank:
                        if (nextGamingState != GamingState.Guide_TankHit)
                        {
                            GuideTiltTime -= Time.deltaTime;
                            if (GuideTiltTime <= 0)
                            {
                                nextGamingState = GamingState.Guide_TankHit;
                                Invoke("LaterSetNextGuideState", 1);
                            }
                        }
                        break;
                    case GamingState.Guide_TankHit:
                        break;
                    case GamingState.Guide_TankShoot:
                        break;
                }
            }
        }

        // A time scale of 0 means paused: the engine loops stop and nothing moves.
        if (Time.timeScale == 0)
        {
            if (AudioBoostRun.isPlaying)
            {
                AudioBoostRun.Stop();
            }
            if (AudioNormalRun.isPlaying)
            {
                AudioNormalRun.Stop();
            }
            return;
        }

        bool isBoosting = false;
        bool isJustPressBoost = false;

        float PreSpeedZ = Speed.z;

        if (IsInControl)
        {
            // Opening drop: physics carries the car until OpenTime runs out, then it lands. The
            // body turns kinematic, the entry RoadPlane hides, the Rigidbody's velocity becomes
            // Speed with y zeroed, and the car snaps to y 0.
            if (IsOpening)
            {
                OpenTime -= Time.deltaTime;
                if (OpenTime <= 0)
                {
                    IsOpening = false;
                    AudioManager.Instance.PlaySound("CarLand");
                    rigidbody.isKinematic = true;
                    RoadPlane.SetActiveRecursively(false);
                    Speed = rigidbody.velocity;
                    Speed.y = 0;
                    transform.position = new Vector3(transform.position.x, 0, transform.position.z);
                }
                return;
            }

            if (IsDead)
            {
                return;
            }

            CheckHPRecover();
            CheckCoinCollection();

            if (PlayerJustHit > 0)
            {
                PlayerJustHit -= Time.deltaTime;
            }

            float spinForce = 0;

            spinForce = Input.acceleration.x * 3;


            // Holding a touch boosts, except in the top-right corner: the top ninth of the screen
            // within the last 150 pixels of its width.
            if (Input.GetMouseButton(0))
            {
                if (Input.mousePosition.y > Screen.height * 8f / 9f && Input.mousePosition.x > Screen.width - 150)
                {

                }
                else
                {
                    isBoosting = true;
                }
            }
            else
            {
                isBoosting = false;
            }

            // A swipe up counts as the skill press. The baseline resets on press and release and
            // follows the finger on any frame where it is less than 10 pixels above it. So the
            // finger must keep rising at least 10 pixels per frame until it is 80 pixels above the
            // baseline; slower movement keeps resetting it.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {
                mousePreY = Input.mousePosition.y;
            }

            if (Input.GetMouseButton(0))
            {
                print(Input.mousePosition.y - mousePreY);
                if (Input.mousePosition.y - mousePreY < 10)
                {
                    mousePreY = Input.mousePosition.y;
                }
                else if (Input.mousePosition.y - mousePreY >= 80)
                {
                    isJustPressBoost = true;
                    mousePreY = Input.mousePosition.y;
                }
            }

            // Tilt x times 3 times (Sensitivity + 0.5). Example: tilt 0.1 with Sensitivity 0.5
            // gives 0.3.
            float SensitivityX = GlobalGameData.Sensitivity + 0.5f;
            spinForce *= SensitivityX;

            UpdateSpeed(spinForce, isBoosting, isJustPressBoost);
            // The shadow stays on the ground and shrinks with height: at y 0.6 its scale is 1 -
            // 0.3 = 0.7. For PiLi it is kept level, and its z scale shrinks as the body rolls.
            if (CarShadow != null)
            {
                CarShadow.localPosition = new Vector3(CarShadow.localPosition.x, -transform.position.y, CarShadow.localPosition.z);
                CarShadow.localScale = new Vector3(1 - transform.position.y / 2, 1 - transform.position.y / 2, 1 - transform.position.y / 2);
                if (GlobalGameData.CurrentCarType == CarType.PiLi)
                {
                    CarShadow.eulerAngles = new Vector3(0, CarShadow.eulerAngles.y, CarShadow.eulerAngles.z);
                    if (transform.eulerAngles.x != 0)
                    {
                        CarShadow.localScale = new Vector3(CarShadow.localScale.x, CarShadow.localScale.y,
                            CarShadow.localScale.z - Mathf.Abs(transform.eulerAngles.x / 180));
                    }
                }
            }
            
        }
        else
        {
            // An instance that is not the player cruises at MinSpeedX until OnHit, then drifts on
            // hitSpeed. A backward knock slows it to half MinSpeedX; otherwise forward speed is
            // hitSpeed.x * 1.5 * MinSpeedX and sideways speed is hitSpeed.z * MinSpeedX.
            if (IsDead)
            {
                return;
            }
            if (!isHit)
            {
                Speed.x = MinSpeedX;
                Speed.y = Speed.z = 0;
            }
            else
            {
                if (hitSpeed.x < 0)
                {
                    Speed.x = MinSpeedX * 0.5f;
                }
                else
                {
                    Speed.x = hitSpeed.x * MinSpeedX * 1.5f;
                }
                Speed.z =  hitSpeed.z * MinSpeedX;
                Speed.y = 0;
            }

        }

        // Moves by Speed for this frame and clamps z to the lane band, so the car never leaves
        // ±MaxZ however large Speed.z gets.
        Vector3 curPos = transform.position;
        curPos += Speed * Time.deltaTime;
        curPos.z = Mathf.Min(curPos.z, MaxZ);
        curPos.z = Mathf.Max(curPos.z, -MaxZ);

        // y is floored at the ground. The landing sound plays only when the car was still falling,
        // and the fall stops.
        if (curPos.y < 0)
        {
            curPos.y = 0;
            if (Speed.y < 0)
            {
                Speed.y = 0;
                AudioManager.Instance.PlaySound("CarLand");
            }
        }

        // A car marked IsDeadInAir dies on the frame it reaches the ground. PlayerDead runs before
        // this frame's position is written.
        if (IsInControl && IsDeadInAir && curPos.y == 0)
        {
            PlayerDead();
            return;
        }
        transform.position = curPos;

        // Flying Fly and Last cars show their flight effects only above 0.15 height: trails for
        // Fly, particle emitters for Last.
        if (GlobalGameData.CurrentCarType == CarType.Fly || GlobalGameData.CurrentCarType == CarType.Last)
        {
            if (isFlying)
            {
                if (transform.position.y > 0.15f)
                {
                    if (GlobalGameData.CurrentCarType == CarType.Fly)
                    {
                        TrailerLeft.time = 0.5f;
                        TrailerRight.time = 0.5f;

                    }
                    else if (SpeedFlyEffectEmits != null)
                    {
                        for (int i = 0; i < SpeedFlyEffectEmits.Length; i++)
                        {
                            SpeedFlyEffectEmits[i].emit = true;
                        }
                    }
                }
                else
                {
                    TrailerLeft.time = 0f;
                    TrailerRight.time = 0f;
                    if (SpeedFlyEffectEmits != null)
                    {
                        for (int i = 0; i < SpeedFlyEffectEmits.Length; i++)
                        {
                            SpeedFlyEffectEmits[i].emit = false;
                        }
                    }
                }
            }
            else
            {
                TrailerLeft.time = 0f;
                TrailerRight.time = 0f;
                if (SpeedFlyEffectEmits != null)
                {
                    for (int i = 0; i < SpeedFlyEffectEmits.Length; i++)
                    {
                        SpeedFlyEffectEmits[i].emit = false;
                    }
                }
            }
        }
        else if (GlobalGameData.CurrentCarType == CarType.PiLi)
        {
            // PiLi shows trails while boosting or turning hard. The turn sound plays when
            // |Speed.z| crosses 0.8 without boost.
            if (isBoosting)
            {
                TrailerLeft.time = 0.5f;
                TrailerRight.time = 0.5f;
            }
            else
            {
                TrailerLeft.time = 0f;
                TrailerRight.time = 0f;
            }

            if (Mathf.Abs(Speed.z) > 0.8f)
            {
                TrailerLeft.time = 0.5f;
                TrailerRight.time = 0.5f;
                if (!isBoosting && Mathf.Abs(PreSpeedZ) <= 0.8f)
                {
                    AudioManager.Instance.PlaySound("CarTurn");
                }
            }
        }
        else
        {
            // Other car types show trails only in hard turns, with the turn sound on the frame
            // |Speed.z| first exceeds 0.8.
            if (Mathf.Abs(Speed.z) > 0.8f)
            {
                TrailerLeft.time = 0.5f;
                TrailerRight.time = 0.5f;
                if (Mathf.Abs(PreSpeedZ) <= 0.8f)
                {
                    AudioManager.Instance.PlaySound("CarTurn");
                }
            }
            else
            {
                TrailerLeft.time = 0f;
                TrailerRight.time = 0f;
            }
        }
        // Euler angles come back in [0, 360). Values over 180 are mapped to negatives, so 300
        // becomes -60 and the roll can be eased toward 0 by its sign.
        float RotateX = transform.localEulerAngles.x;
        if (RotateX > 180)
        {
            RotateX = RotateX - 360;
        }

        // PiLi rolls while boosting. The side is chosen at boost start from Speed.z, and the roll
        // moves toward ±70 degrees at 180 degrees per second, about 0.39 seconds. It eases back to
        // 0 at the same rate after release.
        if (GlobalGameData.CurrentCarType == CarType.PiLi)
        {
            if (isBoosting)
            {
                if (!isRotating)
                {
                    isRotating = true;
                    if (Speed.z <= 0)
                    {
                        rotateSide = true;
                    }
                    else
                    {
                        rotateSide = false;
                    }
                }
                if (rotateSide)
                {
                    if (RotateX > -70)
                    {
                        RotateX -= 180 * Time.deltaTime;
                        RotateX = Mathf.Max(-70, RotateX);
                    }
                }
                else
                {
                    if (RotateX < 70)
                    {
                        RotateX += 180 * Time.deltaTime;
                        RotateX = Mathf.Min(70, RotateX);
                    }
                }
            }
            else
            {
                isRotating = false;
                if (RotateX != 0)
                {
                    if (RotateX > 0)
                    {
                        RotateX -= 180 * Time.deltaTime;
                        RotateX = Mathf.Max(0, RotateX);
                    }
                    else
                    {
                        RotateX += 180 * Time.deltaTime;
                        RotateX = Mathf.Min(0, RotateX);
                    }
                }
            }
        }
        // Fly and Last cars bank with drift instead, 20 degrees per unit of Speed.z.
        if (GlobalGameData.CurrentCarType == CarType.Fly || GlobalGameData.CurrentCarType == CarType.Last)
        {
            RotateX = 20 * Speed.z;
        }

        // Yaw follows drift at -10 degrees per unit of Speed.z, and the z-axis angle follows
        // vertical speed at 15 per unit. Example: Speed.y 1.8 at jump start tilts the car 27
        // degrees.
        transform.localEulerAngles = new Vector3
       (
             RotateX ,
               -10 * Speed.z,
               15*Speed.y
    );

        // Bat position history: during the first second a position is recorded every frame. After
        // that, prePositionTime stays 1 second behind the last record, so the 1.03 test fires
        // every 0.03 seconds. A record at t = 2.00 sets prePositionTime to 1.00, and the next
        // comes at 2.03.
        if (IsInControl && GlobalGameData.CurrentCarType == CarType.Bat)
        {
            totalTime += Time.deltaTime;
            if (totalTime < 1f || totalTime - prePositionTime >= 1.03f)
            {
                prePositionTime = totalTime - 1;

                for (int i = PrePosition.Length - 2; i >= 0; i--)
                {
                    PrePosition[i + 1] = PrePosition[i];

                }
                PrePosition[0] = transform.position;
            }

            // The shadows trail slightly behind in x and take their z from older history entries,
            // so they draw the car's recent swerves.
            CarFollowShadow1.transform.position = new Vector3(transform.position.x - 0.03f, transform.position.y, PrePosition[1].z);
            CarFollowShadow2.transform.position = new Vector3(transform.position.x - 0.06f, transform.position.y, PrePosition[3].z);
            CarFollowShadow3.transform.position = new Vector3(transform.position.x - 0.12f, transform.position.y, PrePosition[6].z);
            CarFollowShadow4.transform.position = new Vector3(transform.position.x - 0.2f, transform.position.y, PrePosition[9].z);         
        }
    }

    /// <summary>
    /// Raises the floor speed by 0.5 for every full 200 of run distance, capped at 6 and at
    /// MaxSpeedX, and returns false once a cap is reached. Example: MinSpeedXOrig 1 at distance 650
    /// gives d = 3 and MinSpeedX 2.5, and returns true.
    /// </summary>
    public bool SetMinSpeed()
    {
        int d = (int)(GlobalGameData.CurrentRunDistance / 200);
        MinSpeedX = MinSpeedXOrig + 0.5f * d;

        MinSpeedX = Mathf.Min(6f, MinSpeedX);
        MinSpeedX = Mathf.Min(MaxSpeedX, MinSpeedX);
        if (MinSpeedX >= MaxSpeedX || MinSpeedX >= 6f )
        {
            return false;
        }
        return true;
    }

    private void HideShieldOnObj()
    {
        ShieldOnObj.SetActiveRecursively(false);
    }

    /// <summary>
    /// UFO damage, limited by UFODestroyCD. LBJN and Last cars pay ReduceHP_UFO from MP and flash
    /// the shield if it is hidden; they lose HP only when MP is short. Other cars lose HP directly
    /// through ReduceHP, which skips Hurt's immunity window.
    /// </summary>
    public void UFODestroy()
    {
        if (UFODestroyCD <= 0)
        {
            UFODestroyCD += UFODestroyCDMax + Random.Range(-0.3f, 0.3f);
            isUFOFiring = true;

            if (GlobalGameData.CurrentCarType == CarType.LBJN || GlobalGameData.CurrentCarType == CarType.Last)
            {
                if (ReduceMP(ReduceHP_UFO))
                {
                    if (Shield != null && ShieldOnObj != null && !ShieldOnObj.active)
                    {
                        ShieldOnObj.SetActiveRecursively(true);
                        iTween.ShakeScale(ShieldOnObj, iTween.Hash("x", 0.3f,
                            "y", 0.3f, "z", 0.3f, "time", 0.5f, "oncomplete", "HideShieldOnObj", "oncompletetarget", gameObject));
                    }
                }
                else
                {
                    ReduceHP(ReduceHP_UFO);
                }
            }
            else
            {
                ReduceHP(ReduceHP_UFO);
            }
        }
    }

    /// <summary>
    /// Saves the run: the best record, this run's coins added to the stored total, and the game
    /// state set to End. A run reaching PromptRatingCoinCount coins raises the rating prompt the
    /// first time only. Then the end menu shows and the main camera is switched off.
    /// </summary>
    void End()
    {
        GlobalGameData.UpdateBestRecord();
        GlobalGameData.TotalCoin += GlobalGameData.ThisTimeCoin;
        PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);
        GlobalGameData.CurGameState = GameState.End;
        if (GlobalGameData.ThisTimeCoin >= GlobalGameData.PromptRatingCoinCount && PlayerPrefs.GetInt("IsPrompted", 0) == 0)
        {
            PlayerPrefs.SetInt("IsPrompted", 1);
            GlobalGameData.IsToShowPromptRating = true;
        }
        EndMenu.SetActiveRecursively(true);
        Camera.main.enabled = false;
    }

    /// <summary>
    /// For LBJN and Last cars, MP absorbs damage point for point up to the MP available, and the
    /// absorbed amount is returned for Hurt to subtract. Example: damage 30 with MP 10 absorbs 10
    /// and leaves 20 for HP; 10 is not above 15, so no flash or sound plays.
    /// </summary>
    private int CheckShield(int reduceHP)
    {
        if (GlobalGameData.CurrentCarType == CarType.LBJN || GlobalGameData.CurrentCarType == CarType.Last)
        {
            int ReduceMPMax = Mathf.Min(reduceHP, MP);
            ReduceMP(ReduceMPMax);
            if (ReduceMPMax > reduceHP / 2)
            {
                ShieldOnObj.SetActiveRecursively(true);
                iTween.ShakeScale(ShieldOnObj, iTween.Hash("x", 0.3f,
                    "y", 0.3f, "z", 0.3f, "time", 0.5f, "oncomplete", "HideShieldOnObj", "oncompletetarget", gameObject));
                AudioManager.Instance.PlaySound("CarShieldHurt");
            }
            return ReduceMPMax;
        }
        return 0;
    }

    /// <summary>
    /// Damage path with immunity. Nothing is applied during a dash, the opening drop or
    /// invisibility. Otherwise, once PlayerJustHit has run out, the shield absorbs first, and any
    /// remainder hits HP and restarts the immunity window. With isNeedSlowDown the car drops to
    /// half MinSpeedX, and if damage got through, boost and combo end. Inside the immunity window
    /// it applies nothing and returns the amount passed in.
    /// </summary>
    int Hurt(int HurtHP, bool isNeedSlowDown)
    {
        if (isDashing || IsOpening)
        {
            return 0;
        }

        if (isHiding)
        {
            return 0;
        }

        if (PlayerJustHit <= 0)
        {
            HurtHP -= CheckShield(HurtHP);
            if (HurtHP != 0)
            {
                PlayerJustHit = PlayerJustHitAdd;
                ReduceHP(HurtHP);
            }

            if (isNeedSlowDown)
            {
                if (HurtHP > 0)
                {
                    CheckOneTimeBoost(false);
                    CheckCombo(false);
                }
                Speed.x = MinSpeedX / 2;
            }
        }
        return HurtHP;
    }

    /// <summary>
    /// Revives the car after the recover dialog. It hides the crash effect, restarts the opening
    /// drop from the camera's x at height 2 with OpenSpeed and the full OpenTime, refills HP and
    /// MP, and reattaches the camera. IsUsedRecover stops ResetTimeScale from offering this a
    /// second time.
    /// </summary>
    public void Recover()
    {
        AudioManager.Instance.PlaySound("Rebirth");
        IsUsedRecover = true;
        carCrashAnim.SetActiveRecursively(false);

        IsOpening = true;
        OpenTime = OpenTimeOrig;
        RoadPlane.SetActiveRecursively(true);

        transform.position = new Vector3(Camfollow.transform.position.x, 2, 0);
        rigidbody.isKinematic = false;
        rigidbody.velocity = OpenSpeed;
        Camfollow.FollowTarget = transform;

        HP = HPMax;
        MP = MPMax;

        RefreshHP();
        RefreshMP();

        if (ShieldOnObj != null)
        {
            ShieldOnObj.SetActiveRecursively(false);
        }
        IsDead = false;
        IsDeadInAir = false;
        SDK.HideMoGoAD();
    }

    /// <summary>
    /// Black fade after 1 second, then End at 2 seconds.
    /// </summary>
    public void Dead()
    {
        Invoke("BlackOut", 1f);
        Invoke("End", 2f);
    }

    /// <summary>
    /// Runs after the death slow motion. If boxes were collected, it dims the screen, places them
    /// centred 30 units apart, opens them 2.5 seconds apart, clears the counts and calls itself
    /// again a second after the last one. The next pass finds no boxes and offers the recover
    /// dialog when lives remain and none was used; otherwise it ends the run.
    /// </summary>
    void ResetTimeScale()
    {
        Time.timeScale = 1;

        int canBoxCount = 0;
        int tmpBoxCount = 0;
        for (int i = 0; i < GetBoxCount.Length; i++)
        {
            tmpBoxCount += GetBoxCount[i];
        }

        if (tmpBoxCount > 0)
        {
            GlobalGameData.IsOpeningBox = true;
            BlackMask.SetActiveRecursively(true);
            iTween.ColorTo(BlackMask, iTween.Hash("a", 0.8f, "time", 1));

            float curX;
            // Layout example: 4 boxes start at 15 - 2 * 30 = -45 and go to -45, -15, 15, 45, while
            // 3 boxes start at -30 and go to -30, 0, 30. Opening times are 1, 3.5, 6 and so on, so
            // with 3 boxes curTime ends at 8.5 and the next pass runs at 9.5 seconds.
            if (tmpBoxCount % 2 == 0)
            {
                curX = 15 - (tmpBoxCount / 2) * 30;
            }
            else
            {
                curX = 0 - (tmpBoxCount / 2) * 30;
            }

            float curTime = 1f;
            for (int i = 0; i < GetBoxCount.Length; i++)
            {
                if (GetBoxCount[i] > 0)
                {
                    for (int count = 0; count < GetBoxCount[i]; count++)
                    {
                        OpenBox curBox = (Instantiate(Box, new Vector3(curX, -30, -3.5f), Quaternion.identity) as GameObject).GetComponent<OpenBox>();
                        curBox.SetBoxType((BoxType)i);
                        curBox.Open(curTime);
                        curX += 30;
                        curTime += 2.5f;
                    }
                }
                GetBoxCount[i] = 0;
            }
            Invoke("ResetTimeScale", curTime + 1);
        }
        else
        {
            GlobalGameData.IsOpeningBox = false;
            iTween.ColorTo(BlackMask, iTween.Hash("a", 0f, "time", 0.1f));

            if (GlobalGameData.ItemLifeCount > 0 && !IsUsedRecover)
            {
                theUIManager.ShowAskRecoverDialog();
                IsShowingDialog = true;
            }
            else
            {
                Dead();
            }
        }
    }

    private void BlackOut()
    {
        BlackMask.SetActiveRecursively(true);
        iTween.ColorTo(BlackMask, iTween.Hash("a", 1, "time", 1));
    }

    /// <summary>
    /// Combo reward for LBJN. It needs a nonzero theDashAdd and holds DashingSpeed with the dash
    /// effects until ShortDashOver clears ShortDashingTime. After that UpdateSpeed counts down
    /// whatever DashingTime is left.
    /// </summary>
    private void ShortDash()
    {
        if (theDashAdd == 0)
        {
            return;
        }
        if (carAutoShine != null)
        {
            carAutoShine.Begin();
        }

        isDashing = true;
        ShortDashingTime = 1f;
        Speed.x = DashingSpeed;
        SpeedUpAhead.enableEmission = true;
        for (int i = 0; i < SpeedUpDashEffectEmits.Length; i++)
        {
            SpeedUpDashEffectEmits[i].emit = true;
        }
    }
    public void ShortDashOver()
    {
        ShortDashingTime = 0;
    }

    /// <summary>
    /// Item dash: DashingSpeed for DashingTimeMax seconds. The pickup sounds play first; during an
    /// opening dash nothing else changes, so the item adds no dash.
    /// </summary>
    void Dash()
    {
        AudioManager.Instance.PlaySound("InGameGetBoost");
        AudioManager.Instance.PlaySound("InGameBoostLoop");

        if (OpenDashDistance > GlobalGameData.CurrentRunDistance)
        {
            return;
        }
        if (carAutoShine != null)
        {
            carAutoShine.Begin();
        }
        
        isDashing = true;
        DashingTime = DashingTimeMax;
        Speed.x = DashingSpeed;
        SpeedUpAhead.enableEmission = true;
        for (int i = 0; i < SpeedUpDashEffectEmits.Length; i++)
        {
            SpeedUpDashEffectEmits[i].emit = true;
        }
    }

    /// <summary>
    /// Starts the run's opening dash: double DashingSpeed until the run distance reaches dis. A dis
    /// of 500 or more picks a blue flare colour and its own sound.
    /// </summary>
    void OpenDash(float dis)
    {
        OpenDashDistance = dis;
        if (carAutoShine != null)
        {
            carAutoShine.Begin();
        }

        isDashing = true;
        Speed.x = DashingSpeed * 2;
        SpeedUpAhead.enableEmission = true;
        for (int i = 0; i < SpeedUpDashEffectEmits.Length; i++)
        {
            SpeedUpDashEffectEmits[i].emit = true;
        }

        if (dis >= 500)
        {
            AudioManager.Instance.PlaySound("InGameGetBoost5K");
            SpeedUpAhead.startColor = new Color(0, 0.5f, 1, 1);
        }
        else
        {
            AudioManager.Instance.PlaySound("InGameGetBoost");
        }

    }

    /// <summary>
    /// Heals, capped at HPMax, then redraws the bar and fire.
    /// </summary>
    void Repair(int hp)
    {
        HP += hp;
        HP = Mathf.Min(HP, HPMax);
        RefreshHP();
        AudioManager.Instance.PlaySound("CarHPDrain");
    }

    /// <summary>
    /// Invoke targets for AddCoin: coin i runs CreateBigCoin with pitch i + 1, so the coin pitches
    /// rise over the first eight coins.
    /// </summary>
    void CreateBigCoin0()
    {
        CreateBigCoin(1);
    }

    void CreateBigCoin1()
    {
        CreateBigCoin(2);
    }

    void CreateBigCoin2()
    {
        CreateBigCoin(3);
    }

    void CreateBigCoin3()
    {
        CreateBigCoin(4);
    }

    void CreateBigCoin4()
    {
        CreateBigCoin(5);
    }

    void CreateBigCoin5()
    {
        CreateBigCoin(6);
    }

    void CreateBigCoin6()
    {
        CreateBigCoin(7);
    }

    void CreateBigCoin7()
    {
        CreateBigCoin(8);
    }

    /// <summary>
    /// Spawns a gold coin at GenerateCoinPosition, parented to the main camera, flying to the
    /// current car with the given pitch. The position and isLocalUp are read when the Invoke fires,
    /// so another AddCoin in between moves coins still pending.
    /// </summary>
    void CreateBigCoin(float pitch)
    {
        Debug.Log("pitch:" + pitch);
        GameObject newGolden = Instantiate(GlobalGameData.CurrentCarObject.GoldPrefab, GenerateCoinPosition, Quaternion.identity) as GameObject;
        newGolden.transform.parent = Camera.mainCamera.transform;
        GoldControl goldControl = newGolden.GetComponent<GoldControl>();
        goldControl.ThePitch = pitch;
        goldControl.Target = GlobalGameData.CurrentCarObject.transform;
        goldControl.isLocalUp = isLocalUp;
    }

    /// <summary>
    /// Silver counterpart of CreateBigCoin, with no pitch, using the same shared position and up
    /// flag.
    /// </summary>
    void CreateCoin()
    {
        GameObject newGolden = Instantiate(GlobalGameData.CurrentCarObject.SilverPrefab, GenerateCoinPosition, Quaternion.identity) as GameObject;
        newGolden.transform.parent = Camera.mainCamera.transform;
        GoldControl goldControl = newGolden.GetComponent<GoldControl>();
        goldControl.Target = GlobalGameData.CurrentCarObject.transform;
        goldControl.isLocalUp = isLocalUp;
    }

    /// <summary>
    /// Spawns count coins 0.1 seconds apart through CreateBigCoin0 to CreateBigCoin7; the ninth
    /// coin onward reuse CreateBigCoin7. With isCountCombo the combo adds up to 9 more: CurCombo 5
    /// adds 4, so 3 coins become 7.
    /// </summary>
    public void AddCoin(int count, Vector3 position, bool localUp, bool isCountCombo)
    {
        if (isCountCombo)
        {
            count += Mathf.Min(9, Mathf.Max(0, CurCombo - 1));
        }
        isLocalUp = localUp;
        GenerateCoinPosition = position;
        for (int i = 0; i < count; i++)
        {
            int funcIndex = Mathf.Min(7, i);
            Invoke("CreateBigCoin" + funcIndex, 0.1f * i);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact is used, both for the spark and for the front-crash test.
        ContactPoint contact = collision.contacts[0];
        Collider otherCollider = contact.otherCollider;

        Instantiate(HitEffect, contact.point, Quaternion.identity);

        print("IsInControl:" + IsInControl);
        if (IsInControl)
        {
            if (otherCollider.gameObject.tag == "Bullet")
            {
                return;
            }
            // A YunShi hit is ignored during a dash, its grace time or the opening drop. Otherwise
            // it is counted and hurts with slowdown, and the no-hit state ends.
            if (otherCollider.gameObject.tag == "YunShi")
            {
                if (isDashing || DashingOverTime > 0 || IsOpening)
                {
                    return;
                }
                GlobalGameData.ThisTimeHitByYunShiCount++;
                Hurt(ReduceHP_Yunshi, true);
                GlobalGameData.IsInNoHitState = false;
                AudioManager.Instance.PlaySound("CarBigHitSide");
            }
            // A LuZhang is destroyed with a falling-piece effect even mid-dash, but then deals no
            // damage during a dash or its grace time, and never to End or Tank cars.
            if (otherCollider.gameObject.tag == "LuZhang")
            {
                GlobalGameData.ThisTimeHitLuZhangCount++;
                GlobalGameData.CurrentCarObject.PlayLuZhangDown(otherCollider.gameObject.transform.position);
                Destroy(otherCollider.gameObject);

                GlobalGameData.IsInNoHitState = false;
                AudioManager.Instance.PlaySound("CarBigHitSide");

                if (isDashing || DashingOverTime > 0)
                {
                    return;
                }
                if(GlobalGameData.CurrentCarType != CarType.End && GlobalGameData.CurrentCarType != CarType.Tank)
                {
                    Hurt(ReduceHP_LuZhang, true);
                }
            }
            if (otherCollider.gameObject.tag == "YunShiBlue")
            {
                if (isDashing || DashingOverTime > 0 || IsOpening)
                {
                    return;
                }
                GlobalGameData.ThisTimeHitByYunShiCount++;
                Hurt(ReduceHP_YunshiBlue, true);
                GlobalGameData.IsInNoHitState = false;
                AudioManager.Instance.PlaySound("CarBigHitSide");
            }
            else if (otherCollider.gameObject.tag == "ItemGas")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.Gas);
            }
            else if (otherCollider.gameObject.tag == "ItemDash")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.Dash);
            }
            else if (otherCollider.gameObject.tag == "ItemRepair")
            {
                Destroy(otherCollider.gameObject);
                GameObject effect = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                effect.transform.parent = transform;
                Repair(50);
            }
            else if (otherCollider.gameObject.tag == "ItemMagnet")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.Magnet);
            }
            else if (otherCollider.gameObject.tag == "Car" || otherCollider.gameObject.tag == "BigCar" || otherCollider.gameObject.tag == "BoxCar")
            {
                // Car hits run in stages: effect on the enemy, dash handling, sideways bounce,
                // damage or front-crash test, then combo and coins.
                GlobalGameData.IsInNoHitState = false;
                print("SetNotHit4");
                bool isHitFront = false;
                CarEnemyControl curEnemyControl = otherCollider.gameObject.GetComponent<CarEnemyControl>();
                int coinCountTimes = 1;
                if (curEnemyControl != null)
                {

                    print("Show Coin");
                    // A dash knocks the enemy with force 3. An airborne Muscle or Fly car (above
                    // 0.05) presses it from above and earns triple coins; pressing a BigCar, or
                    // any press by a Fly car, needs thePressLargeCar. Otherwise a small car, or
                    // any car hit by a Tank, is knocked with force 1, and an End car destroys a
                    // non-BigCar target half the time. Each knock or press is skipped when
                    // CheckBoxCarReduceHP returns true.
                    if (isDashing)
                    {
                        if (!curEnemyControl.CheckBoxCarReduceHP(100, true))
                        {
                            curEnemyControl.OnHit(transform.position, 3, true);
                        }
                        
                    }
                    else if ((GlobalGameData.CurrentCarType == CarType.Muscle || GlobalGameData.CurrentCarType == CarType.Fly)
                        && transform.position.y > 0.05f
                        && (otherCollider.gameObject.tag != "BigCar" || thePressLargeCar != 0)
                        && (GlobalGameData.CurrentCarType != CarType.Fly || thePressLargeCar != 0))
                    {
                        if (!curEnemyControl.CheckBoxCarReduceHP(100, true))
                        {
                            curEnemyControl.OnUpPress();
                        }
                        isHitFront = true;
                        coinCountTimes = 3;
                        AudioManager.Instance.PlaySound("CarImpact");
                    }
                    else if (otherCollider.gameObject.tag != "BigCar" || GlobalGameData.CurrentCarType == CarType.Tank)
                    {
                        if (otherCollider.gameObject.tag != "BigCar" && GlobalGameData.CurrentCarType == CarType.End
                            && Random.Range(0, 1f) <= 0.5f)
                        {
                            if (!curEnemyControl.CheckBoxCarReduceHP(55, true))
                            {
                                curEnemyControl.DirectDestroy(true, false);
                            }
                        }
                        else if (!curEnemyControl.CheckBoxCarReduceHP(55, true))
                        {
                            curEnemyControl.OnHit(transform.position, 1, true);
                        }
                    }

                }
             
                // During a dash or its grace time the hit costs nothing. The combo grows and the
                // coins pay, and the enemy's coin range is zeroed so it pays only once.
                if (isDashing || DashingOverTime > 0)
                {
                    CheckCombo(true);
                    if (curEnemyControl.CoinCountMin > 0)
                    {
                        // Coin example: CoinCountMin 1 and Max 3 give 1 or 2 (exclusive upper
                        // bound). theCoinAdd 1 makes that 2 or 3, and a press multiplies it to 6
                        // or 9 before AddCoin adds the combo bonus.
                        AddCoin((Random.Range(curEnemyControl.CoinCountMin, curEnemyControl.CoinCountMax) + theCoinAdd) * coinCountTimes,
                            otherCollider.gameObject.transform.position, true, true);
                        curEnemyControl.CoinCountMin = curEnemyControl.CoinCountMax = 0;
                    }

                    AudioManager.Instance.PlaySound("CarBigHitFront");
                    return;
                }

                // Bounce away sideways by 4 times the z gap: an enemy 0.1 toward +z lowers Speed.z
                // by 0.4. Invisible Bat cars pass through without it.
                if (!isHiding)
                {
                    Vector3 dist = otherCollider.gameObject.transform.position - transform.position;
                    Speed.z -= dist.z * 4;
                }

                bool isHitReduceSpeed = false;
                if (!isHitFront)
                {
                    // A side hit on a BigCar hurts every car type except Tank with slowdown, and
                    // this counts as a damaging hit for combo and coins.
                    if (otherCollider.gameObject.tag == "BigCar" && GlobalGameData.CurrentCarType != CarType.Tank)
                    {
                        Hurt(ReduceHP_Car, true);
                        isHitReduceSpeed = true;
                        AudioManager.Instance.PlaySound("CarBigHitSide");
                    }
                    else if (GlobalGameData.CurrentCarType != CarType.Tank)
                    {
                        bool isFrontCrash = false;
                        Vector3 newContactPoint = collision.contacts[0].point - Speed * Time.deltaTime;
                        // The contact point is moved back by one frame of travel. A front crash
                        // needs it at or behind the enemy's rear face (enemy centre x minus the
                        // point at least half the scaled box length) and the two boxes overlapping
                        // in z by more than 0.02. Example: an enemy box 1 long at scale 0.5 needs
                        // the point 0.25 or more behind its centre.
                        if (otherCollider.transform.position.x - newContactPoint.x
                            >= (otherCollider as BoxCollider).size.x * otherCollider.transform.localScale.x / 2)
                        {
                            if (Mathf.Abs(otherCollider.transform.position.z - transform.position.z) <=
                                (otherCollider as BoxCollider).size.z * otherCollider.transform.localScale.z / 2
                                + (collider as BoxCollider).size.z * transform.localScale.z / 2 - 0.02f)
                            {
                                isFrontCrash = true;
                                // An End car attacks instead of taking damage. Other cars take
                                // ReduceHP_Car, and the hit only counts as damaging if something
                                // got past the shield and immunity.
                                if (GlobalGameData.CurrentCarType == CarType.End)
                                {
                                    TransformAnim.Play("Attack");
                                    TransformAnim.PlayQueued("Run");
                                    AudioManager.Instance.PlaySound("CarDoomAttack");
                                }
                                else if (Hurt(ReduceHP_Car, true) > 0)
                                {
                                    isHitReduceSpeed = true;
                                }

                                if (otherCollider.gameObject.tag == "Car")
                                {
                                    AudioManager.Instance.PlaySound("CarSmallHitFront");
                                }
                                else if (otherCollider.gameObject.tag == "BoxCar")
                                {
                                    AudioManager.Instance.PlaySound("CarMiddleHitFront");
                                }
                                else if (otherCollider.gameObject.tag == "BigCar")
                                {
                                    AudioManager.Instance.PlaySound("CarBigHitFront");
                                }
                            }
                        }
                        // A side scrape costs nothing, only a sound by car size, and it moves the
                        // guide from its hit-side step to the combo step.
                        if (!isFrontCrash)
                        {
                            if (GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_HitSide)
                            {
                                HideHint(2, true);
                                GlobalGameData.CurGamingState = GamingState.Guide_Combo;
                            }

                            if (otherCollider.gameObject.tag == "Car")
                            {
                                AudioManager.Instance.PlaySound("CarSmallHitSide");
                            }
                            else if (otherCollider.gameObject.tag == "BoxCar")
                            {
                                AudioManager.Instance.PlaySound("CarMiddleHitSide");
                            }
                            else if (otherCollider.gameObject.tag == "BigCar")
                            {
                                AudioManager.Instance.PlaySound("CarBigHitSide");
                            }
                        }

                    }
                }
                // Any enemy hit that cost no HP counts as a win: the combo grows and the coins pay
                // once. Tank rams also advance the tank guide after 3, with the drag hint 2
                // seconds later.
                if (curEnemyControl != null && !isHitReduceSpeed)
                {
                    if (GlobalGameData.CurrentCarType == CarType.Tank)
                    {
                        AudioManager.Instance.PlaySound("CarTankAttack");
                        TankHitKill++;
                        if (TankHitKill >= 3 && GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_TankHit && nextGamingState != GamingState.Guide_TankShoot)
                        {
                            Invoke("ShowDragHint", 2f);
                            GlobalGameData.ThisTimeTankBulletKill = 0;
                            nextGamingState = GamingState.Guide_TankShoot;
                            Invoke("LaterSetNextGuideState", 1);
                        }
                    }
                    CheckCombo(true);
                    if (curEnemyControl.CoinCountMin > 0)
                    {
                        AddCoin((Random.Range(curEnemyControl.CoinCountMin, curEnemyControl.CoinCountMax) + theCoinAdd) * coinCountTimes,
                            otherCollider.gameObject.transform.position, true, true);
                        curEnemyControl.CoinCountMin = curEnemyControl.CoinCountMax = 0;
                    }
                }
            }
            else if (otherCollider.gameObject.tag == "BoxWood")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.BoxWood);
            }
            else if (otherCollider.gameObject.tag == "BoxTong")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.BoxTong);
            }
            else if (otherCollider.gameObject.tag == "BoxSilver")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.BoxSilver);
            }
            else if (otherCollider.gameObject.tag == "BoxGold")
            {
                Destroy(otherCollider.gameObject);
                OnGetItem(eItemType.BoxGold);
            }
        }
    }

    /// <summary>
    /// Box pickups raise GetBoxCount for opening after death and punch the tip icon for 2 seconds,
    /// paused on the frame for that box kind; the tip shows only while alive. A magnet restarts its
    /// timer at full. A dash item runs Dash. Gas refills MP only for MP cars, by 50 plus a fifth of
    /// MPMax, so 70 for MPMax 100.
    /// </summary>
    public void OnGetItem(eItemType item)
    {
        switch (item)
        {
            case eItemType.BoxWood:
                GameObject newEffect = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect.transform.parent = transform;

                GetBoxCount[0]++;
                if (!IsDead)
                {
                    TipGetBox.SetActiveRecursively(true);
                }
                TipGetBoxBox.DoAnim(0);
                TipGetBoxBox.PauseAnim();
                iTween.PunchScale(TipGetBox, iTween.Hash("x", 1f, "y", 1f, "time", 2f,
                                             "oncomplete", "TipGetBoxShaked", "oncompletetarget", gameObject));
                AudioManager.Instance.PlaySound("InGameGetCase");
                break;
            case eItemType.BoxTong:
                GameObject newEffect2 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect2.transform.parent = transform;

                GetBoxCount[1]++;
                if (!IsDead)
                {
                    TipGetBox.SetActiveRecursively(true);
                }
                TipGetBoxBox.DoAnim(1);
                TipGetBoxBox.PauseAnim();
                iTween.PunchScale(TipGetBox, iTween.Hash("x", 1f, "y", 1f, "time", 2f,
                                             "oncomplete", "TipGetBoxShaked", "oncompletetarget", gameObject));
                AudioManager.Instance.PlaySound("InGameGetCase");
                break;
            case eItemType.BoxSilver:
                GameObject newEffect3 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect3.transform.parent = transform;

                GetBoxCount[2]++;
                if (!IsDead)
                {
                    TipGetBox.SetActiveRecursively(true);
                }
                TipGetBoxBox.DoAnim(2);
                TipGetBoxBox.PauseAnim();
                iTween.PunchScale(TipGetBox, iTween.Hash("x", 1f, "y", 1f, "time", 2f,
                                             "oncomplete", "TipGetBoxShaked", "oncompletetarget", gameObject));
                AudioManager.Instance.PlaySound("InGameGetCase");
                break;
            case eItemType.BoxGold:
                GameObject newEffect4 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect4.transform.parent = transform;


                GetBoxCount[3]++;
                if (!IsDead)
                {
                    TipGetBox.SetActiveRecursively(true);
                }
                TipGetBoxBox.DoAnim(3);
                TipGetBoxBox.PauseAnim();
                iTween.PunchScale(TipGetBox, iTween.Hash("x", 1f, "y", 1f, "time", 2f,
                                             "oncomplete", "TipGetBoxShaked", "oncompletetarget", gameObject));
                AudioManager.Instance.PlaySound("InGameGetCase");
                break;
            case eItemType.Magnet:
                AudioManager.Instance.PlaySound("InGameGetMagnet");
                AudioManager.Instance.PlaySound("InGameGetMagnetLoop");
                GameObject newEffect5 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect5.transform.parent = transform;

                HaveCoinCollectionTime = HaveCoinCollectionTimeMax;
                MagnetEmitter.minEmission = MagnetEmitter.maxEmission = 100;
                break;
            case eItemType.Dash:
                GameObject newEffect6 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect6.transform.parent = transform;
                Dash();
                break;
            case eItemType.Gas:
                GameObject newEffect7 = Instantiate(GetItemEffect, transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
                newEffect7.transform.parent = transform;
                if (IsHaveMP)
                {
                    ReduceMP(-50 - (int)(MPMax * 0.2f));
                }
                break;
        }
    }

    void TipGetBoxShaked()
    {
        TipGetBox.SetActiveRecursively(false);
    }

    /// <summary>
    /// true adds one to the combo and moves the guide's combo step on at 2. false reports a nonzero
    /// combo to GlobalGameData.RefreshCombo and zeroes it. The UI combo is set on every call.
    /// </summary>
    public void CheckCombo(bool isAddOrReset)
    {
        if (isAddOrReset)
        {
            CurCombo++;
            if (GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_Combo
                && nextGamingState != GamingState.Guide_UFO && CurCombo >= 2)
            {
                nextGamingState = GamingState.Guide_ComboOver;
                Invoke("LaterSetNextGuideState", 0.5f);
            }
        }
        else
        {
            if (CurCombo != 0)
            {
                GlobalGameData.RefreshCombo(CurCombo);
                CurCombo = 0;
            }
        }
        theUIManager.SetCombo(CurCombo);
    }

    public void PlayLuZhangDown(Vector3 pos)
    {
        Instantiate(LuZhangDown[Random.Range(0, LuZhangDown.Length)], pos, Quaternion.identity);
    }

    /// <summary>
    /// true adds this frame's DeltaDistance to OneTimeBoost. false reports a nonzero total once and
    /// resets it, on release or on a damaging hit.
    /// </summary>
    public void CheckOneTimeBoost(bool isAddOrReset)
    {
        if (isAddOrReset)
        {
            OneTimeBoost += GlobalGameData.DeltaDistance;
        }
        else
        {
            if (OneTimeBoost != 0)
            {
                GlobalGameData.RefreshOneTimeBoost(OneTimeBoost);
                OneTimeBoost = 0;
            }
        }
    }

    private float OneTimeBoost;

    /// <summary>
    /// Knock state for instances that are not the player, set once by OnHit and read by Update.
    /// </summary>
    private bool isHit;
    private Vector3 hitSpeed;
    private bool isHitByPlayer;
    /// <summary>
    /// Knocks an instance that is not the player, once only. The direction runs from the hitter to
    /// this car, with z widened to at least 0.1 in size so there is always a sideways part, then is
    /// normalized and scaled by force. Example: offset (0.2, 0, 0.05) becomes (0.2, 0, 0.1),
    /// normalized (0.894, 0, 0.447), so force 3 gives hitSpeed (2.68, 0, 1.34).
    /// </summary>
    public void OnHit(Vector3 otherPosition, float force, bool hitByPlayer)
    {
        isHitByPlayer = hitByPlayer;
        Debug.Log("F:" + force);
        if (IsInControl)
        {
            return;
        }
        if (isHit)
        {
            return;
        }
        isHit = true;
        Vector3 temp = transform.position - otherPosition;

        if (Mathf.Abs(temp.z) < 0.1f)
        {
            if (temp.z < 0)
            {
                temp.z = -0.1f;
            }
            else
            {
                temp.z = 0.1f;
            }
        }
        temp.Normalize();

        hitSpeed = temp * force;
    }

    public void OnUpPressDone()
    {

    }

    /// <summary>
    /// The incoming distance is divided by 10 before OpenDash, so 5000 becomes 500 and gets the
    /// blue flare.
    /// </summary>
    public void SetOpenDash(float dis)
    {
        OpenDash(dis / 10);
    }
    
    /// <summary>
    /// Local x of each bar at a value of zero. The HP bars move +OneStepSize per point, while the
    /// MP bars are mirrored and move toward -x.
    /// </summary>
    private float HPBarBGOrigPos = -74.1f;
    private float HPBarOrigPos = -78.4f;
    private float MPBarBGOrigPos = -47.8f;
    private float MPBarOrigPos = -50;

    private float OneStepSize = 0.116f;
    private float OneStepSizeMP = 0.1055f;

    /// <summary>
    /// Sets current and maximum HP and places the bar and its background at full. Example: 100 puts
    /// the bar at -66.8 and the background at -62.5.
    /// </summary>
    public void SetHP(int hp)
    {
        HP = HPMax = hp;
        HPBar.transform.localPosition = new Vector3(HPBarOrigPos + HPMax * OneStepSize, 0, 0);
        HPBarBG.transform.localPosition = new Vector3(HPBarBGOrigPos + HPMax * OneStepSize, 0, -0.1f);
    }

    /// <summary>
    /// Sets current and maximum MP and places the bars. The flag marks the middle of the
    /// background: MPMax 100 puts the background at 47.8 - 10.55 = 37.25 and the flag at -(37.25 -
    /// 5.8) / 2 = -15.725. Without the flag it is moved out to x 50.
    /// </summary>
    public void SetMP(int mp)
    {
        MP = MPMax = mp;
        MPBar.transform.localPosition = new Vector3(-MPBarOrigPos - MPMax * OneStepSizeMP, 0, 0);
        MPBarBG.transform.localPosition = new Vector3(-MPBarBGOrigPos - MPMax * OneStepSizeMP, 0, -0.1f);

        if (IsHaveMPFlag)
        {
            MPBarFlag.transform.localPosition = 
                new Vector3(- (MPBarBG.transform.localPosition.x - 5.8f) / 2, MPBarFlag.transform.localPosition.y, MPBarFlag.transform.localPosition.z);
        }
        else
        {
            MPBarFlag.transform.localPosition = new Vector3(50, 0, 0);
        }
    }

    /// <summary>
    /// Upgrade values. theDashAdd gates the short dash, theCoinAdd adds coins per paying hit,
    /// theRecoverAdd scales the Bat heal, and thePressLargeCar allows pressing BigCar targets and
    /// Fly-car presses.
    /// </summary>
    public int theDashAdd = 0;
    public int theCoinAdd = 0;
    public int theRecoverAdd = 0;
    public int thePressLargeCar = 0;

    public void SetDashAdd(int dashAdd)
    {
        theDashAdd = dashAdd;
    }

    public void SetCoinAdd(int coinAdd)
    {
        theCoinAdd = coinAdd;
    }

    public void SetRecoverAdd(int RecoverAdd)
    {
        theRecoverAdd = RecoverAdd;
    }

    public void SetPressLargeCar(int PressLargeCar)
    {
        thePressLargeCar = PressLargeCar;
    }

    /// <summary>
    /// Takes a Last car into flight for 1 MP and silences both engine loops. UpdateSpeed then
    /// drains MP while it flies and ends flight when the touch lifts.
    /// </summary>
    public void OnPressFly()
    {
        if (GlobalGameData.CurrentCarType == CarType.Last)
        {
            if (ReduceMP(1))
            {
                TransformAnim.Play("Fly");
                isFlying = true;
                AudioManager.Instance.PlaySound("PlayerFly");
                AudioBoostRun.Stop();
                AudioNormalRun.Stop();
            }
        }
    }

    public GameObject SkillExplode;
    public ParticleSystem SkillReady;
    public ParticleSystem SkillCast;
    /// <summary>
    /// Cooldown for the explode skill, ticked down in UpdateSpeed.
    /// </summary>
    private float ExplodeCD = 0;

    /// <summary>
    /// The 5 second cooldown starts before the 50 MP check, so a press without enough MP still
    /// locks the skill. On success the ready particles run 1.5 seconds before the cast burst, and
    /// the blast sphere grows from 0.1 to 3 after a 1 second delay and resets in OnSkillDone.
    /// </summary>
    public void OnPressExplode()
    {
        if(ExplodeCD > 0)
        {
            return;
        }
        ExplodeCD = 5;
        if (!ReduceMP(50))
        {
            return;
        }
        SkillReady.enableEmission = true;
        Invoke("EnableSkillCast", 1.5f);
        SkillExplode.SetActiveRecursively(true);
        iTween.Stop(SkillExplode);
        iTween.ScaleFrom(SkillExplode, iTween.Hash("x", 0.1f, "y", 0.1f, "z", 0.1f, "islocal", true));
        iTween.ScaleTo(SkillExplode, iTween.Hash("x", 3, "y", 3, "z", 3, "easetype", "easeinback", "islocal", true, 
                                     "time", 1, "delay", 1f, "oncomplete", "OnSkillDone", "oncompletetarget", gameObject));
        iTween.ColorFrom(SkillExplode, iTween.Hash("a", 0.1f));
        iTween.ColorTo(SkillExplode, iTween.Hash("a", 1f, "time", 1f));

        AudioManager.Instance.PlaySound("CarLastSkill");
    }

    /// <summary>
    /// Swaps the ready particles for a 0.2 second cast burst.
    /// </summary>
    void EnableSkillCast()
    {
        SkillReady.enableEmission = false;
        SkillCast.enableEmission = true;

        Invoke("DisableSkillCast", 0.2f);
    }

    void DisableSkillCast()
    {
        SkillCast.enableEmission = false;
    }

    /// <summary>
    /// Shrinks the blast sphere back to 0.1 and hides it, ready for the next cast.
    /// </summary>
    public void OnSkillDone( )
    {
        SkillExplode.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        SkillExplode.SetActiveRecursively(false);
    }

    /// <summary>
    /// Combo reward by car type: LBJN gets a short dash. Bat heals 15 * theRecoverAdd * (1 + par /
    /// 2) only when theRecoverAdd is positive; theRecoverAdd 2 with par 1 heals 45.
    /// </summary>
    public void OnComboFull(float par)
    {
        if (GlobalGameData.CurrentCarType == CarType.LBJN)
        {
            ShortDash();
        }
        else if (GlobalGameData.CurrentCarType == CarType.Bat)
        {
            if (theRecoverAdd <= 0)
            {
                return;
            }
            Repair((int)(15 * theRecoverAdd * (1 + par / 2)));
            GameObject heal = Instantiate(HealEffectPrefab, 
                new Vector3(transform.position.x, transform.position.y + 0.05f, transform.position.z), 
                Quaternion.identity) as GameObject;
            heal.transform.parent = transform;
        }
    }
}
