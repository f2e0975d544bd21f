// Stand-in for UnityEngine.Debug: writes to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger { LogType filterLogType { get; set; } }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new UnityLogger();
        sealed class UnityLogger : ILogger { public LogType filterLogType { get; set; } = LogType.Log; }
        static void Write(LogType type, object message)
        {
            var filter = unityLogger.filterLogType;
            if (type != LogType.Exception && (filter == LogType.Exception || type > filter)) return;
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// The context is ignored here; Unity uses it to link the message to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
    }
}
