// Stands in for Unity's message dispatch: calls Awake, Update, SendMessage targets... by name on a component's class or its bases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, PropertyInfo> s_enabled = new Dictionary<Type, PropertyInfo>();
        static readonly Dictionary<Type, MethodInfo[]> s_frame = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] s_frameNames = { "Start", "FixedUpdate", "Update", "LateUpdate" };

        // Scene components whose class has Start, FixedUpdate, Update or LateUpdate, in the order they were added.
        internal static readonly List<Component> s_framed = new List<Component>();

        internal static void Register(Component c)
        {
            foreach (MethodInfo m in FrameMessages(c.GetType()))
                if (m != null) { s_framed.Add(c); return; }
        }

        // A bound call of FixedUpdate (1), Update (2) or LateUpdate (3) on the component, made once; null if it has none.
        internal static Action FrameCall(Component c, int message)
        {
            MethodInfo m = FrameMessages(c.GetType())[message];
            if (m == null) return null;
            if (c.m_frameCalls == null) c.m_frameCalls = new Action[4];
            return c.m_frameCalls[message] ??= m.ReturnType == typeof(void) ? (Action)m.CreateDelegate(typeof(Action), c) : () => Call(c, m, NoArgs);
        }

        // Call's argument for a method known to take none.
        internal static readonly object NoArgs = new object();

        // The messages the loop sends every frame, looked up once per type.
        internal static MethodInfo[] FrameMessages(Type type)
        {
            MethodInfo[] r;
            if (!s_frame.TryGetValue(type, out r))
                s_frame[type] = r = Array.ConvertAll(s_frameNames, n => Find(type, n, 0));
            return r;
        }

        // The method called `name` on the type or its bases, taking `args` (0 or 1) parameters if there is one, else the other count.
        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            MethodInfo other = null;
            for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args) { found = m; break; }
                    if (n <= 1 && other == null) other = m;
                }
            return s_methods[key] = found ?? other;
        }

        // Calls the message if the component has it; exceptions are logged and counted. True if a method was found.
        internal static bool Send(Component c, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = Find(c.GetType(), name, hasArg ? 1 : 0);
            if (m == null) return false;
            Call(c, m, arg);
            return true;
        }

        internal static void Call(Component c, MethodInfo m, object arg)
        {
            object result;
            try { result = m.Invoke(c, arg == NoArgs ? null : m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { EngineLoop.Caught(e.InnerException); return; }
            catch (ArgumentException e) { EngineLoop.Caught(e); return; }
            // A message written as a coroutine (IEnumerator Start...) runs as one.
            if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
        }

        // Behaviours by `enabled`; other components (renderers...) by their own public bool `enabled` if they have one.
        internal static bool IsEnabled(Component c)
        {
            if (c is Behaviour b) return b.enabled;
            Type t = c.GetType();
            PropertyInfo p;
            if (!s_enabled.TryGetValue(t, out p))
            {
                p = t.GetProperty("enabled", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType != typeof(bool)) p = null;
                s_enabled[t] = p;
            }
            return p == null || (bool)p.GetValue(c);
        }

        // First activation in hierarchy: Awake once, then OnEnable when enabled; then the active children.
        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed || !go.activeInHierarchy) continue;
                Activate(c);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf && go.activeInHierarchy) ActivateTree(child.m_gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Send(c, "Awake");
                if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed || !c.m_awoken) continue;
                if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
                if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) DeactivateTree(child.m_gameObject);
        }
    }
}
