using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace commonInfra.Unity
{
    /// <summary>
    /// Runs work on the main thread: callbacks from SDK or network threads are queued and run in the next Update,
    /// coroutines are started there, and delayed (optionally repeating) calls wait on the frame loop.
    /// </summary>
    public class PSThreadDispatcher : MonoBehaviour
    {
        private static PSThreadDispatcher instance;
        private static readonly Queue<Action> pending = new Queue<Action>();

        private static void EnsureInstance()
        {
            if (instance != null) return;
            GameObject go = new GameObject("PSThreadDispatcher");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PSThreadDispatcher>();
        }

        public static void RunOnMainThread(Action action)
        {
            lock (pending) pending.Enqueue(action);
            EnsureInstance();
        }

        public static void RunOnMainThread(IEnumerator routine)
        {
            RunOnMainThread(() => instance.StartCoroutine(routine));
        }

        /// <summary>Calls action after delay seconds (real time when unscaledTime), then every repeatInterval seconds when repeat is set.</summary>
        public static void InvokeOnMainThread(Action action, float delay, float repeatInterval = 0f, bool unscaledTime = true, bool repeat = false)
        {
            RunOnMainThread(DelayedCall(action, delay, repeatInterval, unscaledTime, repeat));
        }

        private static IEnumerator DelayedCall(Action action, float delay, float repeatInterval, bool unscaledTime, bool repeat)
        {
            float wait = delay;
            do
            {
                if (unscaledTime) yield return new WaitForSecondsRealtime(wait);
                else yield return new WaitForSeconds(wait);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                wait = repeatInterval;
            } while (repeat);
        }

        private void Update()
        {
            // A dispatcher made on a worker thread may run before EnsureInstance has assigned it.
            instance = this;
            while (true)
            {
                Action action;
                lock (pending)
                {
                    if (pending.Count == 0) return;
                    action = pending.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
