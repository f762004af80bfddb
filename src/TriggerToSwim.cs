/*
 * Puts the player into water. On entry it calls DropInWater with this object's y and the dive
 * multiplier and shows the room's teacher. While the player stays without being in the swimming
 * state, it repeats DropInWater each time 0.5 s of stay time builds up. Dead or uncontrolled
 * characters are skipped in both cases.
 */
using UnityEngine;

public class TriggerToSwim : MonoBehaviour {

    [SerializeField] float m_diveMultiplier = 1;

    /// <summary>
    /// Set on entry. Stay logic runs only after an entry has recorded a character.
    /// </summary>
    protected CharacterBase m_player = null;
    /// <summary>
    /// Accumulates only while the player stays without swimming. It resets to 0 at each retry, not
    /// when swimming resumes.
    /// </summary>
    protected float m_stayTimer = 0;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject.CompareTag("Player"))
        {
            CharacterBase character = collider.gameObject.GetComponentInParent<CharacterBase>();
            if (character)
            {
                // Stored before the dead and control check, so a later stay can still retry once
                // the character is controllable.
                m_player = character;
                if ( m_player.IsDead() || m_player.IsNotControl() )
                {
                    return;
                }

                character.DropInWater( gameObject.transform.position.y, m_diveMultiplier );

                RoomBase room = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as RoomBase;
                if (room)
                {
                    room.ShowTeacher();
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player") && m_player)
        {
            if ( m_player.IsDead() || m_player.IsNotControl() )
            {
                return;
            }
            if (m_player.GetState() != CharacterBase.eCharacterState.STATE_SWIMMING)
            {
                m_stayTimer += Time.deltaTime;
                // At 60 frames per second (deltaTime ≈ 0.0167), about 30 non-swimming frames reach
                // 0.5 and trigger another DropInWater.
                if(m_stayTimer >= 0.5f)
                {
                    m_stayTimer = 0;
                    m_player.DropInWater( gameObject.transform.position.y, m_diveMultiplier );
                }
            }

        }
    }

}
