// Stands in for UnityEngine.AndroidJavaClass/AndroidJavaObject (calls into Android Java plugins): each call is logged and returns default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")");
            // An object result stands for the Java object returned, so calls on it are logged too.
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_className);
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
