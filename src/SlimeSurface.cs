/*
 * Plays a particle effect under the character's feet while it touches this surface. Start creates
 * the effect under this object and stops it. A collision from a flapping or swimming character
 * starts it, Update keeps it at the character's foot position, and leaving contact or Reset stops
 * it.
 */
using UnityEngine;


public class SlimeSurface : MonoBehaviour, Resettable
{

    [SerializeField] private GameObject m_vfxPrefab;
    private ParticleSystem m_vfx;
    private CharacterBase m_character;

    public void Reset()
    {
        m_character = null;
        if( m_vfx )
        {
            m_vfx.Stop(true);
        }
    }

    void Start()
    {
        GameObject vfxInst = GameObject.Instantiate( m_vfxPrefab ) as GameObject;
        if( vfxInst )
        {
            vfxInst.transform.SetParentE( transform );
            m_vfx = vfxInst.GetComponent< ParticleSystem >();
            if( m_vfx )
            {
                m_vfx.Stop(true);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll) 
    {
        if( coll == null ) return;
        // Any contact replaces m_character, and one without a CharacterBase sets it to null; the
        // character is recorded even when the effect does not start.
        m_character = coll.gameObject.GetComponentInParent<CharacterBase>();
        if( m_character )
        {
            CharacterBase.eCharacterState state = m_character.GetState();
            if(state == CharacterBase.eCharacterState.STATE_FLAPPING ||
               state == CharacterBase.eCharacterState.STATE_SWIMMING)
            {
                m_vfx.Play(true);
            }
        }
    }

    void OnCollisionExit2D(Collision2D coll) 
    {
        if( coll == null ) return;
        CharacterBase character = coll.gameObject.GetComponentInParent<CharacterBase>();
        // Only the exit of the recorded character stops the effect.
        if( character && character.Equals( m_character ) )
        {
            m_vfx.Stop(true);
            m_character = null;
        }
    }

    void Update()
    {
        if( m_character && m_vfx )
        {
            m_vfx.transform.position = new Vector3( m_character.GetFootDownPosition().x, m_character.GetFootDownPosition().y );
        }
    }
}
