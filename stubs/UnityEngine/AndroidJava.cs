// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: no Java here; each call is logged and answers the type's default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Log("new", args); }
        void Log(string what, object[] args) => Debug.Log("[AndroidJava] " + className + "." + what + "(" + string.Join(", ", args ?? new object[0]) + ")");
        public void Call(string methodName, params object[] args) => Log(methodName, args);
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return default; }
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return default; }
        public T Get<T>(string fieldName) { Log(fieldName, null); return default; }
        public T GetStatic<T>(string fieldName) { Log(fieldName, null); return default; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
