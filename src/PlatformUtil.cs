/*
 * Reads the app package name and the default locale country from Android once, in the static
 * constructor. language comes from Unity instead, and isInstalled hands the check to AndroidUtil.
 */
using UnityEngine;

public static class PlatformUtil
{
    private static string _packageName;
    private static string _country;
    static PlatformUtil()
    {
        _packageName = string.Empty;
        // "US" holds only until getCountry returns. After that, a null result becomes an empty
        // string.
        _country = "US";
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Turning null into an empty string keeps later string use from throwing.
                _packageName = jo.Call<string>("getPackageName");
                if (_packageName == null)
                {
                    _packageName = string.Empty;
                }
            }
        }
        using (AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault"))
            {
                _country = jo.Call<string>("getCountry");
                if (_country == null)
                {
                    _country = string.Empty;
                }
            }
        }
    }
    public static string packageName
    {
        get
        {
            return _packageName;
        }
    }

    public static string country
    {
        get
        {
            return _country;
        }
    }

    public static string language
    {
        get
        {
            // Returns the SystemLanguage enum name, such as "English".
            return Application.systemLanguage.ToString();
        }
    }

    public static bool isInstalled(string url)
    {
        return AndroidUtil.IsInstalled(url);
    }
}
