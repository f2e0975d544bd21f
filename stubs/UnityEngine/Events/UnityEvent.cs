// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
        internal abstract UnityEventBase CopyFor(Func<Object, Object> remap);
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
            foreach (var l in listeners)
                if (l.Target is Object o) e.listeners.Add((TAction)Delegate.CreateDelegate(typeof(TAction), remap(o), l.Method));
                else if (l.Target == null) e.listeners.Add(l);
            return e;
        }
        protected void Raise(Action<TAction> call) { foreach (var l in listeners.ToArray()) call(l); }
    }

    [Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => Raise(a => a()); }
    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 arg0) => Raise(a => a(arg0)); }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { }
}
