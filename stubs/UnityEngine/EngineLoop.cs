// Not Unity: the stand-in engine's frame loop (the core part of EngineLoop), driven by the start and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// The cap is fixed here at a third of a second, which matches the default of Unity's
        /// Time.maximumDeltaTime, but Unity lets that setting be changed while this constant cannot
        /// be.
        /// </summary>
        const float MaximumDeltaTime = 1f / 3f;

        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_timedDestroys = new List<KeyValuePair<Object, float>>();
        static bool s_inFrame, s_quitRequested, s_physicsBound;
        static Action<float> s_physicsStep;

        public static bool HasQuit { get; private set; }

        // Other parts of the stand-in clear their own state here.
        internal static event Action OnReset;

        // Exceptions thrown by game messages: logged; the frame goes on.
        internal static void Caught(Exception e)
        {
            if (e == null) return;
            Debug.LogException(e);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0) s_timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            else if (!s_destroyQueue.Exists(o => ReferenceEquals(o, obj))) s_destroyQueue.Add(obj);
        }

        internal static void RequestQuit()
        {
            s_quitRequested = true;
            if (!s_inFrame) Quit();
        }

        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void SetTouch(bool pressed, Vector2 position) { Input.SetTouch(pressed, position); }

        public static void RunFor(float seconds, float dt = FrameTime)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames && !HasQuit; i++) Frame(dt);
        }

        // One frame: time, input, fixed steps (FixedUpdate, physics), Start, Update, Invoke, coroutines,
        // LateUpdate, end-of-frame coroutines, destroys.
        public static void Frame(float dt)
        {
            if (HasQuit) return;
            if (s_inFrame) throw new InvalidOperationException("EngineLoop.Frame called inside a frame");
            s_inFrame = true;
            try
            {
                Time.s_frameCount++;
                Time.s_unscaledDeltaTime = dt;
                Time.s_unscaledTime += dt;
                Time.s_deltaTime = Math.Min(dt, MaximumDeltaTime) * Time.timeScale;
                Time.s_time += Time.s_deltaTime;
                Input.NewFrame();
                StartPending();
                float step = Time.fixedDeltaTime;
                while (step > 0 && Time.s_fixedTime + step <= Time.s_time + 1e-5f)
                {
                    Time.s_fixedTime += step;
                    Time.s_inFixedStep = true;
                    try
                    {
                        Broadcast(1);
                        PhysicsStep(step);
                        Collider.Step();
                        Scheduler.Resume(Coroutine.Wait.Fixed);
                    }
                    finally { Time.s_inFixedStep = false; }
                }
                StartPending();
                Broadcast(2);
                Scheduler.RunInvokes();
                Scheduler.Resume(Coroutine.Wait.Frame);
                Broadcast(3);
                Scheduler.Resume(Coroutine.Wait.EndOfFrame);
                ProcessDestroys();
            }
            finally { s_inFrame = false; EndReleaseOverUI(); }
            if (s_quitRequested) Quit();
        }

        // Physics2D.Step(float), written by the physics part, found once by name.
        static void PhysicsStep(float dt)
        {
            if (!s_physicsBound)
            {
                s_physicsBound = true;
                MethodInfo m = typeof(EngineLoop).Assembly.GetType("UnityEngine.Physics2D")?.GetMethod("Step", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(float) }, null);
                if (m != null) s_physicsStep = (Action<float>)m.CreateDelegate(typeof(Action<float>));
            }
            if (s_physicsStep == null) return;
            try { s_physicsStep(dt); }
            catch (Exception e) { Caught(e); }
        }

        // Start, once, for enabled components of active objects that have not had it.
        static void StartPending()
        {
            List<Component> list = Messages.s_framed;
            for (int i = 0, n = list.Count; i < n; i++)
            {
                Component c = list[i];
                GameObject go = c.m_gameObject;
                if (c.m_started || !c.m_awoken || c.m_destroyed || go.m_isAsset || !go.activeInHierarchy || !Messages.IsEnabled(c)) continue;
                c.m_started = true;
                MethodInfo m = Messages.FrameMessages(c.GetType())[0];
                if (m != null) Messages.Call(c, m, Messages.NoArgs);
            }
        }

        // FixedUpdate (1), Update (2) or LateUpdate (3) to started, enabled components of active objects.
        static void Broadcast(int message)
        {
            List<Component> list = Messages.s_framed;
            for (int i = 0, n = list.Count; i < n; i++)
            {
                Component c = list[i];
                if (!c.m_started || c.m_destroyed) continue;
                Action call = Messages.FrameCall(c, message);
                if (call == null || !c.m_gameObject.activeInHierarchy || !Messages.IsEnabled(c)) continue;
                try { call(); }
                catch (Exception e) { Caught(e); }
            }
        }

        static void ProcessDestroys()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
                if (s_timedDestroys[i].Value <= Time.time)
                {
                    QueueDestroy(s_timedDestroys[i].Key, 0);
                    s_timedDestroys.RemoveAt(i);
                }
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                if (!o.m_destroyed) o.DestroyNow();
            }
            Messages.s_framed.RemoveAll(c => c.m_destroyed);
        }

        // Sends OnApplicationPause to the active objects; the phone saves PlayerPrefs when the app goes to the background.
        public static void ApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused, true);
            if (paused) PlayerPrefs.Save();
        }

        // Quits as the app does: OnApplicationQuit, then every object is destroyed and PlayerPrefs are saved.
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            s_quitRequested = false;
            SendToAll("OnApplicationQuit", null, false);
            DestroyAll();
            PlayerPrefs.Save();
        }

        static void SendToAll(string message, object arg, bool hasArg)
        {
            foreach (GameObject go in GameObject.SceneObjects())
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && c.m_awoken && go.activeInHierarchy) Messages.Send(c, message, arg, hasArg);
        }

        static void DestroyAll()
        {
            foreach (GameObject go in GameObject.SceneObjects())
                if (!go.m_destroyed && (object)go.transform.m_parent == null) go.DestroyNow();
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
        }

        // A fresh engine for the next test: the scene is destroyed (with its messages), time, input, the scheduler
        // and the log are cleared, and PlayerPrefs are read from the file again at next use.
        public static void Reset()
        {
            bool inFrame = s_inFrame;
            s_inFrame = true;
            try { DestroyAll(); }
            finally { s_inFrame = inFrame; }
            GameObject.ClearScene();
            Messages.s_framed.Clear();
            Scheduler.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Forget();
            OnReset?.Invoke();
            s_releaseOverUI = false;
            s_quitRequested = false;
            HasQuit = false;
        }

        // The screen: every active object showing something, by path, with the ScreenText of its enabled components.
        public static void Show(TextWriter output)
        {
            output.WriteLine("-- screen at " + Time.s_time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "s --");
            foreach (GameObject go in GameObject.SceneObjects())
                if ((object)go.transform.m_parent == null) ShowTree(go, go.name, output);
        }

        static void ShowTree(GameObject go, string path, TextWriter output)
        {
            if (go.m_destroyed || !go.m_activeSelf) return;
            var line = new StringBuilder();
            foreach (Component c in go.m_components)
            {
                if (!(c is IScreenText s) || c.m_destroyed || !Messages.IsEnabled(c)) continue;
                string text;
                try { text = s.ScreenText; } catch (Exception e) { text = "<" + e.GetType().Name + ">"; }
                if (string.IsNullOrEmpty(text)) continue;
                line.Append("  [").Append(c.GetType().Name).Append("] ").Append(text.Replace("\r", "").Replace("\n", " / "));
            }
            if (line.Length > 0) output.WriteLine(path + line);
            foreach (Transform t in go.transform.m_children.ToArray()) ShowTree(t.m_gameObject, path + "/" + t.m_gameObject.name, output);
        }
    }
}
