// Stand-in for the Android device and the Java classes the scripts reach through AndroidJavaClass:
// UnityPlayer (current activity, UnitySendMessage), the game's activity (ads kept as state, installed
// apps, notifications, and billing that records each request and answers unpaid), Locale, FelDebug,
// the Apsalar analytics SDK (records each event) and org.json.JSONObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace AndroidDevice
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    /// <summary>The device's values: settings with plain defaults.</summary>
    public static class Device
    {
        public static string PackageName = "com.example.carescape";
        public static string Country = "US";
        public static string DeviceId = "android-0000";
        public static List<string> InstalledPackages = new List<string>();
    }

    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static UnityAndroidActivity currentActivity = new UnityAndroidActivity();

        /// <summary>What Java code uses to reach a scene object's script.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            GameObject target = GameObject.Find(objectName);
            if (target != null) target.SendMessage(methodName, message);
        }
    }

    [JavaClass("com.lantevan.unityandroid.UnityAndroidActivity")]
    public class UnityAndroidActivity
    {
        public static UnityAndroidActivity currentActivity { get { return UnityPlayer.currentActivity; } }

        public bool BannerShown;
        public int BannerX, BannerY;
        public int OfferWallShown;
        public bool NotificationEnabled = true;
        /// <summary>Product ids of the purchases asked for; none is ever paid.</summary>
        public List<string> Payments = new List<string>();

        public string getPackageName() { return Device.PackageName; }

        public void showOfferWall()
        {
            OfferWallShown++;
            Engine.Log("[offer wall: no offers]");
        }

        public void showAdmob() { BannerShown = true; }
        public void setAdmobPos(int x, int y) { BannerX = x; BannerY = y; }
        public void hideAdmob() { BannerShown = false; }
        public bool isInstalled(string packageName) { return Device.InstalledPackages.Contains(packageName); }
        public void setNotificationEnable(bool enable) { NotificationEnabled = enable; }

        public void pay(string title, string desc, int count, float price, int index, string pid)
        {
            Payments.Add(pid);
            Engine.Log("[billing " + pid + " " + price.ToString(CultureInfo.InvariantCulture) + ": not paid]");
        }
    }

    [JavaClass("java.util.Locale")]
    public class Locale
    {
        public static Locale getDefault() { return new Locale(); }
        public string getCountry() { return Device.Country; }
    }

    [JavaClass("com.lantevan.felad.FelDebug")]
    public class FelDebug
    {
        public static bool DEBUG;
    }

    [JavaClass("com.apsalar.sdk.Apsalar")]
    public class Apsalar
    {
        /// <summary>Each event sent, as its name, a space and its JSON.</summary>
        public static List<string> Events = new List<string>();

        public static string getDeviceId() { return Device.DeviceId; }

        public static void eventJSON(string name, JSONObject parameters)
        {
            Events.Add(name + " " + parameters);
            Engine.Log("[analytics " + name + " " + parameters + "]");
        }
    }

    [JavaClass("org.json.JSONObject")]
    public class JSONObject
    {
        readonly List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();

        public JSONObject put(string name, object value)
        {
            pairs.RemoveAll(p => p.Key == name);
            pairs.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public override string ToString()
        {
            return "{" + string.Join(",", pairs.Select(p => Quote(p.Key) + ":" + (p.Value is string s ? Quote(s)
                : p.Value is bool b ? (b ? "true" : "false") : Convert.ToString(p.Value, CultureInfo.InvariantCulture)))) + "}";
        }

        static string Quote(string s) { return System.Text.Json.JsonSerializer.Serialize(s); }
    }
}
