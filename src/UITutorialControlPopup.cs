using UnityEngine;

/// <summary>
/// Tutorial popup that pauses a room to show its controls with an animation.
/// </summary>
public class UITutorialControlPopup : UITutorialPopup
{
    [SerializeField]
    private SkeletonAnimation m_animation;

    public void SetAnimation(string animationName, bool loop)
    {
        if (m_animation != null && !string.IsNullOrEmpty(animationName))
            m_animation.state.SetAnimation(0, animationName, loop);
    }
}
