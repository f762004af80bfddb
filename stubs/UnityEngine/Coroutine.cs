// Stands in for Unity's coroutine and Invoke scheduler: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate and AsyncOperation. A coroutine may also yield any object with a public bool `isDone` property
// (WWW, ResourceRequest...): it waits until that is true.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Loads here finish at once, so an operation is done when made.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Done }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly string m_name;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal Wait m_wait;
        internal int m_frame;
        internal float m_resumeAt;
        internal object m_waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string name)
        {
            m_owner = owner;
            m_root = root;
            m_name = name;
            m_stack.Push(root);
        }
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
        static readonly Dictionary<Type, PropertyInfo> s_isDone = new Dictionary<Type, PropertyInfo>();

        class PendingInvoke { public MonoBehaviour owner; public string method; public float due, rate; public bool cancelled; }

        internal static void Reset()
        {
            s_coroutines.Clear();
            s_invokes.Clear();
        }

        // Runs the coroutine at once up to its first yield.
        internal static void Start(Coroutine co)
        {
            s_coroutines.Add(co);
            Step(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Finish(co); EngineLoop.Caught(e); return; }
                if (co.m_done) return;
                if (!moved) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_frame = Time.frameCount;
                co.m_waitOn = null;
                if (y is WaitForSeconds w) { co.m_wait = Coroutine.Wait.Seconds; co.m_resumeAt = Time.time + w.m_seconds; }
                else if (y is WaitForEndOfFrame) co.m_wait = Coroutine.Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) co.m_wait = Coroutine.Wait.Fixed;
                else if (y is Coroutine || (y != null && IsDoneProperty(y.GetType()) != null)) { co.m_wait = Coroutine.Wait.Done; co.m_waitOn = y; }
                else co.m_wait = Coroutine.Wait.Frame;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_stack.Clear();
            s_coroutines.Remove(co);
        }

        static PropertyInfo IsDoneProperty(Type t)
        {
            PropertyInfo p;
            if (!s_isDone.TryGetValue(t, out p))
            {
                p = t.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType != typeof(bool)) p = null;
                s_isDone[t] = p;
            }
            return p;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case Coroutine.Wait.Frame: return Time.frameCount > co.m_frame;
                case Coroutine.Wait.Seconds: return Time.frameCount > co.m_frame && Time.time >= co.m_resumeAt;
                case Coroutine.Wait.Done:
                    if (co.m_waitOn is Coroutine c) return c.m_done;
                    return (bool)IsDoneProperty(co.m_waitOn.GetType()).GetValue(co.m_waitOn);
                default: return false;
            }
        }

        // Resumes the coroutines waiting for the given point of the frame; each at most once per call.
        internal static void Resume(Coroutine.Wait point)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                MonoBehaviour o = co.m_owner;
                if (o.m_destroyed || !o.m_gameObject.activeInHierarchy) { Finish(co); continue; }
                bool go = point == Coroutine.Wait.Frame ? co.m_wait != Coroutine.Wait.EndOfFrame && co.m_wait != Coroutine.Wait.Fixed && Ready(co) : co.m_wait == point;
                if (go) Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_owner == (object)owner && match(co)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            if (Messages.Find(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_invokes.Add(new PendingInvoke { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (PendingInvoke p in s_invokes)
                if (p.owner == (object)owner && (method == null || p.method == method)) p.cancelled = true;
            s_invokes.RemoveAll(p => p.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Exists(p => !p.cancelled && p.owner == (object)owner && p.method == method);
        }

        // Calls the Invoke/InvokeRepeating calls that are due (game time).
        internal static void RunInvokes()
        {
            foreach (PendingInvoke p in s_invokes.ToArray())
            {
                if (p.cancelled || Time.time < p.due) continue;
                if (p.owner.m_destroyed) { p.cancelled = true; continue; }
                if (p.rate < 0) p.cancelled = true;
                else p.due += Math.Max(p.rate, 0.0001f);
                Messages.Send(p.owner, p.method);
            }
            s_invokes.RemoveAll(p => p.cancelled);
        }
    }
}
