// Stand-in for DOTween's tween types (Tween, Tweener, Sequence, callbacks, enums): a small tween engine that
// FrameLoop.OnTweenStep advances once a frame; a tween moves its value from the start to the end over its duration.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, OutCubic, InOutCubic, InBack, OutBack, InBounce, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { ErrorsOnly }

    public abstract class Tween
    {
        internal object id, target;
        internal float delay, duration, delayElapsed, fullPosition;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool active = true, isPlaying = true, autoKill = true, isRelative, startupDone, started, isComplete;
        internal Sequence parent;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal TweenCallback onStart, onPlay, onComplete, onKill;

        // Whole span inside a sequence: delay plus every loop (endless loops count once there).
        internal float Span => delay + duration * (loops < 0 ? 1 : Math.Max(1, loops));
        int LoopCount => duration <= 0 ? 1 : loops < 0 ? -1 : Math.Max(1, loops);
        bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual void Startup() { }
        // Shows the tween at pos (0..duration) inside one loop.
        internal abstract void Render(float pos, bool callbacks);
        internal virtual void RenderStart() => Render(0, false);

        internal static float Evaluate(Ease e, float t, float s)
        {
            switch (e)
            {
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }
        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Moves to a position counted over all loops (delay excluded), firing the callbacks crossed on the way.
        internal void Goto(float to, bool callbacks)
        {
            if (TargetGone) { KillSilently(); return; }
            if (!startupDone) { startupDone = true; Startup(); }
            int n = LoopCount;
            float total = n < 0 ? float.MaxValue : duration * n;
            to = Math.Clamp(to, 0, total);
            // onPlay fires only here, once, together with onStart, and Play never calls it; in
            // DOTween, OnPlay also fires each time a paused tween plays again.
            if (callbacks && !started) { started = true; Call(onStart); Call(onPlay); }
            if (to < fullPosition)
            {
                fullPosition = to; isComplete = false;
                int l = LoopOf(to, n);
                if (to == 0) RenderStart(); else RenderIn(l, to, false);
                return;
            }
            // The loop is counted on, not worked out again from the position, which a float may put just before its end.
            for (int loop = LoopOf(fullPosition, n); active || parent != null; loop++)
            {
                float loopEnd = duration * (loop + 1);
                if (to < loopEnd || loop == n - 1) { RenderIn(loop, to, callbacks); fullPosition = to; break; }
                RenderIn(loop, loopEnd, callbacks);
                fullPosition = loopEnd;
                if (loopType == LoopType.Restart) RenderStart();
            }
            if (n > 0 && fullPosition >= total && !isComplete)
            {
                isComplete = true;
                if (callbacks) Call(onComplete);
            }
        }
        int LoopOf(float pos, int n)
        {
            int l = duration <= 0 ? 0 : (int)(pos / duration);
            return n > 0 && l > n - 1 ? n - 1 : l;
        }
        void RenderIn(int loop, float pos, bool callbacks)
        {
            float p = pos - loop * duration;
            Render(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - p : p, callbacks);
        }

        // A tween inside a sequence is moved by its parent to p, counted from where it was placed (its delay included).
        internal void NestedGoto(float p, bool callbacks)
        {
            float q = p - delay;
            if (q >= 0) Goto(q, callbacks);
            else if (startupDone && fullPosition > 0) Goto(0, false);
        }

        // One frame of a top-level tween.
        internal void Advance(float dt)
        {
            if (TargetGone) { KillSilently(); return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(fullPosition + dt, true);
            if (isComplete) { if (autoKill) Kill(); else isPlaying = false; }
        }

        void KillSilently() { active = false; isPlaying = false; TweenManager.Remove(this); }

        internal virtual void Killed() { }

        internal void Kill(bool complete = false)
        {
            if (!active || parent != null) return;
            if (complete) { Complete(); if (!active) return; }
            active = false; isPlaying = false;
            TweenManager.Remove(this);
            Killed();
            Call(onKill);
        }

        internal void Complete()
        {
            if (!active || parent != null || LoopCount < 0) return;
            delayElapsed = delay;
            Goto(duration * LoopCount, true);
            if (isComplete) { if (autoKill) Kill(); else isPlaying = false; }
        }

        internal void Restart()
        {
            if (!active) return;
            if (startupDone) Goto(0, false);
            isComplete = false; delayElapsed = 0; isPlaying = true;
        }

        internal float Duration()
        {
            if (this is Sequence s) s.Measure();
            return loops < 0 ? float.PositiveInfinity : duration * LoopCount;
        }

        sealed class Waiter : CustomYieldInstruction
        {
            readonly Tween t;
            public Waiter(Tween t) { this.t = t; }
            public override bool keepWaiting => t.active && !t.isComplete;
        }
        internal CustomYieldInstruction WaitForCompletion() => new Waiter(this);
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    // A tweener of one value of type T read through a getter and written through a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly T endValue;
        T from, to;
        // Punch and shake: the value moves around the start by lerp(start, start + offset(t), 1) and ends at the start.
        internal Func<float, T> offset;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            try { from = getter(); } catch (Exception) { active = false; TweenManager.Remove(this); return; }
            to = isRelative && add != null ? add(from, endValue) : endValue;
        }

        internal override void Render(float pos, bool callbacks)
        {
            if (!active && parent == null) return;
            float t = duration <= 0 ? 1 : Math.Clamp(pos / duration, 0f, 1f);
            try { setter(offset != null ? (t >= 1 ? from : add(from, offset(t))) : lerp(from, to, Evaluate(ease, t, overshoot))); }
            catch (Exception) { if (parent == null) { active = false; isPlaying = false; TweenManager.Remove(this); } }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; }
        readonly List<Item> items = new List<Item>();
        float lastInsert, intervals, lastPos = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Measure()
        {
            float d = intervals;
            foreach (var i in items) d = Math.Max(d, i.at + i.tween.Span);
            duration = d;
        }
        internal override void Startup() => Measure();

        Sequence Add(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null) return this;
            TweenManager.Remove(t);
            t.parent = this; t.isPlaying = false;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { at = at, tween = t });
            Measure();
            return this;
        }
        public Sequence Append(Tween t) { Measure(); lastInsert = duration; return Add(duration, t); }
        public Sequence Join(Tween t) => Add(lastInsert, t);
        public Sequence Insert(float atPosition, Tween t) { lastInsert = atPosition; return Add(atPosition, t); }
        // Puts t at the start and moves everything else back by its length.
        public Sequence Prepend(Tween t)
        {
            if (t == null || !t.active || t.parent != null) return this;
            float by = t.loops < 0 ? t.delay + t.duration : t.Span;
            foreach (var i in items) i.at += by;
            intervals += by; lastInsert = 0;
            return Add(0, t);
        }
        // An empty stretch at the end (the DOTweenAnimation stand-in's idle loop).
        internal Sequence AppendInterval(float interval) { Measure(); intervals = duration + interval; Measure(); return this; }

        internal override void RenderStart() { Render(0, false); lastPos = -1; }

        internal override void Render(float pos, bool callbacks)
        {
            if (duration > 0) pos = duration * Evaluate(ease, pos / duration, overshoot);
            float prev = lastPos;
            lastPos = pos;
            if (pos >= prev)
            {
                foreach (var i in items.ToArray())
                {
                    if (!active && parent == null) return;
                    if (pos >= i.at && prev < i.at + i.tween.Span) i.tween.NestedGoto(Math.Min(pos - i.at, i.tween.Span), callbacks);
                }
            }
            else
            {
                for (int k = items.Count - 1; k >= 0; k--)
                {
                    var i = items[k];
                    if (prev > i.at && pos < i.at + i.tween.Span) i.tween.NestedGoto(Math.Max(pos - i.at, 0), callbacks);
                }
            }
        }

        internal override void Killed()
        {
            foreach (var i in items)
                if (i.tween.active) { i.tween.active = false; i.tween.Killed(); Call(i.tween.onKill); }
        }
    }

    // Runs every live top-level tween once a frame, on the frame loop's tween step.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                FrameLoop.OnTweenStep += Step;
                FrameLoop.OnReset += () => tweens.Clear();
            }
            tweens.Add(t);
            return t;
        }
        internal static void Remove(Tween t) => tweens.Remove(t);
        internal static List<Tween> All => tweens;

        static void Step()
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.isPlaying && t.parent == null) t.Advance(Time.deltaTime);
        }
    }
}
