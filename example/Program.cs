// Example: a game script calling the publisher's library (Lantevan), run on the stand-in engine.
using System.Collections.Generic;
using System.Linq;
using Lantevan.Base;
using UnityEngine;

/// <summary>Pools its coins, keeps the best score, scales to the screen and reports the run.</summary>
public class CoinRun : MonoBehaviour
{
    void Start()
    {
        int made = 0;
        Pool<GameObject> coins = new Pool<GameObject>(() => new GameObject("Coin" + made++));
        coins.WhenFree = coin => coin.SetActive(false);
        coins.WhenBusy = coin => coin.SetActive(true);
        coins.IncreaseFreeElement(3);
        GameObject first = coins.GetFreeElement();
        coins.GetFreeElement();
        coins.FreeElement(first);
        print("coins busy: " + Names(coins.BusyList) + "; free: " + Names(coins.FreeList));

        int score = 1200;
        int best = DefaultPreferenceUtil.GetInt("BestScore", 0);
        print("best score stored: " + best);
        if (score > best)
        {
            DefaultPreferenceUtil.SetInt("BestScore", score);
            DefaultPreferenceUtil.Save();
        }
        print("best score read back: " + DefaultPreferenceUtil.GetInt("BestScore", 0));

        print("screen " + Screen.width + "x" + Screen.height + ": rateX " + ScreenUtil.rateX + ", rateY " + ScreenUtil.rateY);
        ApsalarUtil.Event("RunEnd", "score", score);
    }

    static string Names(List<GameObject> list)
    {
        return string.Join(", ", list.Select(coin => coin.name + (coin.activeSelf ? " (on)" : " (off)")));
    }
}

public static class Program
{
    /// <summary>Optional argument: the PlayerPrefs file, so the best score outlives the run.</summary>
    public static void Main(string[] args)
    {
        PlayerPrefs.Open(args.Length > 0 ? args[0] : null);
        new GameObject("CoinRun").AddComponent<CoinRun>();
        Engine.Frame();
    }
}
