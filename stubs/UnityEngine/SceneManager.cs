// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers, not read from files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        sealed class Entry { public string name; public int index; public Action builder; }
        static readonly List<Entry> entries = new List<Entry>();
        static Entry pending;

        /// <summary>Host API: registers the code that builds the scene called name, at build index index.
        /// LoadScene runs it at the start of the next frame, after destroying the old scene's objects.</summary>
        public static void Register(string name, int index, Action builder)
        {
            entries.RemoveAll(e => e.name == name || e.index == index);
            entries.Add(new Entry { name = name, index = index, builder = builder });
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(entries.FirstOrDefault(e => e.name == sceneName), sceneName);
        public static void LoadScene(int sceneBuildIndex) => Queue(entries.FirstOrDefault(e => e.index == sceneBuildIndex), "#" + sceneBuildIndex);

        static void Queue(Entry e, string what)
        {
            if (e == null) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings."); return; }
            pending = e;
        }

        // Called by FrameLoop at the start of a frame: unloads the old scene's objects, then builds the new one.
        internal static void ProcessPending()
        {
            var e = pending;
            if (e == null) return;
            pending = null;
            foreach (var go in FrameLoop.AllGameObjects())
                if (go.transform.parent == null && !go.keepOnLoad) Object.DestroyImmediate(go);
            try { e.builder(); U2D.SpriteAtlasManager.RequestLateBound(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Reset() { pending = null; }
    }
}
