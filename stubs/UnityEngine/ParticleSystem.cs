// Stand-in for UnityEngine.ParticleSystem: no particles, only the playing state; a system that does not loop stops after its delay and duration.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float startDelay;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public float emissionRate = 10f;
        public bool enableEmission = true;

        [NonSerialized] bool m_playing;
        [NonSerialized] float m_startedAt;   // game time at which the system started

        public bool isPlaying => m_playing && (loop || Time.time - m_startedAt < startDelay + duration);

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        // Sent by the engine when the system's object first becomes active.
        void Awake() { if (playOnAwake) Play(false); }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
                if (!p.isPlaying) { p.m_startedAt = Time.time; p.m_playing = true; }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_playing = false;
        }
    }
}
