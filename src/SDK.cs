/*
 * Declares four native functions bound through DllImport("__Internal"), which resolves them from
 * code linked into the player itself. It also offers public static methods of matching names for
 * game code to call.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SDK {

	#region MoGo 停用
	[DllImport("__Internal")]
    private static extern void _PressMoreGame();

	[DllImport("__Internal")]
    private static extern void _ShowInterstitial();

    [DllImport("__Internal")]
    private static extern void _ShowMoGoAD();

    [DllImport("__Internal")]
    private static extern void _HideMoGoAD();
	#endregion

	public static void PressMoreGame()
	{
	}
	
	public static void ShowInterstitial()
	{
	}
	
	
	public static void ShowMoGoAD()
	{
	}
	
	public static void HideMoGoAD()
	{
	}
	
}
