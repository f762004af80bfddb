/*
 * Runs the queen bee's animation flow. After Idle is called, it waits until the character's height
 * relative to the queen reaches m_warningY, then plays a one-shot warning animation. When that
 * animation completes, the queen starts flying by turning on the Moving2D above it. Friend mode,
 * set by FriendEffect, swaps every step to a friend variant and suppresses the idle animation.
 * BeeSettings calls Idle and Dashing and forwards facing changes, while Bee forwards the friend
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeeQueen : MonoBehaviour
{
    private enum aniType
    {
        IDLE,
        WARNING,
        FLYING,
        DASH,
        FRIEND,
        DANCES,
        WARNING_FRIEND,
        FLY_FRIEND,
        DASH_FRIEND
    }

    /// <summary>
    /// The marker appears within 12 units and is hidden only within 8 units once a skeleton is
    /// visible.
    /// </summary>
    private const float DISTANCE_TO_SHOW_WARNING = 12f;
    private const float DISTANCE_TO_HIDE_WARNING = 8f;
    /// <summary>
    /// Index 0 is the right-facing name and index 1 the left-facing one. FLY_FRIEND reuses the
    /// FRIEND names with looping on, so switching between those two keeps the running loop.
    /// </summary>
    private static readonly Dictionary<aniType, List<string>> ANI_NAMES = new Dictionary<aniType, List<string>>
    {
        { aniType.IDLE, new List<string> { "bee_queen_idle",             "bee_queen_left_idle" } },
        { aniType.WARNING, new List<string> { "bee_queen_warning",          "bee_queen_left_warning" } },
        { aniType.FLYING, new List<string> { "bee_queen_flying",           "bee_queen_left_flying" } },
        { aniType.DASH, new List<string> { "bee_queen_dashing",           "bee_queen_left_dashing" } },
        { aniType.DANCES, new List<string> { "bee_queen_dancingright",     "bee_queen_left_dancingleft" } },
        { aniType.FRIEND, new List<string> { "bee_queen_happyright",       "bee_queen_left_happyleft" } },
        { aniType.WARNING_FRIEND, new List<string> { "bee_queen_warning_dancingright",   "bee_queen_left_warning_dancingleft" } },
        { aniType.FLY_FRIEND, new List<string> { "bee_queen_happyright",       "bee_queen_left_happyleft" } },
        { aniType.DASH_FRIEND, new List<string> { "bee_queen_dashing_dancingright", "bee_queen_left_dashing_dancingleft" } }
    };

    [SerializeField]
    private SkeletonAnimation m_artLeft;

    [SerializeField]
    private SkeletonAnimation m_artRight;

    [SerializeField]
    private float m_warningY = 0.0f;

    private CharacterBase m_character;

    [SerializeField]
    private GameObject m_warning;

    private aniType m_currentAnimation;
    /// <summary>
    /// Once set it stays true, and each later warning, fly or dash uses the friend variant.
    /// </summary>
    private bool m_isFriend = false;
    /// <summary>
    /// Starts outside every enum value, so the switch in Update does nothing until Idle sets IDLE.
    /// </summary>
    private aniType m_state = (aniType)(-1);

    public void FriendEffect()
    {
        m_isFriend = true;
        PlayAnimation(aniType.FRIEND);
    }

    public void FriendDances()
    {
        PlayAnimation(aniType.DANCES);
    }

    private void PlayAnimation(aniType animation)
    {
        if (!animation.Equals(m_currentAnimation))
            m_currentAnimation = animation;
        SkeletonAnimation ani = null;
        var aniName = string.Empty;
        if (m_artLeft && m_artLeft.gameObject.activeInHierarchy)
        {
            ani = m_artLeft;
            aniName = ANI_NAMES[m_currentAnimation][1];
        }
        if (m_artRight && m_artRight.gameObject.activeInHierarchy)
        {
            ani = m_artRight;
            aniName = ANI_NAMES[m_currentAnimation][0];
        }
        if (ani != null && !string.IsNullOrEmpty(aniName))
        {
            if (ani.state == null) return;
            var currentTrackEntry = ani.state.GetCurrent(0);
            if (currentTrackEntry != null)
            {
                // Warning animations play once and all others loop. A running entry is replaced
                // when its name or its loop flag differs, for example when an idle loop gives way
                // to the non-looping warning.
                var loop = (m_currentAnimation != aniType.WARNING && m_currentAnimation != aniType.WARNING_FRIEND);
                if (!currentTrackEntry.animation.Name.Equals(aniName) ||
                    currentTrackEntry.Loop != loop)
                {
                    ani.state.SetAnimation(0, aniName, loop);
                    if (m_currentAnimation == aniType.WARNING || m_currentAnimation == aniType.WARNING_FRIEND)
                    {
                        // The completion handler is added only when a warning actually starts, and
                        // it removes itself on the next Complete.
                        ani.state.Complete += SpineEventAniComplete;
                    }
                }
            }
        }
    }

    public void Idle()
    {
        m_state = aniType.IDLE;
        // In friend mode the state still becomes IDLE, so the warning check runs, but the idle
        // animation is skipped.
        if (!m_isFriend)
            PlayAnimation(aniType.IDLE);
    }

    private void Update()
    {
        if (m_character == null)
        {
            m_character = GameController.Instance().GetCharacter();
        }
        else
        {
            switch (m_state)
            {
                case aniType.IDLE:
                    {
                        // Example: queen y 10, character y 8.5 and m_warningY 2 give 1.5, which is
                        // at most 2, so the warning starts. With the default of 0, the character
                        // must reach the queen's height.
                        var offsetY = transform.position.y - m_character.transform.position.y;
                        if (offsetY <= m_warningY)
                        {
                            // Leaving IDLE makes this a one-time check.
                            m_state = aniType.WARNING;
                            WarningBegin();
                        }
                        break;
                    }
            }
        }
        
        // Same marker rule as Bee; the marker is pinned 20 pixels below the top of the screen at
        // the queen's x while she is off screen.
        if (m_warning != null)
        {
            if (!m_warning.activeSelf)
            {
                if (Vector3.Distance(Camera.main.transform.position, gameObject.transform.position) < DISTANCE_TO_SHOW_WARNING)
                {
                    if (gameObject.transform.position.y > Camera.main.transform.position.y
                        && !m_artLeft.gameObject.GetComponent<Renderer>().isVisible
                        && !m_artRight.gameObject.GetComponent<Renderer>().isVisible)
                    {
                        m_warning.SetActive(true);
                    }
                }
            }
            else
            {
                if (m_artLeft.gameObject.GetComponent<Renderer>().isVisible
                    || m_artRight.gameObject.GetComponent<Renderer>().isVisible)
                {
                    if (Vector3.Distance(Camera.main.transform.position,  gameObject.transform.position) < DISTANCE_TO_HIDE_WARNING)
                    {
                        m_warning.SetActive(false);
                    }
                }
                else
                {
                    var pointBottomCamera = Camera.main.ScreenToWorldPoint(
                            new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight - 20, 0));
                    var pointWarning = new Vector3(gameObject.transform.position.x, pointBottomCamera.y, 0);
                    m_warning.transform.position = pointWarning;
                }
            }
        }
    }

    private void WarningBegin()
    {
        PlayAnimation(m_isFriend ? aniType.WARNING_FRIEND : aniType.WARNING);
    }

    private void Fly()
    {
        PlayAnimation(m_isFriend ? aniType.FLY_FRIEND : aniType.FLYING);
        // Turns on the nearest Moving2D on this object or its parents, if any.
        var moving = GetComponentInParent<Moving2D>();
        if (moving)
        {
            moving.IsMoving = true;
        }
    }


    public void Dashing()
    {
        // A dancing queen keeps dancing instead of dashing.
        if (m_currentAnimation == aniType.DANCES) return;
        PlayAnimation(m_isFriend ? aniType.DASH_FRIEND : aniType.DASH);
    }

    private void SpineEventAniComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Unsubscribes first so the handler runs once per subscription.
        state.Complete -= SpineEventAniComplete;
        // Fly runs only when the state's ToString text equals one of the four warning animation
        // names.
        if (state.ToString().Equals(ANI_NAMES[aniType.WARNING][0]) ||
            state.ToString().Equals(ANI_NAMES[aniType.WARNING][1]) ||
            state.ToString().Equals(ANI_NAMES[aniType.WARNING_FRIEND][0]) ||
            state.ToString().Equals(ANI_NAMES[aniType.WARNING_FRIEND][1]))
        {
            Fly();
        }
    }

    public void OnChangeDirection(bool isFaceLeft)
    {
        if (m_artLeft)
        {
            m_artLeft.gameObject.SetActive(isFaceLeft);
        }
        if (m_artRight)
        {
            m_artRight.gameObject.SetActive(!isFaceLeft);
        }
        // The newly shown skeleton keeps its own track state, so the current animation is replayed
        // on it.
        PlayAnimation(m_currentAnimation);
    }
}
