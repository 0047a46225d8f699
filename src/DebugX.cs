/*
 * Log calls, along with the evaluation of their arguments, are compiled out unless ENABLE_LOGS is
 * defined.
 */
using System.Diagnostics;
using UnityEngine;



public static class DebugX
{
    [Conditional("ENABLE_LOGS")]
    public static void Log(object obj)
    {
    }

    [Conditional("ENABLE_LOGS")]
    public static void Log(string log)
    {
    }
}
