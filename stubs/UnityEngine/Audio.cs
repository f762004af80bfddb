// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixerGroup: sound state without output (the screen print names what plays).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A placeholder clip (loaded without a file) lasts one second.
        public float length { get; internal set; } = 1f;

        AudioClip() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // Playback time runs on unscaled game time; a clip that does not loop stops after its length (divided by the pitch).
    public class AudioSource : Behaviour, IScreenText
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool playOnAwake = true;
        public int priority = 128;
        public bool ignoreListenerVolume;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool m_playing;
        [NonSerialized] bool m_paused;
        [NonSerialized] float m_startedAt;   // unscaled time at which playback time was 0
        [NonSerialized] float m_pausedAt;    // playback seconds when paused

        float Rate => Mathf.Abs(pitch) > 1e-4f ? Mathf.Abs(pitch) : 1e-4f;
        float Elapsed => (m_paused ? m_pausedAt : Time.unscaledTime - m_startedAt) * Rate;
        bool Ended => m_playing && !loop && (clip == null || Elapsed >= clip.length);

        public bool isPlaying => m_playing && !m_paused && !Ended;

        public float time
        {
            get
            {
                if (!m_playing || Ended || clip == null) return 0f;
                float t = Elapsed;
                return loop && clip.length > 0f ? t % clip.length : t;
            }
            set
            {
                if (m_paused) m_pausedAt = value / Rate;
                else m_startedAt = Time.unscaledTime - value / Rate;
            }
        }

        // Sent by the engine when the source becomes enabled and active, or stops being so.
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        public void Play()
        {
            m_playing = clip != null;
            m_paused = false;
            m_startedAt = Time.unscaledTime;
        }

        public void Stop() { m_playing = false; m_paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            m_pausedAt = Time.unscaledTime - m_startedAt;
            m_paused = true;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_startedAt = Time.unscaledTime - m_pausedAt;
            m_paused = false;
        }

        [NonSerialized] AudioClip m_oneShot;
        [NonSerialized] float m_oneShotAt;

        // The screen print names the clip while it plays (else a one-shot while it lasts), and says so when it is not heard
        // (its volume or the listener's is 0).
        public string ScreenText
        {
            get
            {
                AudioClip c = isPlaying ? clip : m_oneShot != null && Time.unscaledTime - m_oneShotAt < m_oneShot.length ? m_oneShot : null;
                return c != null ? c.name + (volume * (ignoreListenerVolume ? 1f : AudioListener.volume) > 0f ? "" : " (muted)") : null;
            }
        }

        // A one-shot plays over the current sound and changes none of the source's state.
        public void PlayOneShot(AudioClip clip) { m_oneShot = clip; m_oneShotAt = Time.unscaledTime; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        AudioMixerGroup() { }
    }
}
