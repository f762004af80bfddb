// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimationClip and AnimationEvent:
// the current state and its time; clip events are sent as messages when the state's time passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
    }

    public class AnimationClip : Object
    {
        // A placeholder clip (loaded without a file) lasts one second.
        public float length { get; internal set; } = 1f;
        internal bool m_loop;
        AnimationEvent[] m_events = new AnimationEvent[0];

        internal AnimationClip() { }

        public AnimationEvent[] events
        {
            get => (AnimationEvent[])m_events.Clone();
            set => m_events = value != null ? (AnimationEvent[])value.Clone() : new AnimationEvent[0];
        }

        public void AddEvent(AnimationEvent evt)
        {
            var l = new List<AnimationEvent>(m_events) { evt };
            l.Sort((a, b) => a.time.CompareTo(b.time));
            m_events = l.ToArray();
        }

        internal AnimationEvent[] RawEvents => m_events;
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_clips = new AnimationClip[0];

        RuntimeAnimatorController() { }
        internal RuntimeAnimatorController(string name) { this.name = name; }

        public AnimationClip[] animationClips => m_clips;
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => m_name == name;
    }

    public class Animator : Behaviour
    {
        // Prefab authoring, since clips have no files here: the controller's clips (the first is the entry state), e.g.
        // "m_clips": [ { "name": "Roulette", "length": 3, "events": [ { "time": 2.9, "functionName": "OnHit" } ] } ]
        // (an event's "stringParameter" is passed to its function).
        [Serializable]
        class ClipSpec
        {
            public string name = "";
            public float length = 1f;
            public bool loop;
            public AnimationEvent[] events = new AnimationEvent[0];
        }

        [SerializeField] ClipSpec[] m_clips = new ClipSpec[0];
        [SerializeField] RuntimeAnimatorController m_controller;
        public float speed = 1f;
        public bool applyRootMotion;

        [NonSerialized] string m_state;
        [NonSerialized] float m_time;
        [NonSerialized] bool m_fromTrigger;
        [NonSerialized] Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (m_controller == null && m_clips.Length > 0)
                {
                    m_controller = new RuntimeAnimatorController(name);
                    m_controller.m_clips = Array.ConvertAll(m_clips, s =>
                    {
                        var c = new AnimationClip { name = s.name, length = s.length, m_loop = s.loop };
                        c.events = s.events;
                        return c;
                    });
                }
                return m_controller;
            }
        }

        AnimationClip[] Clips => runtimeAnimatorController != null ? m_controller.m_clips : new AnimationClip[0];
        string EntryState => Clips.Length > 0 ? Clips[0].name : "";
        string State => m_state ?? EntryState;

        AnimationClip ClipOf(string state)
        {
            foreach (AnimationClip c in Clips) if (c != null && c.name == state) return c;
            return null;
        }

        // A state without a clip lasts one second.
        float LengthOf(string state) { AnimationClip c = ClipOf(state); return c != null && c.length > 0f ? c.length : 1f; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        // Without a normalized time the state goes on from its current time if it is already playing, else from its start.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!float.IsNegativeInfinity(normalizedTime)) m_time = normalizedTime * LengthOf(stateName);
            else if (stateName != State) m_time = 0f;
            m_state = stateName;
            m_fromTrigger = false;
        }

        // Hash 0 is the current state.
        public void Play(int stateNameHash) { Play(State); }

        // The controller's transition graph is not here: a trigger goes to the state of the same name, which returns
        // to the entry state when its clip ends.
        public void SetTrigger(string name)
        {
            m_state = name;
            m_time = 0f;
            m_fromTrigger = true;
        }

        public void SetBool(string name, bool value) { m_bools[name] = value; }
        public bool GetBool(string name) => m_bools.TryGetValue(name, out bool v) && v;

        // Back to the entry state at its start.
        public void Rebind() { m_state = null; m_time = 0f; m_fromTrigger = false; }

        // As in Unity, an animator that is disabled goes back to its entry state, so it plays again when re-enabled.
        void OnDisable() { Rebind(); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = LengthOf(State);
            return new AnimatorStateInfo { m_name = State, normalizedTime = m_time / len };
        }

        // Sent by the engine each frame while enabled and active: the state advances by scaled time.
        void Update()
        {
            float dt = Time.deltaTime * speed;
            if (dt <= 0f) return;
            string state = State;
            AnimationClip clip = ClipOf(state);
            float len = LengthOf(state), from = m_time, to = m_time + dt;
            bool loop = clip != null && clip.m_loop;
            if (!loop && from >= len) return;
            if (!loop) to = Mathf.Min(to, len);
            m_time = loop ? to % len : to;
            if (clip != null)
            {
                // Events in (from, to], also across the loop's wrap; one at time 0 fires when the state starts.
                foreach (AnimationEvent e in clip.RawEvents)
                {
                    float t = e.time;
                    bool hit = (t > from || (from == 0f && t == 0f)) && t <= to;
                    if (!hit && loop) for (float k = len; k <= to && !hit; k += len) hit = t + k > from && t + k <= to;
                    if (hit && !string.IsNullOrEmpty(e.functionName))
                        gameObject.SendMessage(e.functionName, string.IsNullOrEmpty(e.stringParameter) ? null : e.stringParameter, SendMessageOptions.DontRequireReceiver);
                    if (State != state) return;
                }
            }
            if (!loop && m_time >= len && m_fromTrigger) Rebind();
        }
    }
}
