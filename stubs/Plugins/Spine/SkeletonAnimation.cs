// Stands in for spine-unity's SkeletonAnimation component (global namespace, as in the old runtime): plays animations by time, draws nothing.
using System.Runtime.CompilerServices;
using Spine;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour, IScreenText
{
    /// <summary>The skeleton shown; Reset rebuilds from it.</summary>
    public SkeletonDataAsset skeletonDataAsset;
    /// <summary>Animation started on track 0 when the state is built.</summary>
    [SerializeField] string m_animationName;
    public bool loop;
    public float timeScale = 1;
    /// <summary>Extra Spine events as "animation:event" (raised half way through that animation).</summary>
    [SerializeField] string[] m_events;

    // Built lazily and kept outside the fields, so a cloned component never shares the original's state.
    class Parts { public Skeleton skeleton; public AnimationState state; }
    static readonly ConditionalWeakTable<SkeletonAnimation, Parts> s_parts = new ConditionalWeakTable<SkeletonAnimation, Parts>();

    public Skeleton skeleton { get { return Get().skeleton; } }
    public AnimationState state { get { return Get().state; } }

    /// <summary>The animation playing on track 0, or null.</summary>
    public string AnimationName
    {
        get
        {
            TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.animation.Name;
        }
    }

    public string ScreenText { get { return state.ToString(); } }

    /// <summary>Rebuilds the skeleton and the animation state (dropping their event handlers).</summary>
    public void Reset()
    {
        var parts = new Parts { skeleton = new Skeleton(), state = new AnimationState(new AnimationStateData()) };
        if (m_events != null)
            parts.state.Data.events.AddRange(m_events);
        s_parts.AddOrUpdate(this, parts);
        if (!string.IsNullOrEmpty(m_animationName))
            parts.state.SetAnimation(0, m_animationName, loop);
    }

    Parts Get()
    {
        Parts parts;
        if (!s_parts.TryGetValue(this, out parts))
        {
            Reset();
            s_parts.TryGetValue(this, out parts);
        }
        return parts;
    }

    void Awake()
    {
        Get();
    }

    void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
