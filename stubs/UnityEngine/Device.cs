// Stand-in for UnityEngine's device queries (Input, SystemInfo, QualitySettings): a desktop machine with no touches and no mouse presses.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public enum DeviceType { Desktop = 3 }
    public enum BatteryStatus { Unknown = 0 }

    public static class SystemInfo
    {
        public static string deviceModel => "Desktop";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorFrequency => 0;
        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
    }

    public static class QualitySettings
    {
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int vSyncCount { get; set; } = 1;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
