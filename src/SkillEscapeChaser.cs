/*
 * Gives the host a limited number of speed bursts. Each Sprint call while charges remain uses one
 * charge and makes Update push the host for m_holdTime at m_maxSpeedRatio times its max speed. A
 * call with no charges left destroys this component. The skill counts as effective only for the
 * chase room.
 */
using UnityEngine;
public class SkillEscapeChaser : SkillBase
{
	private bool m_canSprint = false;
	private float m_timer = 0.0f;
	
	public int m_count = 2;
	public float m_holdTime = 0.1f;
	public float m_maxSpeedRatio = 2.0f;
	
	private CharacterBase m_host;
	void Update()
	{
		if(m_canSprint)
		{
			m_timer -= Time.deltaTime;
			// The frame on which the timer runs out still applies one last sprint.
			if(m_timer<0.0f)
			{
				m_canSprint = false;
			}
			if(m_host!=null)
			{
				// For example, a max speed of 10 with a ratio of 2 sprints at 20.
				m_host.Sprint(m_host.m_maxSpeed*m_maxSpeedRatio);
			}
		}
	}
	
	public void Sprint()
	{		
		if (m_count > 0) {
			m_canSprint = true;
			m_timer = m_holdTime;
			if (m_host == null) {
				m_host = GetComponent<CharacterBase> ();
			}
			--m_count;
		}
		else {
			Destroy(this);
		}
	}
	public bool CanEscape()
	{
		if (m_count > 0) {
			return true;
		}
		return false;
	}

	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if (roomType == RoomManager.RoomType.CHASE_ROOM) {
			return true;
		}
		return false;
	}
}
