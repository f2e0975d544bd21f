// Stand-in for DOTween's entry points: the DOTween class, getter/setter delegates and the chain settings
// and controls on tweens (SetEase, SetDelay, SetLoops, OnComplete, Play, Kill, WaitForCompletion...).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // Options of tweens that take none (the namespace is imported by the game's scripts).
    public struct NoOptions { }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// All three arguments are ignored and nothing is set up; DOTween's Init applies the
        /// recycling, safe mode and log options and returns an object for further settings.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Lerp.Make(null, () => getter(), v => setter(v), endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Lerp.Make(null, () => getter(), v => setter(v), endValue, duration);

        /// <summary>Kills every top-level tween whose id or target is targetOrId; answers how many.</summary>
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (var t in TweenManager.All.ToArray())
                if (t.active && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) { t.Kill(); n++; }
            return n;
        }
    }

    // Value arithmetic for the tweeners of each value type.
    internal static class Lerp
    {
        static T Reg<T>(T t) where T : Tween => TweenManager.Add(t);

        internal static Tweener Make(object target, Func<float> get, Action<float> set, float end, float duration) =>
            Reg(new ValueTweener<float>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b) { target = target });
        internal static Tweener Make(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration) =>
            Reg(new ValueTweener<Vector2>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b) { target = target });
        internal static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Reg(new ValueTweener<Vector3>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b) { target = target });
        internal static Tweener Make(object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            Reg(new ValueTweener<Color>(get, set, end, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)) { target = target });

        // Moves a colour's alpha only.
        internal static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration) =>
            Make(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration);

        // Euler angles turned the short way round.
        internal static Tweener Rotate(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Reg(new ValueTweener<Vector3>(get, set, end, duration, (a, b, t) => a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) * t, (a, b) => a + b) { target = target });
        static float Wrap(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        // Punch: the value swings from the start towards start + punch and back, vibrato times, fading out; it ends at the start.
        internal static Tweener Punch(object target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            var t = (ValueTweener<Vector3>)Make(target, get, set, Vector3.zero, duration);
            float k = Math.Clamp(elasticity, 0f, 1f), n = Math.Max(1, vibrato);
            // The swing is a sine wave that fades linearly over the tween, with vibrato half-waves
            // and the backward half-waves scaled by elasticity; DOTween builds a path of waypoints
            // for its punch tweens instead.
            t.offset = p => { float s = MathF.Sin(p * MathF.PI * n); return punch * ((1 - p) * (s < 0 ? s * k : s)); };
            t.ease = Ease.Linear;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (t != null) { t.ease = ease; t.overshoot = overshoot; } return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.startupDone) return t;
            t.loops = t.parent != null && loops < 0 ? 1 : loops; t.loopType = loopType;
            return t;
        }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.startupDone) t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.isComplete) t.isPlaying = true; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
        public static float Duration(this Tween t) => t == null ? 0 : t.Duration();
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => t == null ? null : t.WaitForCompletion();
    }
}
