using UnityEngine;

/// <summary>
/// Control hint inside a room (tap or hold), shown the first time the room is reached until the
/// player has done the move once.
/// </summary>
public class UIRoomTeacher : MonoBehaviour
{
    private const string ANIM_SHOW = "Show";
    private const string ANIM_CLICK = "Click";
    private const string ANIM_HOLD = "Hold";

    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private Animator m_anim;

    private bool m_isTeaching;

    void Awake()
    {
        Reset();
    }

    public void Show()
    {
        m_isTeaching = true;
        SetVisible(true);
        Play(ANIM_SHOW);
    }

    /// <summary>
    /// The player pressed: the hint answers with the press, and stays until the press ends.
    /// </summary>
    public void BeginClick()
    {
        if (m_isTeaching)
            Play(ANIM_CLICK);
    }

    public void BeginHold()
    {
        if (m_isTeaching)
            Play(ANIM_HOLD);
    }

    /// <summary>
    /// The move was done: the hint goes away for the rest of the room.
    /// </summary>
    public void EndTeach()
    {
        if (!m_isTeaching)
            return;

        m_isTeaching = false;
        SetVisible(false);
    }

    public void Reset()
    {
        m_isTeaching = false;
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        if (m_root != null)
            m_root.SetActive(visible);
    }

    private void Play(string state)
    {
        if (m_anim != null && m_anim.gameObject.activeInHierarchy)
            m_anim.Play(state);
    }
}
