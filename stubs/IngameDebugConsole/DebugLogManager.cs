// Stand-in for the in-game debug console (IngameDebugConsole): the log hook the game feeds.
namespace IngameDebugConsole
{
    public enum DebugLogType { KeyPress }

    public delegate void LogReceivedHandler(string logString, string stackTrace, DebugLogType logType);

    public class DebugLogManager : UnityEngine.MonoBehaviour
    {
        public static LogReceivedHandler OnReceiveLog;
    }
}
