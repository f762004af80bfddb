// Stands in for UnityEngine.GameObject: name, tag, layer, active state, components, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Scene objects in creation order (assets are taken out by MarkAsAsset).
        static readonly List<GameObject> s_scene = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        Transform m_transform;
        string m_tag = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform { m_gameObject = this, m_awoken = true };
            m_components.Add(m_transform);
            s_scene.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal static GameObject[] SceneObjects() { return s_scene.ToArray(); }
        internal static void ClearScene() { s_scene.Clear(); }

        // Marks this prefab object and its children as an asset: no messages, not found by Find.
        internal void MarkAsAsset()
        {
            m_isAsset = true;
            s_scene.Remove(this);
            foreach (Transform t in m_transform.m_children) t.m_gameObject.MarkAsAsset();
        }

        public Transform transform { get { return m_transform; } }
        internal void ReplaceTransform(Transform t) { m_components[m_components.IndexOf(m_transform)] = t; m_transform = t; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken here, and null becomes "Untagged", whereas Unity throws for a tag
        /// that is not defined in its tag manager.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_tag == tag; }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (m_isAsset || was == activeInHierarchy) return;
            if (value) Messages.ActivateTree(this);
            else Messages.DeactivateTree(this);
        }

        public Component AddComponent(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: invalid type " + type); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_transform)) return m_transform;
                return m_transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_isAsset) Messages.Register(c);
            if (!m_isAsset && activeInHierarchy) Messages.Activate(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return Collect(type, false, 0).ToArray(); }
        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, 0)); }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> l = Collect(type, false, 1);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Collect(typeof(T), includeInactive, 1)); }

        public T GetComponentInParent<T>()
        {
            List<Component> l = Collect(typeof(T), false, -1);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }
        public T[] GetComponentsInParent<T>() { return Cast<T>(Collect(typeof(T), false, -1)); }

        // direction 0: this object; 1: this and its children depth first; -1: this and its parents.
        List<Component> Collect(Type type, bool includeInactive, int direction)
        {
            var list = new List<Component>();
            if (direction == 0) { foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c); }
            else if (direction > 0) CollectChildren(this, type, includeInactive, list);
            else
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (includeInactive || t.m_gameObject.activeInHierarchy)
                        foreach (Component c in t.m_gameObject.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }

        static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform t in go.m_transform.m_children) CollectChildren(t.m_gameObject, type, includeInactive, list);
        }

        static T[] Cast<T>(List<Component> l)
        {
            var a = new T[l.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i];
            return a;
        }

        // Finds an active scene object by name, or by path ("A/B/C"; a leading '/' means from a root object).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in s_scene)
            {
                if (go.m_destroyed || go.name != parts[0] || (rooted && go.m_transform.m_parent != null) || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.m_transform.Find(parts[1]);
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws.
            return s_scene.FindAll(go => !go.m_destroyed && go.m_tag == tag && go.activeInHierarchy).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= Deliver(t.m_gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        // Calls the method on every component of an active object (enabled or not). True if any had it.
        static bool Deliver(GameObject go, string methodName, object value)
        {
            if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
                if (!c.m_destroyed && Messages.Send(c, methodName, value, true)) any = true;
            return any;
        }

        // Destroy(gameObject): OnDisable and OnDestroy down the hierarchy, then it leaves its parent and the scene.
        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (!m_isAsset && activeInHierarchy) Messages.DeactivateTree(this);
            DestroyTree();
            Transform p = m_transform.m_parent;
            if ((object)p != null) p.m_children.Remove(m_transform);
            m_transform.m_parent = null;
        }

        void DestroyTree()
        {
            foreach (Component c in m_components.ToArray())
            {
                if (c.m_awoken && !m_isAsset && !(c is Transform)) Messages.Send(c, "OnDestroy");
                if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvokes(mb, null); }
            }
            foreach (Transform t in m_transform.m_children.ToArray()) t.m_gameObject.DestroyTree();
            foreach (Component c in m_components) c.m_destroyed = true;
            m_destroyed = true;
            s_scene.Remove(this);
        }
    }
}
