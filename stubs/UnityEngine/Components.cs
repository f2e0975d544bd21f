// Stand-in for UnityEngine's built-in components (canvas, camera, animation, audio, sprites, particles, 2D physics):
// they hold the state the game sets; nothing is drawn or simulated, and an Animator plays no more than its clip's events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class RectOffset
    {
        public int bottom { get; set; }
    }

    public enum TextAnchor { UpperLeft = 0, UpperRight = 2 }

    [Flags] public enum AdditionalCanvasShaderChannels { TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }
    }

    // An orthographic camera at the origin looking down z, showing orthographicSize world units above and below the centre of the screen.
    public sealed class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) * UnitsPerPixel + c.x, (s.y - Screen.height / 2f) * UnitsPerPixel + c.y, s.z + c.z);
        }
    }

    public static class RectTransformUtility
    {
        // With no camera (a screen-space overlay canvas) world and screen coordinates are the same.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            return screenPoint.x >= c[0].x && screenPoint.x <= c[2].x && screenPoint.y >= c[0].y && screenPoint.y <= c[2].y;
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetBool(int id, bool value) => bools[id.ToString()] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        // A trigger moves to the state whose clip is named for it, where the controller has one, and plays that clip.
        public void SetTrigger(int id)
        {
            triggers.Add(id.ToString());
            var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == id);
            if (clip != null && isActiveAndEnabled) PlayClip(clip);
        }
        public void ResetTrigger(int id) => triggers.Remove(id.ToString());
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [NonSerialized] bool playing;

        // Enabled on an active object, it plays its controller's first clip from the start, once: when the clip has run
        // its length, each of the clip's events calls its method on the object's scripts, as Unity sends them.
        internal override void SyncState(bool active)
        {
            if (!active || !enabled || playing || runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) return;
            PlayClip(runtimeAnimatorController.animationClips[0]);
        }

        void PlayClip(AnimationClip clip)
        {
            playing = true;
            float start = Time.time;
            void Step()
            {
                if (!destroyed && isActiveAndEnabled && Time.time < start + clip.length) return;
                FrameLoop.OnTweenStep -= Step;
                playing = false;
                if (destroyed || !isActiveAndEnabled) return;
                foreach (var e in clip.events)
                    foreach (var b in gameObject.GetComponents<MonoBehaviour>()) b.Send(e.functionName);
            }
            FrameLoop.OnTweenStep += Step;
        }
    }

    /// <summary>The controller an Animator plays; host API: the host builds one of a prefab's clips.</summary>
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
        public AnimationClip[] animationClips { get; }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; private set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).ToArray();
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
        public bool Play(string animation) => clips.ContainsKey(animation);
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        // A view on the particle system, as in Unity: setting through a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float duration => ps.duration;
        }
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        float duration = 5f;
        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        public void Stop(bool withChildren) { isPlaying = false; if (withChildren) foreach (var child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Stop(false); }
        // Nothing is drawn, so emitted particles have nowhere to go.
        public void Emit(int count) { }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public class Collider2D : Behaviour { }
    public sealed class BoxCollider2D : Collider2D { }
    public sealed class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public class Gradient { }
    public struct GradientColorKey { }
    public struct GradientAlphaKey { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    // No physics is simulated: a ray hits nothing.
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }
}

namespace UnityEngine.U2D
{
    // Unity raises atlasRequested when sprites bound to an atlas that is not in the build load, and the game hands the atlas back
    // through the callback. Here no atlas is in the build: each ships in an asset bundle (a .spriteatlas file under the streaming
    // assets), so every scene load, once the scene's objects are awake, asks for each one not yet handed back.
    public static class SpriteAtlasManager
    {
        static readonly HashSet<string> registered = new HashSet<string>();
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        static SpriteAtlasManager() { FrameLoop.OnReset += registered.Clear; }

        internal static void RequestLateBound()
        {
            var folder = Application.streamingAssetsPath;
            if (atlasRequested == null || !System.IO.Directory.Exists(folder)) return;
            foreach (var file in System.IO.Directory.GetFiles(folder, "*.spriteatlas", System.IO.SearchOption.AllDirectories))
            {
                var tag = System.IO.Path.GetFileNameWithoutExtension(file);
                if (!registered.Contains(tag)) atlasRequested(tag, atlas => { if (atlas != null) registered.Add(tag); });
            }
        }
    }

    // An atlas of the sprites named in its file (one name a line), each a blank placeholder; a sprite it does not hold answers null, as in Unity.
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        internal void Add(string name) => sprites[name] = new Sprite { name = name };
        public int spriteCount => sprites.Count;
        public Sprite GetSprite(string name) => sprites.TryGetValue(name, out var s) ? s : null;
        public int GetSprites(Sprite[] result)
        {
            int i = 0;
            foreach (var s in sprites.Values) { if (i >= result.Length) break; result[i++] = s; }
            return i;
        }
    }
}
