// Stand-in for UnityEngine.Application: a desktop player whose folders come from environment variables.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static string Folder(string envVar, string fallback)
        {
            var p = Environment.GetEnvironmentVariable(envVar);
            return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), fallback) : p;
        }
        public static string persistentDataPath => Directory.CreateDirectory(Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData")).FullName;
        public static string streamingAssetsPath => Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static string version => Setting("UNITY_APP_VERSION", "1.0");
        public static string identifier => Setting("UNITY_APP_IDENTIFIER", "com.example.app");
        static string Setting(string envVar, string fallback) { var v = Environment.GetEnvironmentVariable(envVar); return string.IsNullOrEmpty(v) ? fallback : v; }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        public delegate void LowMemoryCallback();
        // A desktop player with memory to spare never raises lowMemory.
        public static event LowMemoryCallback lowMemory { add { } remove { } }
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        /// <summary>Answers false: a desktop player has no advertising identifier.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;


        /// <summary>Ends the frame loop at the end of the current frame (FrameLoop.HasQuit turns true).</summary>
        public static void Quit() => FrameLoop.QuitRequested = true;
    }
}
