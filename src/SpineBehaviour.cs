/*
 * Base component that caches the SkeletonAnimation and its Renderer in Awake for subclasses and
 * switches animations by name.
 */
using Spine;
using UnityEngine;

public class SpineBehaviour : MonoBehaviour
{    
    protected SkeletonAnimation m_skeletonAnimation;
    protected Renderer m_skeletonRenderer;

    protected string m_currentAnimation = string.Empty;

    protected virtual void Awake()
    {
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        m_skeletonRenderer = m_skeletonAnimation.GetComponent<Renderer>();
    }

    protected virtual void Start()
    {

    }

    public void SetAnimation(string anim, bool loop, float timeScale = 1.0f, int trackIndex = 0)
    {
        // Restarts the track only when the name differs, so repeated calls with the same animation
        // don't reset it; the time scale is applied either way.
        if(null != m_skeletonAnimation.state && m_currentAnimation != anim)
        {
            m_skeletonAnimation.state.ClearTrack(trackIndex);
            m_skeletonAnimation.state.SetAnimation(trackIndex, anim, loop);
            m_currentAnimation = anim;
        }
        m_skeletonAnimation.timeScale = timeScale;
    }
}
