// Stands in for UnityEngine.Events: UnityAction and UnityEvent (runtime listeners plus the calls a prefab wires).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A call wired in a prefab: a method, by name, on a target object, with at most one argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object arg;
        public bool hasArg;

        // The method of that name taking an argument if the call has one, else none.
        internal MethodInfo FindMethod()
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (hasArg ? 1 : 0));
                if (m != null) return m;
            }
            return null;
        }

        internal void Invoke()
        {
            if (target == null) return;
            MethodInfo m = FindMethod();
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(PersistentCall call) { m_PersistentCalls.Add(call); }

        protected void InvokePersistent()
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray()) c.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }

        // A clone gets the wired calls but not the runtime listeners, as in Unity.
        List<UnityAction> Listeners { get { return m_listeners ?? (m_listeners = new List<UnityAction>()); } }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in Listeners.ToArray()) a();
        }
    }
}
