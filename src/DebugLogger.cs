/*
 * Forwards messages to Unity's console log or error log; the Conditional attributes drop every
 * call unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DebugLogger
{
    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void Log(object log)
    {
        Debug.Log(log);
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void LogError(object log)
    {
        Debug.LogError(log);
    }
}
