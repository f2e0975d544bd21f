// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers, not read from files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int handle { get; }
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.Entry Entry { get { int h = handle; return SceneManager.entries.FirstOrDefault(e => e.handle == h); } }
        public string name => handle == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : Entry?.name;
        public int buildIndex => Entry?.index ?? -1;
        public bool isLoaded => handle == SceneManager.ActiveHandle || handle == SceneManager.DontDestroyHandle;
        public bool IsValid() => handle != 0;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle == SceneManager.DontDestroyHandle ? -1 : handle;
            return FrameLoop.gameObjects.Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
    }

    public static class SceneManager
    {
        internal sealed class Entry { public string name; public int index; public Action builder; public int handle; }
        internal static readonly List<Entry> entries = new List<Entry>();
        internal const int DontDestroyHandle = 1;
        internal static int ActiveHandle;
        static int nextHandle = 2;
        static Entry pending;

        /// <summary>Host API: registers the code that builds the scene called name, at build index index.</summary>
        public static void Register(string name, int index, Action builder)
        {
            entries.RemoveAll(e => e.name == name || e.index == index);
            entries.Add(new Entry { name = name, index = index, builder = builder });
        }

        public static Scene GetActiveScene() => new Scene(ActiveHandle);
        public static int sceneCountInBuildSettings => entries.Count;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(entries.FirstOrDefault(e => e.name == sceneName), sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(entries.FirstOrDefault(e => e.index == sceneBuildIndex), "#" + sceneBuildIndex, mode);

        static void Queue(Entry e, string what, LoadSceneMode mode)
        {
            if (e == null) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings."); return; }
            if (mode == LoadSceneMode.Additive) Debug.LogWarning("Additive scene loads are done as single loads.");
            pending = e;
        }

        // Called by FrameLoop at the start of a frame: unloads the old scene's objects, then builds the new one.
        internal static void ProcessPending()
        {
            var e = pending;
            if (e == null) return;
            pending = null;
            foreach (var go in FrameLoop.gameObjects.ToArray())
                if (go.transform.parent == null && go.sceneHandle != -1) Object.DestroyImmediate(go);
            e.handle = nextHandle++;
            ActiveHandle = e.handle;
            Time.levelLoadTime = Time.time;
            try { e.builder(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Reset() { pending = null; ActiveHandle = 0; }
    }
}
