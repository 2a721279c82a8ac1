/*
 * Base for the game tests. Its constructor restores process-wide state and its helpers load
 * scenes, advance time, send UI messages and arrange the road. The restore works from a snapshot
 * of every writable static field in three assemblies, taken once when the class is first used.
 * Each new test instance clears the engine, writes fresh copies of those values back, routes
 * engine output into its own Log and fixes the random seed at 7. The assembly attribute makes
 * tests run one at a time, because they all share this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean process state: the scene is unloaded and every static of the
/// engine, the stand-ins, the game and the host is set back to its start value.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// One list per test instance. Engine.Output is bound to its Add in the constructor, so Log
    /// holds only what the current test produced.
    /// </summary>
    protected readonly List<string> Log = new List<string>();
    /// <summary>
    /// A static initializer runs before the first constructor, so the snapshot holds values from
    /// before any test changed them.
    /// </summary>
    static readonly List<KeyValuePair<FieldInfo, object>> start = Snapshot();

    static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        List<KeyValuePair<FieldInfo, object>> values = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Assembly assembly in new[] { typeof(Engine).Assembly, typeof(GlobalGameData).Assembly, typeof(Scenes).Assembly })
            foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                // Running the class constructor first makes the snapshot capture values after
                // static initialization. A type whose initializer throws is skipped entirely, so
                // its fields are never restored.
                try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle); }
                catch (TypeInitializationException) { continue; }
                // DeclaredOnly keeps inherited statics from being recorded twice. Constants and
                // readonly fields are left out and never written back.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) values.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            }
        return values;
    }

    /// <summary>A fresh copy of a start value: arrays and collections copied, other objects made anew.</summary>
    static object Fresh(object value)
    {
        // Strings, delegates, value types and engine objects are handed back as they are. Engine
        // objects therefore stay the same reference across tests.
        if (value == null || value is string || value is Delegate || value.GetType().IsValueType || value is UnityEngine.Object) return value;
        // Clone is shallow: a new array, but the same element objects.
        if (value is Array array) return array.Clone();
        ConstructorInfo empty = value.GetType().GetConstructor(Type.EmptyTypes);
        // Without a parameterless constructor the original instance is reused, so a test's changes
        // to it carry into later tests.
        if (empty == null) return value;
        object copy = empty.Invoke(null);
        // Dictionaries are refilled entry by entry, and other collections through their public
        // Add. A List<int> {1, 2} becomes a new list holding 1 and 2. Any other object comes back
        // newly constructed, with none of its old field values.
        if (value is System.Collections.IDictionary map)
            foreach (System.Collections.DictionaryEntry e in map) ((System.Collections.IDictionary)copy)[e.Key] = e.Value;
        else if (value is System.Collections.IEnumerable items)
            foreach (object item in items) value.GetType().GetMethod("Add").Invoke(copy, new[] { item });
        return copy;
    }

    protected GameTest()
    {
        // The engine is cleared before the statics are restored, and the hooks are set afterwards.
        // That way the restore loop cannot write snapshot values over them.
        Engine.Clear();
        foreach (KeyValuePair<FieldInfo, object> field in start) field.Key.SetValue(null, Fresh(field.Value));
        Engine.Output = Log.Add;
        Engine.SceneBuilder = Scenes.Build;
        UnityEngine.Random.seed = 7;
    }

    protected static void Load(string scene)
    {
        Engine.Load(scene);
        // One frame after loading lets the scene's objects start before the caller inspects them.
        Engine.Frame();
    }

    protected static void Run(float seconds) { Engine.Run(seconds); }

    /// <summary>What the host's typed command does.</summary>
    protected static void Do(string command) { Program.Command(command.Split(' ')); }

    protected static void Send(string target, string method, object arg = null)
    {
        // GameObject.Find sees only active objects, hence the assertion message. The frame after
        // SendMessage lets the message's effects show before the caller checks.
        GameObject go = GameObject.Find(target);
        Assert.True(go != null, "no active object " + target);
        go.SendMessage(method, arg);
        Engine.Frame();
    }

    /// <summary>
    /// Engine.All includes inactive objects, which Shown relies on to report false. First throws
    /// when no object has the name.
    /// </summary>
    protected static GameObject Find(string name) { return Engine.All().First(g => g.name == name); }

    /// <summary>
    /// Spawners are looked up by the "Spawner." prefix plus their name.
    /// </summary>
    protected static GameObject Spawner(string name) { return Find("Spawner." + name); }

    protected static T Get<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }

    protected static string Text(string name) { return Get<SpriteText>(name).Text; }

    protected static bool Shown(string name) { return Find(name).activeInHierarchy; }

    protected void NoErrors() { Assert.Empty(Engine.Errors); }

    /// <summary>A run with the car chosen in the store, past the tutorial, once the car has landed.</summary>
    protected static CarControl StartRun(CarType car, bool emptyRoad = true)
    {
        // Marks both tutorials as passed and selects the car before the scene loads. Spawners are
        // stopped right after loading, and 3 s lets the car finish landing before it is returned.
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("StoreGuideOver", 1);
        PlayerPrefs.SetInt("UsingCar", (int)car);
        Load("Game");
        if (emptyRoad) EmptyRoad();
        Run(3);
        Assert.False(GlobalGameData.CurrentCarObject.IsOpening);
        return GlobalGameData.CurrentCarObject;
    }

    /// <summary>Stops the spawners, so a test places what the car meets.</summary>
    protected static void EmptyRoad()
    {
        foreach (GameObject go in Engine.All())
        {
            // Only the two spawner kinds are disabled; objects already spawned are left in place.
            if (go.GetComponent<GeneratePrefabLogic>() != null) go.GetComponent<GeneratePrefabLogic>().enabled = false;
            if (go.GetComponent<GenerateLiuXingYu>() != null) go.GetComponent<GenerateLiuXingYu>().enabled = false;
        }
    }

    /// <summary>Puts a spawner's prefab on the road relative to the player's car.</summary>
    protected static GameObject Place(string spawner, float ahead, float side, int prefab = 0)
    {
        GeneratePrefabLogic from = Spawner(spawner).GetComponent<GeneratePrefabLogic>();
        // ahead is measured along x and side along z from the player's car.
        Vector3 at = GlobalGameData.CurrentCarObject.transform.position + new Vector3(ahead, 0, side);
        GameObject placed = (GameObject)UnityEngine.Object.Instantiate(from.PrefabObjs[prefab], at, Quaternion.identity);
        CarEnemyControl enemy = placed.GetComponent<CarEnemyControl>();
        // Enemy cars are added to the spawner's EnemyManager list and linked to it, so they are
        // counted like spawned cars.
        if (enemy != null)
        {
            from.CarManager.EnemyCarList.Add(placed);
            enemy.theEnemyManager = from.CarManager;
        }
        return placed;
    }

    /// <summary>Removes every car, road block and pickup from the road.</summary>
    protected static void ClearRoad()
    {
        // Cars, road blocks and MoveTo objects are destroyed, and the following frame lets the
        // destruction take effect.
        foreach (GameObject go in Engine.All())
            if (go.GetComponent<CarEnemyControl>() != null || go.GetComponent<LuZhangControl>() != null || go.GetComponent<MoveTo>() != null)
                UnityEngine.Object.Destroy(go);
        Engine.Frame();
    }

    /// <summary>A player past both tutorials opens the store from the title.</summary>
    protected static StoreMenuControl OpenStore(int coins = 0, int gold = 0, bool dailyBoxTaken = true)
    {
        PlayerPrefs.SetInt("IsGuidePass", 1);
        PlayerPrefs.SetInt("StoreGuideOver", 1);
        PlayerPrefs.SetInt("TotalCoin", coins);
        PlayerPrefs.SetInt("TotalGoldCoin", gold);
        // Storing today's day of year as LastOpenDay marks the daily box as already taken.
        if (dailyBoxTaken) PlayerPrefs.SetInt("LastOpenDay", DateTime.Now.DayOfYear);
        Load("Store");
        // 3 s on the title before pressing the store button, then 2 s for the store menu to open.
        Run(3);
        Send("TitleUI", "OnTitleStore");
        Run(2);
        return Get<StoreMenuControl>("StoreMenu");
    }

    protected static void TurnPages(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Send("StoreMenu", "OnPageLeft");
            // Each page turn is given 0.6 s before the next.
            Run(0.6f);
        }
    }

    /// <summary>Steers into a car placed beside the player's: a side hit.</summary>
    protected static void SideHit(string spawner = "Cars")
    {
        // The car is placed 0.1 ahead and 0.3 to the side. The player steers one way for half a
        // second, back the other way for 0.4 s, then straight.
        Place(spawner, 0.1f, 0.3f);
        Do("tilt -0.3");
        Run(0.5f);
        Do("tilt 0.3");
        Run(0.4f);
        Do("tilt 0");
        Run(0.6f);
    }
}
