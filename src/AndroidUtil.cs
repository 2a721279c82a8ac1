/// <summary>
/// Asks the running Android activity, through Java interop, whether an app is installed, to turn
/// notifications on or off, and to start a purchase. Like ThirdPartUtil, each call fetches the
/// activity and disposes its Java references itself.
/// </summary>
public class AndroidUtil
{
	public static bool IsInstalled(string packageName)
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				return obj.Call<bool>("isInstalled", packageName);
			}
		}
	}
	
	public static void SetNotificationEnable(bool enable)
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				obj.Call("setNotificationEnable", enable);
			}
		}
	}
	
	public static void pay(string title, string desc, int count, float price, int index, string pid)
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				// The store answers on its own; the call only starts the purchase.
				obj.Call("pay", title, desc, count, price, index, pid);
			}
		}
	}
}
