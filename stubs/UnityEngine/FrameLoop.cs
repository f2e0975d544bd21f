// Stand-in for the Unity player's frame loop: the host and the tests call FrameLoop.RunFrame to run one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static FrameSynchronizationContext context = new FrameSynchronizationContext();

        /// <summary>Length of one frame in seconds; Time advances by this much each RunFrame.</summary>
        public static float FrameStep = 1f / 60f;
        /// <summary>Set by the host's start: frames then come at their real rate, as a player's do, so that the game's clock keeps to the wall clock.
        /// RunFrame first waits for the frame's due time, a FrameStep of real time after the last frame's; frames behind it run without waiting,
        /// so the game's clock catches up, but by at most a third of a second (Unity's longest frame). Off, frames run as fast as they can.</summary>
        public static bool RealRate;
        static readonly System.Diagnostics.Stopwatch realClock = System.Diagnostics.Stopwatch.StartNew();
        static TimeSpan frameDue;
        /// <summary>Per-frame work of other stand-ins (tweens): runs after coroutines and invokes, before LateUpdate.</summary>
        public static event Action OnTweenStep;
        /// <summary>Raised by Reset so other stand-ins can drop their own state.</summary>
        public static event Action OnReset;
        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>True once the quit has been carried out (OnApplicationQuit sent, PlayerPrefs saved).</summary>
        public static bool HasQuit { get; private set; }

        // An object may be made on another thread (a worker queuing work for the main thread makes the dispatcher that runs it):
        // the lists are locked, so that a frame's copy of them never holds one half added.
        internal static void Register(GameObject go) { lock (gameObjects) gameObjects.Add(go); }
        internal static void Register(Component c) { if (c is MonoBehaviour mb) lock (behaviours) behaviours.Add(mb); }
        internal static void Unregister(GameObject go) { lock (gameObjects) gameObjects.Remove(go); }
        internal static void Unregister(Component c) { if (c is MonoBehaviour mb) lock (behaviours) behaviours.Remove(mb); }
        internal static GameObject[] AllGameObjects() { lock (gameObjects) return gameObjects.ToArray(); }
        static MonoBehaviour[] Behaviours() { lock (behaviours) return behaviours.ToArray(); }
        internal static void QueueDestroy(Object obj, float at) => destroyQueue.Add((obj, at));

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            if (c.Step(false)) coroutines.Add(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines) if (ReferenceEquals(c.owner, owner) && (which == null || which(c))) c.stopped = true;
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            if (MonoBehaviour.FindMethod(owner.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add((owner, method, Time.time + delay, rate));
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method) => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => ReferenceEquals(i.owner, owner) && i.method == method);

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Runs one frame: Time advances by FrameStep, then the keys pressed since the last frame, scene loads, Start, FixedUpdate (each fixedDeltaTime passed), Update,
        /// work posted to the main thread's synchronization context, coroutines, invokes, OnTweenStep, LateUpdate, destroys,
        /// end-of-frame coroutines, and the quit if Application.Quit was called. The frame runs with that context as the thread's current one.</summary>
        public static void RunFrame()
        {
            if (HasQuit) return;
            if (RealRate)
            {
                // Sleeps the whole milliseconds left to the frame's due time, then yields for the part of one left.
                for (TimeSpan left; (left = frameDue - realClock.Elapsed) > TimeSpan.Zero; )
                    if (left.TotalMilliseconds >= 1) Thread.Sleep((int)left.TotalMilliseconds); else Thread.Yield();
                var longest = realClock.Elapsed - TimeSpan.FromSeconds(1f / 3);
                frameDue = (frameDue > longest ? frameDue : longest) + TimeSpan.FromSeconds(FrameStep);
            }
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { Frame(); }
            finally { SynchronizationContext.SetSynchronizationContext(outer); }
        }

        static void Frame()
        {
            Time.BeginFrame(FrameStep);
            Input.ReadKeys();
            SceneManagement.SceneManager.ProcessPending();
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && Live(b)) { b.started = true; b.Send("Start"); }
            for (; Time.fixedTime + Time.fixedDeltaTime <= Time.time; Time.fixedTime += Time.fixedDeltaTime)
                foreach (var b in Behaviours())
                    if (b.started && Live(b)) b.Send("FixedUpdate");
            foreach (var b in Behaviours())
                if (b.started && Live(b)) b.Send("Update");
            foreach (var (callback, state) in context.Take()) Guard(() => callback(state));

            foreach (var c in coroutines.ToArray())
                if (c.lastFrame != Time.frameCount && !c.Finished) c.Step(false);
            coroutines.RemoveAll(c => c.Finished);

            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.owner.destroyed) continue;
                if (i.rate > 0) invokes.Add((i.owner, i.method, i.at + i.rate, i.rate));
                i.owner.Send(i.method);
            }

            if (OnTweenStep != null) Guard(OnTweenStep);

            foreach (var b in Behaviours())
                if (b.started && Live(b)) b.Send("LateUpdate");
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); Object.DestroyImmediate(d.obj); }

            foreach (var c in coroutines.ToArray())
                if (c.WaitsForEndOfFrame && !c.Finished) c.Step(true);
            coroutines.RemoveAll(c => c.Finished);

            if (QuitRequested) DoQuit();
        }

        /// <summary>Runs frames until the game quits, the condition holds, or maxFrames have run; answers the frames run.</summary>
        public static int Run(int maxFrames, Func<bool> until = null)
        {
            int n = 0;
            while (n < maxFrames && !HasQuit && (until == null || !until())) { RunFrame(); n++; }
            return n;
        }

        /// <summary>Makes the frame loop's main-thread context the calling thread's own between frames too, as Unity's main thread always has it:
        /// a BackgroundWorker started or an await begun by game code that the caller runs between frames then completes in a frame, on this thread.
        /// (A test calls it from its body: a context set before, in its constructor, the test framework wraps and waits on.)</summary>
        public static void MakeMainThread() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Runs the work on the frame thread in a frame to come, as a native plug-in's callback comes to the player.</summary>
        internal static void Post(Action work) => context.Post(_ => work(), null);

        /// <summary>Waits, for at most the time given, until every web request sent so far has been answered or has failed; answers
        /// whether they all have. A server on this machine closes only after this: closing one while it reads a request can take the process down.</summary>
        public static bool WaitForWebRequests(TimeSpan timeout) => Task.WaitAll(Networking.UnityWebRequest.Pending(), timeout);

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the player does when the app goes to or comes back from the background.</summary>
        public static void SendPause(bool paused) { foreach (var b in Behaviours()) if (Live(b)) b.Send("OnApplicationPause", paused); }

        static void DoQuit()
        {
            foreach (var b in Behaviours()) if (Live(b)) b.Send("OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }

        /// <summary>Destroys every object as an unloaded scene does (OnDisable, OnDestroy), drops every coroutine, invoke, posted work and scene, and resets Time, Random, the log filter, the PlayerPrefs cache and the quit state (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in AllGameObjects()) if (!go.destroyed && go.transform.parent == null) Guard(() => Object.DestroyImmediate(go));
            foreach (var go in AllGameObjects()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            lock (gameObjects) gameObjects.Clear();
            lock (behaviours) behaviours.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            bool mainThread = SynchronizationContext.Current == context;
            context = new FrameSynchronizationContext();   // work an earlier test's threads post later is dropped with the old one
            if (mainThread) SynchronizationContext.SetSynchronizationContext(context);
            QuitRequested = HasQuit = false;
            Time.Reset();
            Random.InitState(0);
            Debug.unityLogger.filterLogType = LogType.Log;
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.Reset();
            OnReset?.Invoke();
        }
    }
}
