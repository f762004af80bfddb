/*
 * Flips the character upside down with reversed gravity; Reverse toggles the flip while the effect
 * is active. BeginActive turns it on, and EndActive flips back if the character is still reversed,
 * then turns it off.
 */
using UnityEngine;

public class ReverseGravity : MonoBehaviour 
{
	private	Transform		m_transform;
	private	Rigidbody2D		m_rigidbody2D;
	private Vector3			m_sign;
	private bool			m_isActive;
	private float			m_height;
	private CharacterBase	m_character;
	private Transform		m_prop;
	
	private void	Awake()
	{
		// The renderer height measured here is the vertical shift applied on every flip.
		m_height		= GetComponent<Renderer>().bounds.size.y;
		m_transform		= transform;
		m_rigidbody2D	= GetComponent<Rigidbody2D>();
		m_sign			= Vector3.up;
		m_isActive		= false;
		
		m_character		= GetComponent<CharacterBase>();
	}
	
	public void SetProp(Transform prop) {
		if ( m_prop == prop )
			return;
		m_prop = prop;
		if ( m_prop && m_character )
		{
			// The prop is reparented under the character, keeping its world position, and then
			// placed at the character's feet.
			m_prop.SetParentE(m_character.transform, true);
			m_prop.position = m_character.GetFootDownPosition();
		}
	}
	
	public void BeginActive()
	{
		m_isActive = true;
		
		m_character.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, "stand", true);
	}
	
	public void Reverse()
	{
        if (!m_isActive || m_character.IsDead())
            return;

		// m_sign alternates between up and down, so two flips bring the character back to its
		// first height.
		m_transform.position += m_sign * m_height;
		
		Vector2 localScale = m_transform.localScale;
		localScale.y			*= -1f;
		m_transform.localScale	= localScale;
		
		m_sign					*= -1f;

        // Vertical speed is cleared before gravity flips, so no leftover fall carries on in the
        // new direction.
        Vector2 velo = m_rigidbody2D.velocity ;
        velo.y = 0 ;
        m_rigidbody2D.velocity = velo ;
		m_rigidbody2D.gravityScale *= -1f;

        PlayerEventParam kParam = new PlayerEventParam();
        kParam.pe = RoDPlayerEvent.PE_CHAREVERSEGRAVITY;
        Singleton<PlayerEventMgr>.Instance().SendEvent(kParam);

		SingletonBehaviour<AudioManager>.Instance().Play(m_character.m_soundChangeGravity, m_transform);
	}
	
	public void EndActive()
	{
		if ( m_sign.y < 0f )//in the reverse state
		{
			Reverse();
		}
		m_isActive = false;
	}
}
