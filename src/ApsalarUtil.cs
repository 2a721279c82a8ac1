/*
 * Wraps the Apsalar Android SDK. The static constructor reads the device id once and caches it for
 * udid. Event builds a Java JSONObject from its arguments and passes it to eventJSON.
 */
using UnityEngine;

public static class ApsalarUtil
{
    private static string _udid;
    static ApsalarUtil()
    {
        _udid = string.Empty;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.apsalar.sdk.Apsalar"))
        {
            _udid = jc.CallStatic<string>("getDeviceId");
        }
    }

    public static string udid
    {
        get
        {
            return _udid;
        }
    }

    public static void Event(params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.apsalar.sdk.Apsalar"))
        {
            using (AndroidJavaObject parameters = new AndroidJavaObject("org.json.JSONObject"))
            {
                // args[0] is the event name and the rest are key, value pairs. For example,
                // Event("buy", "coins", 5) sends "buy" with the JSON {"coins":5}, so the total
                // argument count must be odd.
                for (int i = 1; i < args.Length; i = i + 2)
                {
                    // put returns a Java object, and its proxy is disposed here so each call
                    // releases it.
                    parameters.Call<AndroidJavaObject>("put", args[i].ToString(), args[i + 1]).Dispose();
                }
                jc.CallStatic("eventJSON", args[0], parameters);
            }
        }
    }
}
