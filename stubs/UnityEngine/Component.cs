// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;

        internal virtual void SyncState(bool active) { }
        internal virtual void DestroyComponent()
        {
            destroyed = true;
            gameObject.components.Remove(this);
            FrameLoop.Unregister(this);
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (gameObject != null && !gameObject.building && !destroyed) SyncState(gameObject.activeInHierarchy);
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabledCalled, started;

        internal override void SyncState(bool active)
        {
            if (!active)
            {
                if (onEnabledCalled) { onEnabledCalled = false; Send("OnDisable"); }
                FrameLoop.StopCoroutines(this, null);
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !onEnabledCalled) { onEnabledCalled = true; Send("OnEnable"); }
            else if (!enabled && onEnabledCalled) { onEnabledCalled = false; Send("OnDisable"); }
        }

        internal override void DestroyComponent()
        {
            if (destroyed) return;
            if (onEnabledCalled) { onEnabledCalled = false; Send("OnDisable"); }
            if (awoken) Send("OnDestroy");
            FrameLoop.StopCoroutines(this, null);
            FrameLoop.CancelInvokes(this, null);
            base.DestroyComponent();
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && (mi.GetParameters().Length == 0 || mi.GetParameters().Length == 1 && mi.GetParameters()[0].ParameterType == typeof(bool))) { m = mi; break; }
            return methods[(type, name)] = m;
        }

        // Calls a message method by name, as Unity does; an exception is logged and play goes on.
        internal object Send(string name, bool arg = false)
        {
            var m = FindMethod(GetType(), name);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                if (r is IEnumerator e) return StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, this); return null; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.Start(this, routine, null);
        }
        /// <summary>
        /// Only this parameterless form exists here, while Unity also has StartCoroutine(string
        /// methodName, object value) to pass the method one argument.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            if (!gameObject.activeInHierarchy) return StartCoroutine((IEnumerator)null);
            return FrameLoop.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(IEnumerator routine) => FrameLoop.StopCoroutines(this, c => c.Root == routine);
        public void StopCoroutine(string methodName) => FrameLoop.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => FrameLoop.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => FrameLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => FrameLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => FrameLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => FrameLoop.CancelInvokes(this, methodName);
        public bool IsInvoking(string methodName) => FrameLoop.IsInvoking(this, methodName);
    }
}
