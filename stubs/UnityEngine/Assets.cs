// Stand-in for Unity's asset types (ScriptableObject, TextAsset, Sprite, Texture2D, AudioClip, Font) and
// AssetBundle: a bundle is a folder holding one file per asset; art loads as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            foreach (var m in new[] { "Awake", "OnEnable" })
                type.GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(so, null);
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { ARGB32 = 5, RGB565 = 7, RGBA32 = 4 }

    // Art is not decoded or drawn: a texture keeps the image bytes it was given and hands them back when encoded.
    public class Texture2D : Texture
    {
        internal byte[] image;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        internal Texture2D() : this(2, 2) { }
        /// <summary>
        /// This only stores the bytes. Width and height keep their old values, and any non-empty
        /// array reports success, whereas Unity decodes the image, resizes the texture to it and
        /// returns false for data it cannot decode.
        /// </summary>
        public bool LoadImage(byte[] data) { image = data; return data != null && data.Length > 0; }
        /// <summary>
        /// Both encoders return the stored bytes unchanged, so a PNG passed to LoadImage comes back
        /// as PNG from EncodeToJPG.
        /// </summary>
        public byte[] EncodeToJPG() => image ?? new byte[0];
        public byte[] EncodeToPNG() => image ?? new byte[0];
        /// <summary>
        /// This copies nothing here; Unity reads the pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
        public static byte[] EncodeToJPG(Texture2D tex) => tex.EncodeToJPG();
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        internal Sprite() { texture = new Texture2D(); rect = new Rect(0, 0, 2, 2); pivot = new Vector2(1, 1); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class AudioClip : Object { }

    public class Font : Object { }

    // Finds "name" or "name.<any extension>" in a folder and makes the asset of the asked type from it.
    static class AssetFiles
    {
        static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".yml", ".md" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };
        static readonly string[] AudioExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] FontExt = { ".ttf", ".otf", ".fontsettings" };

        internal static string Find(string folder, string name)
        {
            var full = Path.Combine(folder, name);
            if (File.Exists(full)) return full;
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var stem = Path.GetFileName(full);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase));
        }

        static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject holder;
        internal static void RegisterPrefab(string name, Action<GameObject> build) { prefabBuilders[name] = build; prefabs.Remove(name); }

        // A prefab is kept under an inactive holder, so it is never awake; Instantiate makes live copies.
        static GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out var p) && p != null) return p;
            if (holder == null) { holder = new GameObject("Prefabs"); holder.SetActive(false); Object.DontDestroyOnLoad(holder); }
            p = new GameObject(System.IO.Path.GetFileName(name));
            p.transform.SetParent(holder.transform, false);
            prefabBuilders[name](p);
            return prefabs[name] = p;
        }

        internal static Object Load(string folder, string name, Type type)
        {
            if (name != null && prefabBuilders.ContainsKey(name) && (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var go = Prefab(name);
                return type == null || type == typeof(Object) || type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
            }
            if (folder == null || name == null) return null;
            var file = Find(folder, name);
            if (file == null) return null;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".asset") return LoadScriptableObject(file, type ?? typeof(Object));
            if (type == null || type == typeof(Object))
                type = TextExt.Contains(ext) || ext == "" ? typeof(TextAsset) : ImageExt.Contains(ext) ? typeof(Texture2D)
                    : AudioExt.Contains(ext) ? typeof(AudioClip) : FontExt.Contains(ext) ? typeof(Font) : ext == ".spriteatlas" ? typeof(U2D.SpriteAtlas) : null;
            if (type == null || type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            Object asset = type == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file))
                : typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
                : typeof(Object).IsAssignableFrom(type) ? (Object)Activator.CreateInstance(type, true) : null;
            if (asset is U2D.SpriteAtlas atlas)
                foreach (var line in File.ReadAllLines(file)) if (line.Trim() != "") atlas.Add(line.Trim());
            if (asset != null) asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        // Every asset of a folder, each as the type its file gives.
        internal static IEnumerable<Object> LoadAll(string folder)
            => Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => Load(folder, Path.GetFileName(f), typeof(Object))).Where(a => a != null);

        // A ScriptableObject asset (.asset) is JSON: "m_Script" names its class, the other keys are its serialized fields.
        // A ScriptableObject it holds (a sub-asset, which Unity keeps in the same file) is written in place the same way.
        static Object LoadScriptableObject(string file, Type type)
        {
            var so = FromJson(Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)), type);
            if (so != null) so.name = Path.GetFileNameWithoutExtension(file);
            return so;
        }

        static ScriptableObject FromJson(Newtonsoft.Json.Linq.JObject json, Type type)
        {
            var script = (string)json["m_Script"];
            var t = script == null ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(x => x != null);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t) || !type.IsAssignableFrom(t)) return null;
            var so = ScriptableObject.CreateInstance(t);
            JsonUtility.Overwrite(json.ToString(), so, new SubAssets());
            return so;
        }

        sealed class SubAssets : Newtonsoft.Json.JsonConverter
        {
            public override bool CanWrite => false;
            public override bool CanConvert(Type t) => typeof(ScriptableObject).IsAssignableFrom(t);
            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type t, object existing, Newtonsoft.Json.JsonSerializer serializer)
                => reader.TokenType == Newtonsoft.Json.JsonToken.Null ? null : FromJson(Newtonsoft.Json.Linq.JObject.Load(reader), t);
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) => throw new NotSupportedException();
        }
    }

    public class AssetBundle : Object
    {
        string folder;
        /// <summary>Host API: registers the code that fills the prefab asset called assetName (a root GameObject of that name,
        /// inactive in the hierarchy); AssetBundle.LoadAsset answers it under that name.</summary>
        public static void RegisterPrefab(string assetName, Action<GameObject> build) => AssetFiles.RegisterPrefab(assetName, build);
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { folder = path, name = Path.GetFileName(path) };
        }
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type) => folder == null ? null : AssetFiles.Load(folder, name, type);
        public T[] LoadAllAssets<T>() where T : Object => folder == null ? new T[0] : AssetFiles.LoadAll(folder).OfType<T>().ToArray();
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so assets already loaded stay usable, whereas Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { folder = null; destroyed = true; }
    }
}
