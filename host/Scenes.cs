/*
 * Builds the object graphs of the two scenes when the engine asks through Build. Store and Game
 * create objects with Obj and Script, assign the public fields by hand, turn templates into
 * prefabs through Engine.Prefab and register dialog-like art in Panels. Fill runs last on each
 * script and gives blank objects to whatever fields are still null. It reaches into the components
 * it creates through Blank, so nested scripts get filled as well. Fill skips fields that are
 * already set, so hand wiring must come before it. BoxPrefab must run before any WireBox in a
 * scene, because it fills the shared itemShows array that WireBox reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The two scenes as their scene files would hold them: the objects the scripts look up or point
/// at, the scripts with their inspector values, and the prefabs they instantiate. Art is blank:
/// Fill gives every field still unassigned a blank object (a child named Owner.Field).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These names are paired with CarType by index: both scenes cast i to CarType while reading
    /// CarNames[i].
    /// </summary>
    public static readonly string[] CarNames = { "Car7", "PiLi", "Muscle", "Fly", "End", "LBJN", "Bat", "Tank", "Last" };

    /// <summary>
    /// Each entry becomes a child of AudioManager named as listed, with its own AudioSource.
    /// </summary>
    static readonly string[] Sounds =
    {
        "ButtonClick", "ButtonClickCar", "BuyItem", "CarBigHitFront", "CarBigHitSide", "CarDoomAttack", "CarHPDrain",
        "CarImpact", "CarInvRun", "CarInvStart", "CarJump", "CarLand", "CarLastShoot", "CarLastSkill", "CarMiddleHitFront",
        "CarMiddleHitSide", "CarShieldHurt", "CarSlowAir", "CarSlowEngine", "CarSmallHitFront", "CarSmallHitSide",
        "CarStartBoostAir", "CarStartBoostEngine", "CarTankAttack", "CarTankShoot", "CarTurn", "ChangePageEnd", "EndGetCoin",
        "GetGoldCoin", "GetSilverCoin", "InGameBonusCoin", "InGameBoostLoop", "InGameGetBoost", "InGameGetBoost5K",
        "InGameGetCase", "InGameGetCoin", "InGameGetMagnet", "InGameGetMagnetLoop", "LianTiao", "MissionComplete", "OpenBox",
        "OpenBoxGetGold", "OpenBoxGetItem", "OpenBoxGetSilver", "PlainSlide", "PlayerBlowed", "PlayerFly", "Rebirth",
        "TitleBegin", "UFOApr", "UITextSlider", "YunShiExplode", "YunShiPassBy",
        "InGameGetCoin1", "InGameGetCoin2", "InGameGetCoin3", "InGameGetCoin4", "InGameGetCoin5", "InGameGetCoin6",
        "InGameGetCoin7", "InGameGetCoin8"
    };

    /// <summary>Art that tells the player something (pages, dialogs, hints): the host names those on screen.</summary>
    public static List<GameObject> Panels = new List<GameObject>();

    /// <summary>
    /// Panels is replaced, not cleared, on every load, so lists taken from the previous scene keep
    /// their own objects. An unknown scene name throws.
    /// </summary>
    public static void Build(string scene)
    {
        Panels = new List<GameObject>();
        if (scene == "Store") Store();
        else if (scene == "Game") Game();
        else throw new ArgumentException("no scene named " + scene);
    }

    // ---- helpers ----

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Every object gets a Renderer, so the host treats texts on these objects as drawn while
        // the renderer stays enabled.
        go.AddComponent<Renderer>();
        if (parent != null)
        {
            go.transform.parent = parent;
            // A child starts at its parent's origin; callers move it afterwards where needed.
            go.transform.localPosition = Vector3.zero;
        }
        // The active flag is set last, after parenting, so an inactive object stays inactive
        // whatever its parent is.
        go.SetActive(active);
        return go;
    }

    static T Script<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static GameObject Prefab(GameObject go) { return Engine.Prefab(go); }

    static GameObject Panel(GameObject go)
    {
        // It returns the same object, so a registration can wrap the expression that creates it.
        Panels.Add(go);
        return go;
    }

    static Texture2D Tex(string name, int width, int height) { return new Texture2D(width, height) { name = name }; }

    /// <summary>Gives each unassigned public field a blank: an object, a component on a new object
    /// (its own fields filled too) or a texture. Arrays get the length named, else 1 (stars 5).</summary>
    static T Fill<T>(T mb, Transform under = null, params object[] lengths) where T : MonoBehaviour
    {
        // It walks from the script's own type up to MonoBehaviour, reading only the fields
        // declared at each level, so each field is visited once. Fields that are already set,
        // value types and strings are skipped.
        for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(mb) != null || f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                // Blanks are named Owner.Field, and array elements add their index, as in
                // "Box.Coins0". They go under `under` if given, else under the script itself.
                string name = mb.name + "." + f.Name;
                Transform parent = under ?? mb.transform;
                if (f.FieldType.IsArray)
                {
                    int count = Length(lengths, f.Name);
                    // A negative length, such as PiliCheRun -1 in the Game scene, leaves the field
                    // null.
                    if (count < 0) continue;
                    Type element = f.FieldType.GetElementType();
                    Array array = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++)
                    {
                        object blank = Blank(element, name + i, parent);
                        // Blank returns null for types it cannot make, and that element keeps its
                        // default.
                        if (blank != null) array.SetValue(blank, i);
                    }
                    f.SetValue(mb, array);
                }
                else if (Length(lengths, f.Name) >= 0)
                {
                    object blank = Blank(f.FieldType, name, parent);
                    if (blank != null) f.SetValue(mb, blank);
                }
            }
        return mb;
    }

    /// <summary>The length named for an array field, else 1; -1 leaves the field unassigned.</summary>
    static int Length(object[] lengths, string field)
    {
        // The lengths come as flat name and value pairs. For ("Coins", 3), IndexOf finds "Coins"
        // at 0 and reads 3 at index 1. An absent name gives 1.
        int at = Array.IndexOf(lengths, field);
        return at >= 0 ? (int)lengths[at + 1] : 1;
    }

    static object Blank(Type type, string name, Transform parent)
    {
        // Textures are 64x32 and have no object of their own.
        if (type == typeof(Texture2D)) return Tex(name, 64, 32);
        if (type == typeof(GameObject)) return Obj(name, parent);
        if (type == typeof(Transform)) return Obj(name, parent).transform;
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        GameObject go = Obj(name, parent);
        // GetComponent comes first because Obj has already added a Renderer, so a Renderer field
        // reuses it instead of adding a second one.
        Component c = go.GetComponent(type) ?? go.AddComponent(type);
        // Scripts created as blanks are filled in turn under their own transform, with five
        // UpgradeStars.
        if (c is MonoBehaviour mb) Fill(mb, null, "UpgradeStars", 5);
        return c;
    }

    static GameObject Effect(string name, float life = 1f)
    {
        GameObject go = Obj(name);
        // An effect removes itself after `life` seconds, one by default; the template itself is
        // returned as a prefab.
        go.AddComponent<AutoDestroyTime>().LastTime = life;
        return Prefab(go);
    }

    static Camera MakeCamera(string name, Transform parent, bool main)
    {
        GameObject go = Obj(name, parent);
        // Only the camera asked to be main gets the MainCamera tag. Each camera gets its own
        // AudioListener.
        if (main) go.tag = "MainCamera";
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    static AudioManager Audio()
    {
        AudioManager manager = Script<AudioManager>("AudioManager");
        foreach (string sound in Sounds) Obj(sound, manager.transform).AddComponent<AudioSource>();
        GameObject music = Obj("Music");
        // The two background tracks start inactive under a separate Music object, not under the
        // manager.
        manager.BGs = new[] { Obj("Music.BG1", music.transform, false), Obj("Music.BG2", music.transform, false) };
        foreach (GameObject bg in manager.BGs) bg.AddComponent<AudioSource>();
        return manager;
    }

    static AudioBtnController AudioButtons(AudioManager manager, Transform parent)
    {
        AudioBtnController buttons = Script<AudioBtnController>("AudioButtons", parent);
        GameObject music = Obj("MusicButton", buttons.transform);
        // Each button gets its radio button plus an init script on the same object.
        buttons.MusicRadioBtn = music.AddComponent<UIRadioBtn>();
        music.AddComponent<MusicBtnInit>();
        GameObject sound = Obj("SoundButton", buttons.transform);
        buttons.AudioRadioBtn = sound.AddComponent<UIRadioBtn>();
        sound.AddComponent<AudioBtnInit>();
        buttons.AudioParent = manager.transform;
        return buttons;
    }

    static CoinTextChange CoinText(string name, Transform parent = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<SpriteText>();
        // The coin text shares its object with a 0.5-second "Shake" clip and the CoinTextChange
        // that drives it.
        go.AddComponent<Animation>().AddClip("Shake", 0.5f);
        return go.AddComponent<CoinTextChange>();
    }

    static GameObject ItemShow(string name, bool withCount)
    {
        GameObject go = Obj(name);
        BoxItemShow show = go.AddComponent<BoxItemShow>();
        // Only the money and gold shows get a Count text.
        if (withCount) show.CoinCount = Script<SpriteText>(name + ".Count", go.transform);
        return Prefab(go);
    }

    /// <summary>
    /// Set by BoxPrefab and read by WireBox; each scene overwrites it.
    /// </summary>
    static GameObject[] itemShows;

    static OpenBox WireBox(OpenBox box)
    {
        // PackedSprite is added only when missing, so a box that already has one is not given a
        // second.
        if (box.GetComponent<PackedSprite>() == null) box.gameObject.AddComponent<PackedSprite>();
        box.OpenEmitter = Script<ParticleEmitter>(box.name + ".OpenEmitter", box.transform);
        // The indices follow BoxPrefab's order: 0 money, 1 gold, 2 dash, 3 mega dash, 4 life.
        box.BoxItemShowMoney = itemShows[0];
        box.BoxItemShowGold = itemShows[1];
        box.BoxItemShowDashS = itemShows[2];
        box.BoxItemShowDashL = itemShows[3];
        box.BoxItemShowLive = itemShows[4];
        return box;
    }

    static GameObject BoxPrefab()
    {
        // These must exist before the WireBox call below and before any later one in the same
        // scene.
        itemShows = new[]
        {
            ItemShow("BoxItem.Money", true), ItemShow("BoxItem.Gold", true), ItemShow("BoxItem.Dash", false),
            ItemShow("BoxItem.MegaDash", false), ItemShow("BoxItem.Life", false)
        };
        return Prefab(WireBox(Script<OpenBox>("Box")).gameObject);
    }

    static TaskManager TaskList(string name)
    {
        GameObject row = Obj("TaskRow");
        Task task = row.AddComponent<Task>();
        // Both boxes are wired before Fill(task), so Fill leaves them alone.
        task.Boxes = new OpenBox[2];
        for (int i = 0; i < 2; i++) task.Boxes[i] = WireBox(Script<OpenBox>("TaskRow.Box" + i, row.transform));
        Fill(task);
        TaskManager tasks = Script<TaskManager>(name);
        tasks.TaskObj = Prefab(row);
        // Three empty slots. The manager itself is not passed to Fill, so they stay null here.
        tasks.Tasks = new Task[3];
        tasks.ClearAll = Obj(name + ".ClearAll", tasks.transform);
        tasks.ClearAll.AddComponent<PackedSprite>();
        return tasks;
    }

    // ---- the "Store" scene: title screen and store ----

    static void Store()
    {
        // First, because TaskList below wires boxes from the item shows this call creates.
        GameObject box = BoxPrefab();
        // TitleCam is the main camera; StoreCam gets the portrait control too, but not the
        // MainCamera tag.
        Camera titleCam = MakeCamera("TitleCam", null, true);
        titleCam.gameObject.AddComponent<CameraControlPortrait>();
        Camera storeCam = MakeCamera("StoreCam", null, false);
        storeCam.gameObject.AddComponent<CameraControlPortrait>();
        Obj("FingerGestures").AddComponent<FingerGestures>();
        Obj("AndroidMessageReceiver").AddComponent<AndroidMessageReceiver>();

        FTNotificationEnable notification = Script<FTNotificationEnable>("FTNotificationEnable");
        notification.background = Tex("background", 440, 420);
        notification.content = Tex("content", 400, 230);
        notification.title = Tex("title", 100, 60);
        notification.accept = Tex("accept", 120, 60);
        notification.acceptPress = Tex("acceptPress", 120, 60);
        notification.no = Tex("no", 120, 60);
        notification.noPress = Tex("noPress", 120, 60);
        notification.transform.position = new Vector3(20, 200, 0);
        // It starts hidden and is registered as a panel, so the host reports it when shown.
        notification.gameObject.SetActive(false);
        Panel(notification.gameObject);

        AudioManager audio = Audio();
        CoinTextChange totalCoin = CoinText("TotalCoinText");
        CoinTextChange totalGold = CoinText("TotalGoldCoinText");
        GameObject blackMask = Obj("BlackMask", null, false);
        GameObject loadingText = Obj("LoadingText", null, false);

        StoreMenuControl store = Script<StoreMenuControl>("StoreMenu");
        store.transform.localPosition = new Vector3(0, -260, 0);
        store.BlackMask = blackMask;
        store.CurState = PageState.Page_Vehicles;
        store.YourCoinText = totalCoin.GetComponent<SpriteText>();
        store.YourGoldCoinText = totalGold.GetComponent<SpriteText>();
        store.TotalCoinText = totalCoin;
        store.TotalGoldText = totalGold;
        store.Box = box;
        store.LoadingPageText = loadingText;
        // One loading page per car, in CarNames order.
        store.LoadingPage = CarNames.Select(n => Obj("Loading." + n, null, false)).ToArray();
        store.VehicleLine = Obj("VehicleLine", null, false);
        store.TitleCam = titleCam.gameObject;
        store.StoreCam = storeCam.gameObject;
        store.DayReward = Panel(Obj("DayReward", store.transform, false));
        store.DayReward.AddComponent<AutoRotate>();
        store.PageVehicleRoot = Obj("Vehicles", store.transform);
        store.PageVehicles = new GameObject[CarNames.Length];
        store.UpgradeItems = new UpgradeItemLogic[CarNames.Length];
        for (int i = 0; i < CarNames.Length; i++)
        {
            store.PageVehicles[i] = Panel(Obj("Page." + CarNames[i], store.PageVehicleRoot.transform));
            // Each car page and its upgrade panel are paired with CarType by the same index i.
            store.UpgradeItems[i] = CarPage((CarType)i, store.PageVehicles[i].transform, totalCoin, totalGold);
        }
        store.GuideObj = Obj("StoreGuide", store.transform, false);
        store.Guide_Arrow = Obj("StoreGuide.Arrow", store.GuideObj.transform);
        store.Guide_Arrow.AddComponent<MoveRightLeft>();
        store.Guide_Focus = Panel(Obj("StoreGuide.Focus", store.GuideObj.transform));
        // Five dialog steps, Step0 to Step4, all registered as panels.
        store.Guide_DialogStep = Enumerable.Range(0, 5).Select(i => Panel(Obj("StoreGuide.Step" + i, store.GuideObj.transform))).ToArray();
        store.PageItems = Panel(Obj("Items", store.transform, false));
        store.PageItems.transform.localPosition = new Vector3(0, -300, 0);
        store.PageGetCoins = Panel(Obj("GetCoins", store.transform, false));
        store.PageGetCoins.transform.localPosition = new Vector3(0, -300, 0);
        store.TaskMan = Panel(TaskList("StoreTasks").gameObject);
        store.ItemLists = Script<UIScrollList>("Items.List", store.PageItems.transform);
        store.CoinLists = Script<UIScrollList>("GetCoins.List", store.PageGetCoins.transform);

        BuyItemLogic items = Script<BuyItemLogic>("ItemShop", store.PageItems.transform);
        items.TotalCoinText = totalCoin;
        items.TotalGoldCoinText = totalGold;
        items.theStoreMenu = store;
        items.MagnetUpgradePrice = new[] { 0, 2000, 5000, 10000, 20000 };
        Fill(items);

        BuyCoinLogic coins = Script<BuyCoinLogic>("CoinShop", store.PageGetCoins.transform);
        coins.TotalCoinText = totalCoin;
        coins.TotalGoldCoinText = totalGold;
        coins.BlackMask = blackMask;
        // These three arrays line up by index across eight offers, matching the eight CoinTexts
        // that Fill creates below.
        coins.CoinPrices = new[] { "$2.99", "$1.99", "$4.99", "$9.99", "$2.99", "$7.99", "$19.99", "$19.99" };
        coins.AddCoinCount = new[] { 0, 30000, 100000, 300000, 0, 0, 0, 300000 };
        coins.AddGoldCoinCount = new[] { 0, 0, 0, 0, 500, 2000, 3000, 3000 };
        coins.JFQDesc = Panel(Obj("CoinShop.JFQDesc", null, false));
        coins.JFQAddCoin = Panel(Obj("CoinShop.JFQAddCoin", null, false));
        coins.JFQAddCoinCount = Script<SpriteText>("CoinShop.JFQAddCoinCount", coins.JFQAddCoin.transform, false);
        coins.PleaseWaitDialog = Panel(Obj("CoinShop.PleaseWait", null, false));
        Fill(coins, null, "CoinTexts", 8);

        TitleUIControl title = Script<TitleUIControl>("TitleUI");
        store.TitleControl = title;
        title.StoreControl = store;
        title.BlackMask = blackMask;
        title.VehicleLine = store.VehicleLine;
        title.TitleCam = titleCam.gameObject;
        title.StoreCam = storeCam.gameObject;
        title.CameraAudioLis = titleCam.GetComponent<AudioListener>();
        title.LoadingPageText = loadingText;
        title.LoadingPage = Obj("Loading.Title", null, false);
        title.TitleAll = Panel(Obj("TitleAll", title.transform, false));
        foreach (string part in new[] { "TitleBtns", "GuideBtn", "GameStateBtn", "TitleBoard", "LightBPoint", "Light1", "Light2" })
            typeof(TitleUIControl).GetField(part).SetValue(title, Obj("TitleUI." + part, title.TitleAll.transform));
        // The button shines on itself: its own object is the mesh.
        title.GameStateBtn.AddComponent<AutoShine2Color>().mesh = title.GameStateBtn;
        title.LeftDay = Script<PackedSprite>("TitleUI.LeftDay", title.TitleAll.transform);
        title.LeftDayText = Script<SpriteText>("TitleUI.LeftDayText", title.TitleAll.transform);
        title.Title_Profile = Panel(Obj("Profile", title.transform, false));
        foreach (string stat in new[] { "TotalRun", "OneTimeRun", "TotalDestroy", "OneTileDestroy", "BestCombo" })
            typeof(TitleUIControl).GetField(stat).SetValue(title, Script<SpriteText>("Profile." + stat, title.Title_Profile.transform));
        title.Title_Credit = Panel(Obj("Credits", title.transform, false));
        title.MoreGameDlg = Panel(Obj("TitleUI.MoreGameDlg", title.transform, false));
        title.AudioMusicParent = Obj("TitleUI.AudioMusicParent", title.transform);
        // Only the sound radio button is kept on the title script; the controller object stays
        // under AudioMusicParent.
        title.AudioRadioBtn = AudioButtons(audio, title.AudioMusicParent.transform).AudioRadioBtn;
        // Both are filled last, so only fields still unassigned after the wiring above get blanks.
        Fill(store);
        Fill(title);
    }

    /// <summary>A car page's upgrade panel; its UpgradeCarType and unlock price are the inspector's.</summary>
    static UpgradeItemLogic CarPage(CarType car, Transform page, CoinTextChange totalCoin, CoinTextChange totalGold)
    {
        // Cars 0 to 4 unlock with silver and later cars with gold. Car 2 costs silverPrices[2] =
        // 30000, and car 6 costs goldPrices[6 - 5] = goldPrices[1] = 300. With nine cars, indices
        // 5 to 8 use all four gold prices.
        int[] silverPrices = { 0, 10000, 30000, 50000, 80000 };
        int[] goldPrices = { 200, 300, 500, 1000 };
        UpgradeItemLogic upgrade = Script<UpgradeItemLogic>("Upgrade." + car, page);
        upgrade.UpgradeCarType = car;
        upgrade.UpgradeCarName = GlobalGameData.GetCarName(car);
        upgrade.TotalCoinText = totalCoin;
        upgrade.TotalGoldCoinText = totalGold;
        upgrade.IsGold = (int)car >= silverPrices.Length;
        upgrade.UnlockPrice = upgrade.IsGold ? goldPrices[(int)car - silverPrices.Length] : silverPrices[(int)car];
        // A car whose fourth skill entry is empty gets two upgrades, any other gets three.
        upgrade.UpgradeCount = (string)AllSkillInfo.AllSkills[(int)car, 3, 0] == string.Empty ? 2 : 3;
        // All upgrade prices are zero.
        upgrade.Upgrade1Price = new int[5];
        upgrade.Upgrade2Price = new int[5];
        upgrade.Upgrade3Price = new int[5];
        // Three upgrade rows are always made; the third button is wired only for cars with three
        // upgrades.
        upgrade.Upgrades = new[] { Obj(upgrade.name + ".Upgrade1", page), Obj(upgrade.name + ".Upgrade2", page), Obj(upgrade.name + ".Upgrade3", page) };
        upgrade.UpgradeBtn1 = Obj(upgrade.name + ".UpgradeBtn1", upgrade.Upgrades[0].transform);
        upgrade.UpgradeBtn2 = Obj(upgrade.name + ".UpgradeBtn2", upgrade.Upgrades[1].transform);
        if (upgrade.UpgradeCount == 3) upgrade.UpgradeBtn3 = Obj(upgrade.name + ".UpgradeBtn3", upgrade.Upgrades[2].transform);
        upgrade.InfoPage = Panel(Obj(upgrade.name + ".InfoPage", null, false));
        // The description and coin arrays get three blanks each, placed under the page rather than
        // the script.
        Fill(upgrade, page, "SkillDesc1", 3, "SkillDesc2", 3, "SkillDesc3", 3, "CarDesc", 3, "Coins", 3);
        return upgrade;
    }

    // ---- the "Game" scene: the run ----

    static void Game()
    {
        // First, for the same reason as in Store: TaskList and WireBox read the item shows it
        // makes.
        GameObject box = BoxPrefab();
        AudioManager audio = Audio();
        EnemyManager enemies = Script<EnemyManager>("EnemyManager");
        GameObject blackMask = Obj("BlackMask", null, false);
        GameObject hud = Obj("HUD");
        // The UI camera sits under HUD and is not main; the main camera is made below as a child
        // of the follow object.
        MakeCamera("UICamera", hud.transform, false).gameObject.AddComponent<CameraInGameControlPortrait>();

        CameraSmoothFollow follow = Script<CameraSmoothFollow>("CameraFollow");
        // The follow object starts at (-1.5, 1, 0) and follows with the same -1.5 x offset, with
        // its height fixed at 1.
        follow.transform.position = new Vector3(-1.5f, 1f, 0);
        follow.gameObject.AddComponent<RefreshDistance>();
        MakeCamera("Main Camera", follow.transform, true);
        follow.Offset = new Vector3(-1.5f, 0, 0);
        follow.IsYFixed = true;
        follow.YFixedValue = 1f;
        follow.IsUseForCamera = true;
        follow.OpenObject = Obj("Opening");
        follow.OpenCar = Script<Animation>("Opening.Car", follow.OpenObject.transform);
        follow.OpenCar.AddClip("Open", 1f);
        follow.BeginBlack = Obj("BeginBlack", hud.transform, false);
        follow.OpenExplodeCars = Obj("OpeningCars");

        SpeedParticleControl speed = Script<SpeedParticleControl>("SpeedParticles");
        speed.SpeedEffect = speed.gameObject.AddComponent<ParticleSystem>();
        FollowObject speedFollow = speed.gameObject.AddComponent<FollowObject>();
        // The speed particles trail the camera's follow object at (2, -1, 0) from it.
        speedFollow.FollowTarget = follow.transform;
        speedFollow.Offset = new Vector3(2, -1, 0);

        GameUIManager ui = Script<GameUIManager>("GameUI", hud.transform);
        UIControl hudText = Script<UIControl>("GameHUD", hud.transform);
        EndMenuControl end = Script<EndMenuControl>("EndMenu", hud.transform);
        TaskManager tasks = TaskList("GameTasks");

        ui.BlackMask = blackMask;
        ui.TaskMan = tasks;
        ui.endMenuCtr = end;
        ui.OpenYunshi = Meteors("OpeningMeteor", "YunShi");
        ui.OpenExplosion = Obj("OpeningExplosion", null, false);
        ui.Combo = Obj("Combo", hud.transform);
        ui.ComboCount = Script<SpriteText>("ComboCount", ui.Combo.transform);
        ui.ComboText = Obj("ComboText", ui.Combo.transform);
        ComboLineControl comboLine = Script<ComboLineControl>("ComboLine", hud.transform);
        // Four fixed colours: green, cyan, yellow and magenta.
        comboLine.ChangeColors = new[] { new Color(0, 1, 0), new Color(0, 1, 1), new Color(1, 1, 0), new Color(1, 0, 1) };
        Fill(comboLine);
        ui.ComboLine = comboLine;
        follow.ComboLine = comboLine.gameObject;
        ui.CompleteTaskShow = Script<Task>("TaskBanner", hud.transform);
        ui.CompleteTaskShow.IsInitMove = false;
        // Boxes of length 0 keeps Fill from giving the banner any boxes.
        Fill(ui.CompleteTaskShow, null, "Boxes", 0);
        ui.DashCount = Obj("DashButton", hud.transform);
        ui.DashCount.transform.localPosition = new Vector3(-150, 0, 0);
        ui.MegaDashCount = Obj("MegaDashButton", hud.transform);
        ui.MegaDashCount.transform.localPosition = new Vector3(150, 0, 0);
        follow.DashCount = ui.DashCount;
        follow.MegaDashCount = ui.MegaDashCount;
        follow.DashCountText = Script<SpriteText>("DashButton.Count", ui.DashCount.transform);
        follow.MegaDashCountText = Script<SpriteText>("MegaDashButton.Count", ui.MegaDashCount.transform);
        follow.LastCarSkillBtns = Panel(Obj("LastCarButtons", hud.transform));
        ui.LastCarSkillLeftBtn = Obj("LastCarButtons.Fly", follow.LastCarSkillBtns.transform);
        ui.LastCarSkillRightBtn = Obj("LastCarButtons.Explode", follow.LastCarSkillBtns.transform);
        ui.HPObject = Obj("HP", hud.transform);
        ui.MPObject = Obj("MP", hud.transform);
        ui.ResumeDlg = Panel(Obj("PauseDialog", hud.transform));
        ui.RestartBtn = Obj("PauseDialog.Restart", ui.ResumeDlg.transform);
        ui.theAudioBtnController = AudioButtons(audio, ui.ResumeDlg.transform);
        ui.AskRecoverDialog = Panel(Obj("ReviveDialog", hud.transform));
        ui.RecoverCount = Script<SpriteText>("ReviveDialog.Count", ui.AskRecoverDialog.transform);
        ui.SensitivitySlider = Script<UISlider>("Sensitivity", ui.ResumeDlg.transform);
        // The slider is pointed at GameUI and a method name on it.
        ui.SensitivitySlider.Script = ui;
        ui.SensitivitySlider.Method = "OnSensitivityChanged";
        ui.LoadingPages = new[] { Obj("Loading.1", null, false), Obj("Loading.2", null, false) };
        ui.LoadingText = Obj("LoadingText", null, false);
        ui.DistanceAddCoin = Obj("DistanceBonus", hud.transform);
        ui.DistanceAddCoinText = Script<SpriteText>("DistanceBonus.Count", ui.DistanceAddCoin.transform);
        Fill(ui);

        hudText.BlackMask = blackMask;
        hudText.Distance = Script<SpriteText>("Distance", hud.transform);
        hudText.BestDistance = Script<SpriteText>("BestDistance", hud.transform);
        hudText.CoinCountText = Script<SpriteText>("Coins", hud.transform);
        hudText.FeiDieDistance = Script<SpriteText>("UFODistance", hud.transform);
        hudText.GuideOverDialog = Panel(Obj("GuideOverDialog", hud.transform));
        hudText.GuideOverDialog_Title = Obj("GuideOverDialog.Title", hudText.GuideOverDialog.transform);
        hudText.GuideOverDialog_Play = Panel(Obj("GuideOverDialog.Play", hudText.GuideOverDialog.transform));
        hudText.GuideEndBox = WireBox(Script<OpenBox>("GuideOverDialog.Box", hudText.GuideOverDialog.transform));
        // Ten milestone templates, Milestone0 to Milestone9, each removing itself through
        // AutoDestroy.
        hudText.DistanceShowGround = Enumerable.Range(0, 10).Select(i =>
        {
            GameObject marker = Obj("Milestone" + i);
            marker.AddComponent<AutoDestroy>();
            return Prefab(marker);
        }).ToArray();
        Fill(hudText);

        // The end menu is registered and hidden before its children are made under it.
        Panel(end.gameObject).SetActive(false);
        end.BlackMask = Obj("EndMenu.BlackMask", end.transform);
        end.TaskMan = tasks;
        end.TotalCoinText = CoinText("EndMenu.TotalCoin", end.transform);
        end.ThisTimeCoinText = CoinText("EndMenu.RunCoins", end.transform);
        end.CurDistanceText = Script<SpriteText>("EndMenu.Distance", end.transform);
        end.BestDistanceText = Script<SpriteText>("EndMenu.Best", end.transform);
        end.StoreHint = Obj("EndMenu.StoreHint", end.transform);
        end.StoreHint.AddComponent<MoveUpDown>();
        end.HideTaskMask = Obj("EndMenu.TaskMask", null, false);
        end.PromptRateDlg = Panel(Obj("RateDialog", null, false));
        end.MoreGameDlg = Panel(Obj("MoreGameDialog", null, false));
        // The end menu shares GameUI's loading objects instead of having its own.
        end.LoadingPages = ui.LoadingPages;
        end.LoadingText = ui.LoadingText;
        Fill(end);

        // One set of bars and hint objects is shared by every car built in the loop below.
        GameObject hp = Obj("HP.Bar", ui.HPObject.transform), hpBg = Obj("HP.Back", ui.HPObject.transform);
        GameObject mp = Obj("MP.Bar", ui.MPObject.transform), mpBg = Obj("MP.Back", ui.MPObject.transform), mpFlag = Obj("MP.Flag", ui.MPObject.transform);
        GameObject tipBox = Panel(Obj("TipGetBox", hud.transform, false));
        PackedSprite tipBoxBox = Script<PackedSprite>("TipGetBox.Box", tipBox.transform);
        GameObject guideDrag = Panel(Obj("GuideDrag", hud.transform, false));
        GameObject guideHand = Obj("GuideDrag.Hand", guideDrag.transform);
        // A coin of value 1 serves both as the gold and the silver prefab of every car.
        GameObject coin = Coin("Coin", 1);
        GameObject[] crashes = { Prefab(Obj("Wreck1")), Prefab(Obj("Wreck2")) };
        GameObject[] roadBlockDown = { Debris("RoadBlockDown1"), Debris("RoadBlockDown2") };
        GameObject hitEffect = Effect("HitEffect"), itemEffect = Effect("ItemEffect"), fireEffect = Effect("TankFire");
        GameObject heal = Effect("HealEffect");
        Script<QuanScale>("HealEffect.Ring", heal.transform);
        GameObject shell = TankShell();
        GameObject laser = Laser();
        GameObject ufo = Ufo();
        GameObject magnet = MagnetEffectPrefab(), spark = Prefab(Script<MagnetEffectSpark>("MagnetSpark").gameObject);
        follow.DoubleCoinSign = Obj("DoubleCoinSign", hud.transform);

        follow.AllPlayerCars = new Transform[CarNames.Length];
        for (int i = 0; i < CarNames.Length; i++)
        {
            CarType type = (CarType)i;
            CarControl car = Script<CarControl>(CarNames[i]);
            follow.AllPlayerCars[i] = car.transform;
            // The Player tag is what the host's road view uses to leave the car itself out.
            car.gameObject.tag = "Player";
            car.IsInControl = true;
            car.ForwardForce = 6f;
            Rigidbody body = car.gameObject.AddComponent<Rigidbody>();
            // The body is kinematic: the car moves it through its transform, not through physics.
            body.isKinematic = true;
            car.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.25f);
            car.gameObject.AddComponent<AudioSource>();
            car.AudioBoostRun = Script<AudioSource>(CarNames[i] + ".Boost", car.transform);
            AutoShine shine = car.gameObject.AddComponent<AutoShine>();
            shine.mesh = Obj(CarNames[i] + ".Body", car.transform);
            car.CarShow = shine.mesh;
            car.TransformAnim = car.gameObject.AddComponent<Animation>();
            // "Run" has length 0; the other clips last 0.5 seconds.
            foreach (string clip in new[] { "Run", "Fly", "FlyOver", "Attack" }) car.TransformAnim.AddClip(clip, clip == "Run" ? 0f : 0.5f);
            // Only PiLi gets PiliCheRun; Fill below is told -1 for it, so other cars keep it null.
            if (type == CarType.PiLi) car.PiliCheRun = car.TransformAnim;
            car.ShootPoint = Obj(CarNames[i] + ".ShootPoint", car.transform).transform;
            // The two shoot points mirror each other at z +0.08 and -0.08.
            car.ShootPoint.localPosition = new Vector3(0.3f, 0.1f, 0.08f);
            car.ShootPoint2 = Obj(CarNames[i] + ".ShootPoint2", car.transform).transform;
            car.ShootPoint2.localPosition = new Vector3(0.3f, 0.1f, -0.08f);
            car.IsHaveMP = type == CarType.Fly || type == CarType.LBJN || type == CarType.Bat || type == CarType.Last;
            car.IsNeedShowDragHint = type == CarType.Muscle || type == CarType.Fly || type == CarType.Bat || type == CarType.Tank || type == CarType.Last;
            car.baseGamingState = type == CarType.Fly ? GamingState.Guide_Fly : type == CarType.Tank ? GamingState.Guide_Tank : GamingState.Guide_Tilt;
            // Car7 gets 7 hints, Fly and Tank get 3, all others none. Hint h is named after the
            // GamingState h steps after the car's base state, without "Guide_"; Fly's first hint
            // is "Hint.Fly".
            int hints = type == CarType.Car7 ? 7 : type == CarType.Fly || type == CarType.Tank ? 3 : 0;
            car.Hints = Enumerable.Range(0, hints).Select(h =>
                Panel(Obj("Hint." + ((GamingState)((int)car.baseGamingState + h)).ToString().Replace("Guide_", string.Empty), hud.transform, false))).ToArray();
            car.HPBar = hp; car.HPBarBG = hpBg; car.MPBar = mp; car.MPBarBG = mpBg; car.MPBarFlag = mpFlag; car.MPObject = ui.MPObject;
            car.TipGetBox = tipBox; car.TipGetBoxBox = tipBoxBox; car.GuideDrag = guideDrag; car.GuideDragHand = guideHand;
            car.BlackMask = blackMask; car.EndMenu = end.gameObject; car.theEnemyManager = enemies;
            car.theUIManager = ui; car.theUIControl = hudText; car.speedParticle = speed; car.Box = box;
            car.GoldPrefab = coin; car.SilverPrefab = coin; car.HitEffect = hitEffect; car.GetItemEffect = itemEffect;
            car.HealEffectPrefab = heal; car.TankFireEffect = fireEffect; car.CarCrashEffects = crashes;
            car.LuZhangDown = roadBlockDown; car.TankBulletObj = shell; car.Laser = laser; car.UFOObject = ufo;
            car.MagnetEffect = magnet; car.MagnetEffectSpark = spark; car.Camfollow = follow;
            // Two emitters for each speed effect; PiliCheRun -1 keeps Fill from filling it.
            Fill(car, null, "SpeedUpEffectEmits", 2, "SpeedFlyEffectEmits", 2, "SpeedUpDashEffectEmits", 2, "PiliCheRun", -1);
        }

        // Spawners come after the cars and share the same coin and UFO prefabs.
        Spawners(enemies, coin, ufo);
        GenerateLiuXingYu shower = Script<GenerateLiuXingYu>("MeteorShower");
        shower.usePrefab = Meteors("MeteorGroup", "YunShi");
    }

    static GameObject MagnetEffectPrefab()
    {
        MagnetEffect effect = Script<MagnetEffect>("MagnetEffect");
        effect.Left = Obj("MagnetEffect.Left", effect.transform);
        effect.Right = Obj("MagnetEffect.Right", effect.transform);
        return Prefab(effect.gameObject);
    }

    static GameObject Debris(string name)
    {
        GameObject go = Effect(name, 1.5f);
        go.AddComponent<RandomMovePos>().Offset = new Vector3(0.1f, 0, 0.1f);
        return go;
    }

    static GameObject Coin(string name, int value)
    {
        GoldControl coin = Script<GoldControl>(name);
        coin.Value = value;
        coin.minHitDistance = 0.15f;
        return Prefab(coin.gameObject);
    }

    static GameObject TankShell()
    {
        TankBulletControl shell = Script<TankBulletControl>("TankShell");
        shell.BulletObj = Script<Rigidbody>("TankShell.Body", shell.transform);
        GameObject hit = Obj("TankShell.Collider", shell.BulletObj.transform);
        hit.tag = "Bullet";
        hit.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        shell.BulletExplode = Effect("ShellExplode");
        return Prefab(shell.gameObject);
    }

    static GameObject Laser()
    {
        LightningBolt bolt = Script<LightningBolt>("Laser");
        bolt.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        GameObject beam = Obj("Laser.Beam", bolt.transform);
        beam.tag = "Laser";
        beam.transform.localPosition = new Vector3(3, 0, 0);
        beam.AddComponent<BoxCollider>().size = new Vector3(6, 0.3f, 0.3f);
        return Prefab(bolt.gameObject);
    }

    static GameObject Ufo()
    {
        FeiDieControl ufo = Script<FeiDieControl>("UFO");
        ufo.gameObject.tag = "UFO";
        ufo.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.1f, 0.4f);
        ufo.CarOnUFOFire = Script<ParticleEmitter>("UFO.Fire", ufo.transform);
        return Prefab(ufo.gameObject);
    }

    /// <summary>A meteor: the group the spawners place, the falling rock, its shadow on the road,
    /// its collider (enabled near the ground) and the burst it leaves.</summary>
    static GameObject Meteors(string name, string tag)
    {
        GameObject group = Obj(name);
        YunShi rock = Script<YunShi>(name + ".Rock", group.transform);
        // The shadow is a sibling of the rock under the group, not a child of the rock, so it does
        // not move with the rock.
        rock.TargetShadow = Obj(name + ".Shadow", group.transform).transform;
        GameObject hit = Obj(name + ".Collider", rock.transform);
        hit.tag = tag;
        BoxCollider box = hit.AddComponent<BoxCollider>();
        box.size = new Vector3(0.3f, 0.3f, 0.3f);
        // The collider starts disabled.
        box.enabled = false;
        rock.YunShiCollider = box;
        rock.Trailer = Script<ParticleEmitter>(name + ".Trail", rock.transform);
        GameObject burst = Script<YunShiExplode>(name + ".Burst").gameObject;
        burst.AddComponent<AutoDestroyTime>().LastTime = 1.5f;
        // The burst is a separate prefab that lasts 1.5 seconds; the group is the prefab the
        // callers get.
        rock.YunShiExplode = Prefab(burst);
        return Prefab(group);
    }

    static GameObject Enemy(string name, string tag, CarEnemyControl.CarKind kind, float speed, Vector3 size, int coinsMin, int coinsMax)
    {
        CarEnemyControl car = Script<CarEnemyControl>(name);
        car.gameObject.tag = tag;
        car.Kind = kind;
        car.MinSpeedX = speed;
        car.CoinCountMin = coinsMin;
        car.CoinCountMax = coinsMax;
        car.gameObject.AddComponent<BoxCollider>().size = size;
        car.gameObject.AddComponent<AutoDestroy>();
        car.DestroyEffect = Effect(name + ".Explode");
        return car.gameObject;
    }

    static GameObject Pickup(string name, string tag, eItemType item)
    {
        MoveTo pickup = Script<MoveTo>(name);
        pickup.gameObject.tag = tag;
        pickup.CurItemType = item;
        // Pickups get a Rigidbody with gravity off, so they do not fall.
        pickup.gameObject.AddComponent<Rigidbody>().useGravity = false;
        pickup.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        pickup.gameObject.AddComponent<AutoRotateItem>();
        pickup.gameObject.AddComponent<AutoDestroy>();
        return Prefab(pickup.gameObject);
    }

    /// <summary>
    /// The spread is half the cooldown, so cd 3 gives GenCD 3 and GenCDFloat 1.5. Spawned cars are
    /// added to the manager's list only when a manager is passed. Positions use the three fixed z
    /// values -0.3, 0 and 0.3.
    /// </summary>
    static GeneratePrefabLogic Spawner(string name, EnemyManager cars, GamingState state, float cd, params GameObject[] prefabs)
    {
        GeneratePrefabLogic spawner = Script<GeneratePrefabLogic>("Spawner." + name);
        spawner.PrefabObjs = prefabs;
        spawner.EffectGamingState = state;
        spawner.GenCD = cd;
        spawner.GenCDFloat = cd / 2;
        spawner.CarManager = cars;
        spawner.IsNeedAddToList = cars != null;
        spawner.IsGenPositionZFixed = true;
        spawner.GenPositionZArrow = new[] { -0.3f, 0f, 0.3f };
        return spawner;
    }

    /// <summary>A spawner for each gaming state, the always-on pickups and coins, and the tutorial's.</summary>
    static void Spawners(EnemyManager enemies, GameObject coin, GameObject ufo)
    {
        // Small is a normal car's collider, which matches the player's; big is for trucks and
        // tanks.
        Vector3 small = new Vector3(0.5f, 0.2f, 0.25f), big = new Vector3(0.9f, 0.35f, 0.3f);
        GameObject car = Prefab(Enemy("EnemyCar", "Car", CarEnemyControl.CarKind.Normal, 1.5f, small, 1, 3));
        GameObject police = Prefab(Enemy("PoliceCar", "Car", CarEnemyControl.CarKind.JingChe, 2f, small, 2, 4));
        // The cash truck becomes a prefab only after its HP is set to 100.
        GameObject cash = Enemy("CashTruck", "BoxCar", CarEnemyControl.CarKind.YunChaoChe, 1.2f, new Vector3(0.6f, 0.25f, 0.28f), 5, 10);
        cash.GetComponent<CarEnemyControl>().HP = 100;
        cash = Prefab(cash);
        GameObject truck = Prefab(Enemy("BigTruck", "BigCar", CarEnemyControl.CarKind.DaKaChe, 1f, big, 3, 6));
        GameObject tank = Prefab(Enemy("EnemyTank", "BigCar", CarEnemyControl.CarKind.Tank, 0.8f, big, 5, 8));
        GameObject team = Obj("PoliceTeam");
        // Two police cars, 0.8 apart along x, one at z -0.3 and the other at +0.3; the group
        // becomes a single prefab.
        for (int i = 0; i < 2; i++)
        {
            GameObject member = Enemy("PoliceTeam.Car" + i, "Car", CarEnemyControl.CarKind.JingChe, 2f, small, 2, 4);
            member.transform.parent = team.transform;
            member.transform.localPosition = new Vector3(i * 0.8f, 0, i == 0 ? -0.3f : 0.3f);
        }
        team = Prefab(team);
        // The road block is made by hand rather than through Enemy, so it has no CarEnemyControl
        // or destroy effect.
        GameObject roadBlock = Obj("RoadBlock");
        roadBlock.tag = "LuZhang";
        roadBlock.AddComponent<LuZhangControl>();
        roadBlock.AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.2f, 0.3f);
        roadBlock.AddComponent<AutoDestroy>();
        roadBlock = Prefab(roadBlock);
        GasCarAutoChoose gas = Script<GasCarAutoChoose>("GasCar");
        gas.GasCarBlue = Pickup("GasCar.Blue", "ItemGas", eItemType.Gas);
        gas.GasCarYellow = Pickup("GasCar.Yellow", "ItemRepair", eItemType.self);
        GameObject meteors = Meteors("Meteor", "YunShi"), blueMeteors = Meteors("BlueMeteor", "YunShiBlue");

        // The Cars spawner lists the normal car twice alongside the police car, the cash truck and
        // the big truck.
        Spawner("Cars", enemies, GamingState.Normal, 3f, car, car, police, cash, truck);
        // Meteors spawn at height 2 and the UFO at 0.5; the other spawners keep their default
        // height.
        Spawner("Meteors", null, GamingState.YunShi, 3f, meteors, blueMeteors).GenPositionY = 2f;
        Spawner("RoadBlocks", null, GamingState.LuZhang, 2f, roadBlock);
        Spawner("Police", enemies, GamingState.JingChe, 2f, police);
        Spawner("PoliceTeams", enemies, GamingState.JingCheSmart, 3f, team).IsCarTeam = true;
        Spawner("CashTrucks", enemies, (GamingState)5, 2.5f, cash, car);
        Spawner("Trucks", enemies, (GamingState)6, 3f, truck, tank);
        Spawner("UFO", null, (GamingState)7, 15f, ufo).GenPositionY = 0.5f;
        // Pickups and coins have IsAlwaysGenerate set, every 12 and every 1.5 seconds.
        GeneratePrefabLogic pickups = Spawner("Pickups", null, GamingState.Normal, 12f,
            Prefab(gas.gameObject), Pickup("ItemDash", "ItemDash", eItemType.Dash), Pickup("ItemRepair", "ItemRepair", eItemType.self),
            Pickup("ItemMagnet", "ItemMagnet", eItemType.Magnet), Pickup("BoxWood", "BoxWood", eItemType.BoxWood),
            Pickup("BoxTong", "BoxTong", eItemType.BoxTong), Pickup("BoxSilver", "BoxSilver", eItemType.BoxSilver),
            Pickup("BoxGold", "BoxGold", eItemType.BoxGold));
        pickups.IsAlwaysGenerate = true;
        Spawner("Coins", null, GamingState.Normal, 1.5f, coin).IsAlwaysGenerate = true;

        // Each tutorial spawner is named after its state and spawns the normal car every 2
        // seconds; the big-car guide spawns trucks every 2.5.
        foreach (GamingState state in new[] { GamingState.Guide_HitSide, GamingState.Guide_Combo, GamingState.Guide_FlyPress, GamingState.Guide_TankHit, GamingState.Guide_TankShoot })
            Guide(Spawner(state.ToString(), enemies, state, 2f, car));
        Guide(Spawner("Guide_BigCar", enemies, GamingState.Guide_BigCar, 2.5f, truck));
    }

    /// <summary>
    /// Tutorial spawners are set to guide mode and to spawn by time.
    /// </summary>
    static void Guide(GeneratePrefabLogic spawner)
    {
        spawner.IsGuidMode = true;
        spawner.IsGenByTime = true;
    }
}
