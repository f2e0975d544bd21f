// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: no Java here; each call is logged and answers the type's default,
// except that a Java object asked for (the player's currentActivity, a call's result) is a stand-in object whose calls are logged in turn.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Log("new", args); }
        AndroidJavaObject(string className) { this.className = className; }
        T Answer<T>(string what, object[] args)
        {
            Log(what, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + what) : default;
        }
        void Log(string what, object[] args) => Debug.Log("[AndroidJava] " + className + "." + what + "(" + string.Join(", ", args ?? new object[0]) + ")");
        public void Call(string methodName, params object[] args) => Log(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public T Get<T>(string fieldName) => Answer<T>(fieldName, null);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, null);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
