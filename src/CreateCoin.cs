/*
 * While active, fires a random number of coins from the attached Launcher at random intervals.
 * TakeEffect starts it and, on first use, copies its limits from the current character's
 * SkillCreateCoin. LoseEffect stops it.
 */
using UnityEngine;

[RequireComponent(typeof(Launcher))]
public class CreateCoin : MonoBehaviour 
{
	public Vector2		m_direction	= Vector2.right;
	public int			m_minCoinNum	= 1;
	public int			m_maxCoinNum	= 5;
	public float		m_minInterval	= 1f;
	public float		m_maxInterval	= 3f;

	protected float		m_timer;
	protected bool		m_isEffective;
	protected Launcher	m_launcher;

	private void Init()
	{
		CharacterBase kCharacter = Helper.GetGameController().GetCharacter();
		if ( kCharacter != null )
		{
			SkillCreateCoin kSkill = kCharacter.GetComponent<SkillCreateCoin>();
			if ( kSkill != null )
			{
				m_minCoinNum	= kSkill.m_minCoinNum;
				m_maxCoinNum	= kSkill.m_maxCoinNum;
				m_minInterval	= kSkill.m_minInterval;
				m_maxInterval	= kSkill.m_maxInterval;
			}
		}
	}

	// Update is called once per frame
	void Update() {

		if (m_isEffective) {

			// m_timer starts at zero, so the first volley fires on the first active frame.
			m_timer -= Time.deltaTime;

			if (m_timer < 0) {

				m_timer = Random.Range(m_minInterval, m_maxInterval);

				// The integer Random.Range excludes its max, hence the +1: with 1 and 5 the count
				// runs from 1 to 5 inclusive.
				int count = Random.Range(m_minCoinNum, m_maxCoinNum + 1);

				// Coins are aimed at a point offset from this object by m_direction.
				m_launcher.Shoot((Vector2)transform.position + m_direction, count);
			}
		}
	}

	public void TakeEffect() {
		
		// Only the first call copies the character's skill settings; every call switches the
		// launcher on again, as LoseEffect switches it off.
		if (m_launcher == null)
		{
			Init();
			m_launcher	= GetComponent<Launcher>();
		}
		if ( m_launcher != null )
		{
			m_launcher.SetON();
		}
		m_isEffective = true;
	}

	public void LoseEffect() {

		if (m_isEffective) {

			m_isEffective = false;

			if ( m_launcher != null )
			{
				m_launcher.SetOFF();
			}
		}
	}

	public bool IsEffective() {
	
		return m_isEffective;
	}
}
