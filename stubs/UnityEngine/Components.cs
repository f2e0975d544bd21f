// Stand-in for UnityEngine's built-in components (canvas, camera, animation, audio, sprites, particles, 2D physics):
// they hold the state the game sets; nothing is drawn, played or simulated.
using System;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
    public sealed class Canvas : Behaviour { }
    public sealed class Camera : Behaviour { public static Camera main => FindObjectOfType<Camera>(); }
    public sealed class Animator : Behaviour { public static int StringToHash(string name) => name.GetHashCode(); }
    public sealed class Animation : Behaviour { }
    public sealed class AnimationClip : Object { }
    public sealed class AudioSource : Behaviour { }
    public sealed class SpriteRenderer : Component { }
    public sealed class ParticleSystem : Component { }
    public sealed class Rigidbody2D : Component { }
    public class Collider2D : Behaviour { }
    public sealed class EdgeCollider2D : Collider2D { }
    public sealed class BoxCollider2D : Collider2D { }
    public class Collision2D { }
    public class Gradient { }
    public struct GradientColorKey { }
    public struct GradientAlphaKey { }
    public static class Input { }
    public static class SystemInfo { }
    public static class QualitySettings { }
    public static class Physics2D { }
}
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
