/*
 * Plays one named Spine animation a single time, when the GameController's character first comes
 * within m_distance of this object; Reset returns the skeleton to its setup pose and lets the
 * animation fire again.
 */
using UnityEngine;

public class AniPlayerBaseDistance : MonoBehaviour, Resettable
{
    [SerializeField]
    float m_distance = 0f;
    [SerializeField]
    string m_animationName;

    SkeletonAnimation m_skeletonAnimation;
    bool m_isPlayed = false;

    public void Reset()
    {
        m_isPlayed = false;
        // The setup pose clears whatever pose an earlier playback left on the skeleton.
        if (m_skeletonAnimation)
            m_skeletonAnimation.skeleton.SetToSetupPose();
    }

    private void Start()
    {
        if (m_skeletonAnimation == null)
        {
            m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        }
        m_isPlayed = false;
    }

    void Update()
    {
        if (m_isPlayed)
            return;
        if (null == SingletonBehaviour<GameController>.Instance())
            return;

        var chr = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (chr)
        {
            var n = Vector3.Distance(chr.transform.position, transform.position);
            // The comparison is strictly less-than, so with m_distance at 0 the animation never
            // starts, because a distance is never below zero.
            if (n < m_distance)
            {
                m_skeletonAnimation.state.SetAnimation(0, m_animationName, false);
                m_isPlayed = true;
            }
        }
    }
}
