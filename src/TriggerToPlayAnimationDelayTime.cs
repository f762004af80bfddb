/*
 * Plays one named Animator state once, after a random delay drawn from m_timeDelay when Start
 * runs.
 */
using UnityEngine;

public class TriggerToPlayAnimationDelayTime : MonoBehaviour
{
    [SerializeField] Animator m_animator;
    [SerializeField] MinMax m_timeDelay;
    [SerializeField] string m_animationName;

    /// <summary>
    /// Affects the delay only if called before Start, because Start reads m_timeDelay just once.
    /// </summary>
    public void SetDelayTime( MinMax delayTime )
    {
        m_timeDelay = delayTime;
    }

    void Start()
    {
        if ( m_animator == null )
        {
            m_animator = GetComponent<Animator>();
        }
        // Invoke looks the method up by name, so renaming Triggering would stop it from running.
        Invoke( "Triggering", m_timeDelay.RandomBetween() );
    }

    void Triggering()
    {
        if ( m_animator && m_animationName != null )
        {
            m_animator.applyRootMotion = false;
            m_animator.Play( m_animationName );
        }
    }
}
