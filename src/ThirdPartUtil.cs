/// <summary>
/// Lets game code control the Android side through Java interop: one method sets a static flag on a
/// Java class, and the others fetch the running activity from a static field and call a named
/// method on it. Each call opens and disposes its own Java references, so calls share no state and
/// can come in any order.
/// </summary>
public class ThirdPartUtil

{
	public	static void SetDebug(bool debug)
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.felad.FelDebug"))
		{
			// Writes the Java static field directly, so the value holds for any Java code that
			// reads it afterwards.
			ajc.SetStatic<bool>("DEBUG", debug);		
		}
	}
	
	public static void ShowOfferWall()
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			// The activity is looked up fresh on every call, and the using block releases the
			// local reference afterwards.
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				obj.Call("showOfferWall");	
			}
		}
	}
	
	public static void ShowAdMob()
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				obj.Call("showAdmob");	
			}
		}	
	}
	
	public static void SetAdMobPosition(int x, int y)
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				// The coordinates are passed to the Java method as two ints, unchanged.
				obj.Call("setAdmobPos", x, y);	
			}
		}	
	}
	
	public static void HideAdMob()
	{
		using (UnityEngine.AndroidJavaClass ajc = new UnityEngine.AndroidJavaClass("com.lantevan.unityandroid.UnityAndroidActivity"))
		{
			using(UnityEngine.AndroidJavaObject obj = ajc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
			{
				obj.Call("hideAdmob");	
			}
		}
	}
}
