// Stand-in for UnityEngine's device queries (Input, SystemInfo, QualitySettings): a desktop machine with no touches and no mouse presses;
// its keyboard is the console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        /// <summary>True in the frame after the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>The characters typed since the last frame (Return as a line end, a backspace as '\b').</summary>
        public static string inputString { get; private set; } = "";

        // The console's keys: the Escape key and the characters typed on the terminal the program started on; from any other
        // input (a pipe, a file, a reader given to Console.SetIn), read on a worker thread so that a frame never waits, the ESC
        // character a terminal sends for it and the other characters.
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly ConcurrentQueue<char> pressed = new ConcurrentQueue<char>();
        static TextReader terminal, reading;

        // Called by FrameLoop at the start of a frame: the keys pressed since the last frame are down in this one.
        internal static void ReadKeys()
        {
            down.Clear();
            var typed = new System.Text.StringBuilder();
            var input = Console.In;
            terminal ??= Console.IsInputRedirected ? TextReader.Null : input;
            if (ReferenceEquals(input, terminal))
                while (Console.KeyAvailable) { var key = Console.ReadKey(true); if (key.Key == ConsoleKey.Escape) down.Add(KeyCode.Escape); else if (key.KeyChar != 0) typed.Append(key.KeyChar); }
            else if (!ReferenceEquals(input, reading))
            {
                reading = input;
                new Thread(() => { for (int c; (c = input.Read()) >= 0;) pressed.Enqueue((char)c); }) { IsBackground = true }.Start();
            }
            while (pressed.TryDequeue(out var c)) if (c == (char)KeyCode.Escape) down.Add(KeyCode.Escape); else typed.Append(c);
            inputString = typed.ToString();
        }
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
