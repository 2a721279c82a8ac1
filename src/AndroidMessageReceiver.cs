/*
 * Renames its GameObject on wake, then forwards each received string as a method name through
 * SendMessage.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("BannerAd/AndroidMessageReceiver")]
public class AndroidMessageReceiver : MonoBehaviour {
	
	void Awake () {

        name = "AndroidMessageReceiver";
	}
	
	void AndroidMsgReceiver(string msg)
	{
		SendMessage (msg);
	}
}
