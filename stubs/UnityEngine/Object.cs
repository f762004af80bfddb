// Stands in for UnityEngine.Object: name, instance id, Unity's null check for destroyed objects, Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId;
        internal int m_instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
        string m_name = "";
        internal bool m_destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        public int GetInstanceID() { return m_instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : false; }

        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // The object goes at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        internal virtual void DestroyNow() { m_destroyed = true; }

        // There is one scene, never unloaded.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Found(type)) return o;
            return null;
        }

        // Objects of the scene that are active in hierarchy (assets and inactive objects are not found).
        static IEnumerable<Object> Found(Type type)
        {
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
