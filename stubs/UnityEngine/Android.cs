// Stand-in for the engine's Android Java bridge (AndroidJavaObject, AndroidJavaClass): the bridge is not on
// this machine, so creating a Java object or class throws AndroidJavaException, as the engine does off Android.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject(string className) { throw new AndroidJavaException("No Android bridge on this machine: " + className); }

        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
