/*
 * Spawns effects on Spine animation events. Start subscribes to the skeleton's AnimationState and
 * OnDestroy unsubscribes. Each event plays every m_events entry whose name matches, placed at the
 * named bone, or at this object's position when no bone is named or found.
 */
using UnityEngine;

/// <summary>
/// Plays an effect at a bone of this Spine skeleton when its animation fires the named event.
/// Turning the component off (as for zipline riders) stops the effects.
/// </summary>
[RequireComponent(typeof(SkeletonAnimation))]
public class VFXBySpineEvent : MonoBehaviour
{
    [System.Serializable]
    public struct EventVFX
    {
        public string m_eventName;
        public GameObject m_vfx;
        public string m_boneName;
    }

    [SerializeField] private EventVFX[] m_events;

    private SkeletonAnimation m_skeletonAnimation;

    void Start()
    {
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        // When the state is still null at Start, nothing subscribes later, so no effect ever
        // fires.
        if (m_skeletonAnimation != null && m_skeletonAnimation.state != null)
        {
            m_skeletonAnimation.state.Event += OnSpineEvent;
        }
    }

    void OnDestroy()
    {
        if (m_skeletonAnimation != null && m_skeletonAnimation.state != null)
        {
            m_skeletonAnimation.state.Event -= OnSpineEvent;
        }
    }

    void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // The handler stays subscribed while the component is off, so this check is what silences
        // it.
        if (!enabled || m_events == null)
        {
            return;
        }
        foreach (EventVFX item in m_events)
        {
            if (item.m_eventName != e.Data.Name)
            {
                continue;
            }
            Vector3 position = transform.position;
            Spine.Bone bone = string.IsNullOrEmpty(item.m_boneName) ? null : m_skeletonAnimation.skeleton.FindBone(item.m_boneName);
            if (bone != null)
            {
                // Bone coordinates are relative to the skeleton, so TransformPoint maps them
                // through this object's transform.
                position = transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
            }
            GameObject vfx = TriggerToAddVFXR.CreateAndPlayVFX(item.m_vfx);
            if (vfx)
            {
                vfx.transform.position = position;
            }
        }
    }
}
