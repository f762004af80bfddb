// Stands in for UnityEngine.Object.Instantiate: clones a GameObject hierarchy with its components' serialized fields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcComp != null) srcGo = srcComp.gameObject;
            if (srcGo == null)
            {
                // MemberwiseClone copies fields shallowly, so an array, list or other object
                // referenced by a field is shared between the copy and the original, whereas
                // Unity's Instantiate of such an object copies its serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            // The root stays inactive until every field is copied, so Awake/OnEnable see the copied values.
            GameObject root = CloneTree(srcGo, null, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var p in pairs)
            {
                Serialization.CopyFields(p.Key, p.Value, map);
                Behaviour sb = p.Key as Behaviour;
                if (sb != null) ((Behaviour)p.Value).enabled = sb.enabled;
                Serialization.FillNulls(p.Value);
            }

            Transform rt = root.transform, st = srcGo.transform;
            if (pose != null)
            {
                rt.position = pose.Item1;
                rt.rotation = pose.Item2;
            }
            else
            {
                // Without a parent, or with worldPositionStays, the clone stands where the original stands in the world.
                if (parent != null) rt.SetParent(parent, false);
                if (parent == null || worldPositionStays)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            if (srcGo.activeSelf) root.SetActive(true);
            return srcComp != null ? (Object)map[srcComp] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            if (parent == null) go.SetActive(false);
            else go.transform.SetParent(parent, false);
            map[src] = go;
            Transform st = src.transform;
            if (st is RectTransform && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform) Serialization.CopyFields(st, t, map);
            go.tag = src.tag;
            go.layer = src.layer;
            if (parent != null) go.SetActive(src.activeSelf);

            var claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            foreach (Component c in src.GetComponents<Component>())
            {
                if (c == null || c is Transform) continue;
                Component nc = null;
                foreach (Component e in go.GetComponents(c.GetType()))
                    if (e.GetType() == c.GetType() && !claimed.Contains(e)) { nc = e; break; }
                if (nc == null) nc = go.AddComponent(c.GetType());
                claimed.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            for (int i = 0; i < st.childCount; i++)
                CloneTree(st.GetChild(i).gameObject, t, map, pairs);
            return go;
        }
    }
}
