/*
 * Static wrappers over UnityEngine.Debug that log only when Debug.isDebugBuild is true, so release
 * builds drop every message, errors included.
 */
using UnityEngine;

public sealed class dLog  {
    public  dLog(){}

    /// <summary>
    /// Debug.Log 
    /// </summary>
    public static void Debug(object message){
        // The full name is needed because this method is itself called Debug.
        if (UnityEngine.Debug.isDebugBuild)
            UnityEngine.Debug.Log(message);
    }

    /// <summary>
    /// Debug.LogWarning 
    /// </summary>
    public static void Warning(object message){
        if(UnityEngine.Debug.isDebugBuild)
            UnityEngine.Debug.LogWarning(message);
    }

    /// <summary>
    /// Debug.LogError 
    /// </summary>
    public static void Error(object message){
        if(UnityEngine.Debug.isDebugBuild)
            UnityEngine.Debug.LogError(message);
    }
}
