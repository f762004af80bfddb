// Stands in for UnityEngine.MonoBehaviour: the game's scripts, with coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator e;
            try { e = (IEnumerator)m.Invoke(this, args); }
            catch (TargetInvocationException ex) { EngineLoop.Caught(ex.InnerException); return null; }
            return StartRoutine(e, methodName);
        }

        Coroutine StartRoutine(IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_gameObject.m_isAsset || m_destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (m_gameObject != null ? m_gameObject.name : "") + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, name);
            Scheduler.Start(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, c => c.m_root == routine); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, c => c == routine); }
        // As in Unity, a name stops only the coroutines started by that name.
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.m_name == methodName); }
        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Scheduler.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
    }
}
