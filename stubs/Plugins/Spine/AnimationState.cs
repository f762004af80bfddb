// Stands in for the Spine runtime's AnimationState, TrackEntry, Animation, Event and their data: animations are played by time only.
using System.Collections.Generic;
using System.Text;

namespace Spine
{
    public class Animation
    {
        /// <summary>Length of every animation: no skeleton data is loaded, so each one lasts one second.</summary>
        public const float DefaultDuration = 1f;

        public string Name { get; private set; }
        public float duration = DefaultDuration;

        public Animation(string name) { Name = name; }
    }

    public class EventData
    {
        public string name;
        public string Name { get { return name; } }

        public EventData(string name) { this.name = name; }
    }

    public class Event
    {
        public EventData Data { get; private set; }

        public Event(EventData data) { Data = data; }
    }

    public class TrackEntry
    {
        public Animation animation;
        public Animation Animation { get { return animation; } }
        public bool Loop { get { return loop; } }

        internal bool loop;
        internal float time, delay;
        internal TrackEntry next;

        public override string ToString() { return animation.Name; }
    }

    /// <summary>The skeleton's shared data: the events each animation raises.</summary>
    public class AnimationStateData
    {
        // "animation:event" pairs; every animation also raises an event of its own name half way.
        internal readonly List<string> events = new List<string>();

        // Cross-fading is not modelled: nothing is drawn.
        public void SetMix(string fromName, string toName, float duration) { }

        internal IEnumerable<string> EventsOf(string animation)
        {
            yield return animation;
            foreach (string pair in events)
            {
                int i = pair.IndexOf(':');
                if (i > 0 && pair.Substring(0, i) == animation)
                    yield return pair.Substring(i + 1);
            }
        }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        public AnimationStateData Data { get; private set; }
        public float TimeScale = 1;

        readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { animation = new Animation(animationName), loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues after the last entry of the track; a delay of 0 or less counts from that entry's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { animation = new Animation(animationName), loop = loop };
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
                last = last.next;
            entry.delay = delay <= 0 ? delay + last.animation.duration : delay;
            last.next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_tracks.Count; i++)
                ClearTrack(i);
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry entry = trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;
            if (entry == null)
                return;
            if (End != null) End(this, trackIndex);
            if (m_tracks[trackIndex] == entry)
                m_tracks[trackIndex] = null;
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_tracks.Count <= trackIndex)
                m_tracks.Add(null);
            if (m_tracks[trackIndex] != null && End != null) End(this, trackIndex);
            m_tracks[trackIndex] = entry;
        }

        /// <summary>
        /// Advances every track: half way through each pass the animation's events fire, at the end
        /// of each pass Complete fires, then the queued entry starts, or a finished one-shot entry
        /// with nothing queued is cleared (End).
        /// </summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry entry = m_tracks[i];
                if (entry == null)
                    continue;
                float last = entry.time, duration = entry.animation.duration;
                entry.time += delta;

                if (Passes(entry, entry.time, duration * 0.5f) > Passes(entry, last, duration * 0.5f))
                {
                    foreach (string name in Data.EventsOf(entry.animation.Name))
                    {
                        if (Event != null) Event(this, i, new Event(new EventData(name)));
                        if (m_tracks[i] != entry) break;
                    }
                }
                if (m_tracks[i] != entry)
                    continue;

                if (Passes(entry, entry.time, duration) > Passes(entry, last, duration))
                {
                    if (Complete != null) Complete(this, i, (int)(entry.time / duration));
                    if (m_tracks[i] != entry)
                        continue;
                }

                if (entry.next != null)
                {
                    if (entry.time >= entry.next.delay)
                        SetCurrent(i, entry.next);
                }
                else if (!entry.loop && entry.time >= duration)
                {
                    ClearTrack(i);
                }
            }
        }

        // How many times the entry has passed the point 'at' of its animation by time t.
        static int Passes(TrackEntry entry, float t, float at)
        {
            if (t < at) return 0;
            return entry.loop ? (int)((t - at) / entry.animation.duration) + 1 : 1;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (TrackEntry entry in m_tracks)
            {
                if (entry == null) continue;
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(entry.ToString());
            }
            return sb.ToString();
        }
    }
}
