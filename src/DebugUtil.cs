/*
 * Writes a message to the Unity console only in development builds.
 */
using UnityEngine;

public static class DebugUtil
{
    public static void Log(string msg)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(msg);
        }
    }
}
