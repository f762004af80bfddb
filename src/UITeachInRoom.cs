using UnityEngine;

/// <summary>
/// Tutorial popup after dying in a room not yet passed: the scientist message for that room plus
/// an animation showing how the room is played.
/// </summary>
public class UITeachInRoom : UIScientistBottomMessage
{
    [SerializeField]
    private SkeletonAnimation m_teachAnim;

    public void SetTeachAnim(string animationName)
    {
        if (m_teachAnim == null)
            return;

        m_teachAnim.gameObject.SetActive(!string.IsNullOrEmpty(animationName));
        if (!string.IsNullOrEmpty(animationName))
            m_teachAnim.state.SetAnimation(0, animationName, true);
    }
}
