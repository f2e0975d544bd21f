// Stand-in for UnityEngine's coroutine and yield instruction types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, done;
        internal int lastFrame = -1;
        internal object waitingOn;
        internal float waitUntil;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName; stack.Push(routine); Root = routine;
        }
        internal IEnumerator Root { get; }
        internal bool Finished => done || stopped || owner == null;

        // Runs the routine until it yields something to wait for; false once it has ended.
        internal bool Step(bool endOfFrame)
        {
            lastFrame = Time.frameCount;
            while (true)
            {
                if (Finished) return false;
                if (!Ready(endOfFrame)) return true;
                waitingOn = null;
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); done = true; return false; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return false; }
                    continue;
                }
                var y = top.Current;
                switch (y)
                {
                    case null: waitingOn = FrameWait; return true;
                    case WaitForSeconds w: waitingOn = w; waitUntil = Time.time + w.seconds; return true;
                    case IEnumerator e: stack.Push(e); continue;
                    case Coroutine c: waitingOn = c; continue;
                    case AsyncOperation op: waitingOn = op; continue;
                    case WaitForEndOfFrame eof: waitingOn = eof; return true;
                    default: waitingOn = FrameWait; return true;
                }
            }
        }
        static readonly object FrameWait = new object();

        bool Ready(bool endOfFrame)
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.Finished;
                case AsyncOperation op: return op.isDone;
                default: return !endOfFrame;
            }
        }
        internal bool WaitsForEndOfFrame => waitingOn is WaitForEndOfFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        /// <summary>
        /// The end time is fixed when the object is made, so setting waitTime later does not change
        /// the wait, and an instance yielded a second time does not wait again; Unity starts timing
        /// at the first keepWaiting check from waitTime and resets after the wait ends, so an
        /// instance can be reused.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A plain AsyncOperation is always done here; Unity's reports whether its operation has
        /// actually finished.
        /// </summary>
        public virtual bool isDone => true;
    }
}
