/*
 * Animates one audience figure: after a random short delay it loops a randomly chosen happy or
 * surprised animation. While its position is outside the main camera's view, its Spine animation
 * is turned off. State changes go through a coroutine so that many figures started together fall
 * out of step.
 */
using UnityEngine;
using Spine;

public class CircusAudience : MonoBehaviour
{
    public enum eState
    {
        kIdle,
        kHappy,
        kSurprised
    }

    private eState m_curState = eState.kIdle;

    private SkeletonAnimation m_skeletonAnimation;

    /// <summary>
    /// Delay range in seconds for state changes; SetAnimationOffset can replace it before a state
    /// is requested.
    /// </summary>
    private MinMax m_animationOffset = new MinMax(0f, .5f);

    private string[] kHappyAnimations = new string[] { "happy", "happy2" };

    private string[] kSruprisedAnimations = new string[] { "surprised", "surprised2" };

    private string m_currentAnimation = string.Empty;

    private bool m_isVisible = true;

    void Awake()
    {
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        AsyncSetState(eState.kHappy);
    }

    /// <summary>
    /// Viewport coordinates outside 0 to 1 on either axis count as off screen; the component is
    /// only toggled when visibility changes.
    /// </summary>
    void CheckVisible()
    {
        Vector3 camPos = Camera.main.WorldToViewportPoint(transform.position);
        if (camPos.x < 0.0f || camPos.x > 1.0f || camPos.y < 0.0f || camPos.y > 1.0f)
        {
            if (m_isVisible && m_skeletonAnimation != null)
            {
                m_isVisible = false;
                m_skeletonAnimation.enabled = false;
            }
        }
        else if (!m_isVisible && m_skeletonAnimation != null)
        {
            m_isVisible = true;
            m_skeletonAnimation.enabled = true;
        }
    }

    void Update()
    {
        CheckVisible();
        if (!m_isVisible)
        {
            return;
        }

    }

    void SetAnimation(string anim, bool loop, float timeScale = 1.0f)
    {
        if (m_skeletonAnimation == null)
        {
            return;
        }

        if (m_currentAnimation != anim)
        {
            m_skeletonAnimation.state.SetAnimation(0, anim, loop);
            m_currentAnimation = anim;
        }

        m_skeletonAnimation.timeScale = timeScale;
    }

    public void SetAnimationOffset(MinMax offset)
    {
        m_animationOffset = offset;
    }


    public void AsyncSetState(eState state)
    {
        StartCoroutine(InnerAsyncSetState(state));
    }

    /// <summary>
    /// A delay of zero or less is raised to 0.01 seconds. kIdle has no case, so asking for it only
    /// changes m_curState and leaves the current animation playing.
    /// </summary>
    System.Collections.IEnumerator InnerAsyncSetState(eState state)
    {
        if (m_curState == state)
        {
            yield return null;
        }

        float offset = m_animationOffset.RandomBetween();
        if(offset <= 0)
        {
            offset = 0.01f;
        }
        yield return new WaitForSeconds( offset );

        m_curState = state;

        switch (m_curState)
        {
            case eState.kHappy:
                {
                    // The integer Random.Range excludes its upper bound, so either of the two
                    // names can be chosen.
                    int index = Random.Range(0, kHappyAnimations.Length);
                    SetAnimation(kHappyAnimations[index], true);
                }
                break;
            case eState.kSurprised:
                {
                    int index = Random.Range(0, kSruprisedAnimations.Length);
                    SetAnimation(kSruprisedAnimations[index], true);
                }
                break;
        }

    }
}
