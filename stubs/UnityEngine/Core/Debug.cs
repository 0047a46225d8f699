// Stand-in for UnityEngine's Debug, ILogger and LogType: messages go to standard error and Application.logMessageReceived (engine not available here).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>
    /// Only the parameterless constructor is here, while Unity's UnityException also takes a
    /// message, or a message and an inner exception.
    /// </summary>
    public class UnityException : SystemException
    {
    }

    /// <summary>
    /// Unity's ILogger also has filterLogType, IsLogTypeAllowed, LogWarning and overloads that take
    /// a context object. Here only Logger has filterLogType and IsLogTypeAllowed.
    /// </summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
        void Log(string tag, object message);
        void LogError(string tag, object message);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType) =>
            logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);

        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) Debug.Write(logType, Text(message)); }
        public void Log(string tag, object message) => Log(LogType.Log, tag + ": " + Text(message));
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + Text(message));
        public void LogFormat(LogType logType, string format, params object[] args) => Log(logType, string.Format(format, args));
        public void LogException(Exception exception) { if (logEnabled) Debug.WriteException(exception); }

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogException(Exception exception) => unityLogger.LogException(exception);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, format, args);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, format, args);

        // Pauses the editor in Unity; a player (this) goes on.
        public static void Break() { }

        internal static void Write(LogType type, string text)
        {
            Console.Error.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            string stack = type == LogType.Error || type == LogType.Assert ? new StackTrace(3, false).ToString() : "";
            Application.RaiseLog(text, stack, type);
        }

        internal static void WriteException(Exception e)
        {
            string condition = e.GetType().Name + ": " + e.Message;
            Console.Error.WriteLine("[Exception] " + e);
            Application.RaiseLog(condition, e.StackTrace ?? "", LogType.Exception);
        }

        // An exception thrown by a script on the frame loop: always reported, whatever logEnabled says.
        internal static void ReportException(Exception e, Object context) => WriteException(e);
    }
}
