// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and the calls a prefab stores.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // The calls the editor stores in a prefab (Unity's persistent calls): a method of an engine object, with the
        // arguments stored with it, or with the event's own where none are stored. Invoke makes them before the listeners
        // added at run time; RemoveAllListeners leaves them, as in Unity.
        internal readonly List<(Object target, MethodInfo method, object[] arguments)> persistent = new List<(Object, MethodInfo, object[])>();

        /// <summary>Host API, what the editor stores for a prefab's event: a call of target's method with the arguments
        /// given, or (null) with the event's own.</summary>
        public void AddPersistentListener(Object target, MethodInfo method, object[] arguments) => persistent.Add((target, method, arguments));
        // Only the stored calls, as in Unity: listeners added at run time are not counted.
        public int GetPersistentEventCount() => persistent.Count;
        public Object GetPersistentTarget(int index) => persistent[index].target;
        public string GetPersistentMethodName(int index) => persistent[index].method.Name;

        public abstract void RemoveAllListeners();
        internal abstract UnityEventBase CopyFor(Func<Object, Object> remap);

        protected void RaisePersistent(params object[] args)
        {
            foreach (var (target, method, arguments) in persistent.ToArray())
                try { method.Invoke(target, arguments ?? args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
        public override void RemoveAllListeners() => listeners.Clear();
        // For Instantiate: a listener on an engine object (what the editor wires) is carried over to that object's copy;
        // closures are runtime listeners, which Unity does not copy.
        internal override UnityEventBase CopyFor(Func<Object, Object> remap)
        {
            var e = (UnityEventBase<TAction>)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method, arguments) in persistent) e.persistent.Add((remap(target), method, arguments));
            foreach (var l in listeners)
                if (l.Target is Object o) e.listeners.Add((TAction)Delegate.CreateDelegate(typeof(TAction), remap(o), l.Method));
                else if (l.Target == null) e.listeners.Add(l);
            return e;
        }
        protected void Raise(Action<TAction> call) { foreach (var l in listeners.ToArray()) call(l); }
    }

    [Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() { RaisePersistent(); Raise(a => a()); } }
    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 arg0) { RaisePersistent(arg0); Raise(a => a(arg0)); } }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 arg0, T1 arg1) { RaisePersistent(arg0, arg1); Raise(a => a(arg0, arg1)); } }
}
