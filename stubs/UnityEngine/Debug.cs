// Stand-in for the Unity engine (UnityEngine): Debug and its logger, writing to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    internal class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            // Unlike Unity's console and log file, Log-type messages go to standard output and
            // every other type goes to standard error, prefixed with the type in brackets.
            if (logType == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine("[" + logType + "] " + text);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);
    }
}
