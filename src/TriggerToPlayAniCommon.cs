/*
 * Plays the Animator state mapped to the contact's tag and latches the inherited m_isTriggered, so
 * it plays once. For the Player with the sign-board drop animation, it also notifies the enclosing
 * RoomBase. Start fills in the Animator and the room when they were not assigned in the inspector.
 */
using UnityEngine;

/// <summary>
/// Script to trigger to play animation in animator.
/// </summary>
public class TriggerToPlayAniCommon : Trigger {
    private const string ANI_NAME_SIGN_BOARD_DROP_TUTORIAL = "SignBoardDrop";
    [SerializeField] Animator m_animator;
    [SerializeField] private SkeletonAnimationsTags m_tagAndAnimationName;

    RoomBase m_roomBase;

    /// <summary>
    /// Exposes the base class Reset to other objects.
    /// </summary>
    public void ResetTrigger()
    {
        Reset();
    }

    void Start()
    {
        if ( m_animator == null )
        {
            m_animator = GetComponent<Animator>();
        }

        if ( m_roomBase == null )
        {
            // Searches up the hierarchy, so the room that owns this object receives OnTrigger.
            m_roomBase = transform.GetComponentInParent<RoomBase>(); 
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Triggering(other.gameObject);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        Triggering(other.gameObject);
    }

    void Triggering(GameObject target)
    {
        // Once latched, all later contacts are ignored.
        if ( m_isTriggered ) return;

        if ( m_animator )
        {
            string aniName = m_tagAndAnimationName.GetNameBaseTargetTag( target.tag );
            // Null means this tag has no entry. The latch is then left unset, so an unmapped
            // contact does not use up the trigger.
            if ( aniName != null )
            {
                // Turns root motion off so playing the state does not move this object's
                // transform.
                m_animator.applyRootMotion = false;
                m_animator.Play( aniName );
                m_isTriggered = true;

                if ( target.CompareTag("Player") )
                {
                    // 處理 新手教學 第一幕 掉出 提示板
                    if ( aniName.Equals(ANI_NAME_SIGN_BOARD_DROP_TUTORIAL) 
                        && m_roomBase )
                    {
                        // Passes its own GameObject so the room can tell which object fired.
                        m_roomBase.OnTrigger( this.gameObject );
                    }
                }
            }
        }

    }
}
