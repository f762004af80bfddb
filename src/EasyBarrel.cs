/*
 * Swings a barrel back and forth about its z axis. It turns m_rotateAngle degrees one way at
 * m_rotateSpeed degrees per second, holds for kWaittingTimeToChangeRotateDirection seconds, then
 * turns back. With the defaults, each 180 degree sweep takes 1 s and is followed by a 0.25 s
 * pause.
 */
using UnityEngine;

public class EasyBarrel : Barrel 
{
	public enum eRotateDirection 
	{
		kClockwise,
		kCounterClockwise,
	}

	private eRotateDirection m_curRotateDirection = eRotateDirection.kClockwise;
	public float m_rotateAngle = 180.0f;
	public float m_rotateSpeed = 180.0f;
	/// <summary>
	/// Degrees turned in the current sweep; it is reset to 0 at the end of each sweep.
	/// </summary>
	public float m_curRotateAngle = 0.0f;

	public float kWaittingTimeToChangeRotateDirection = 0.25f;
	private float m_curWaittingTimeToChangeRotateDirection = 0.0f;
	private bool m_needToChangeRotateDirection = false;

	public void SetRotateDirection(eRotateDirection direction)
	{
		m_curRotateDirection = direction;
	}

	protected override void OnUpdate()
	{ 
		base.OnUpdate();
	
		// While m_isMovingWithinCharacter is set and IsLoaded returns false, the swing freezes,
		// keeping the sweep angle and pause timer where they are.
		if (m_isMovingWithinCharacter && !IsLoaded())
		{
			return;
		}
		
		this.UpdateRotating();

	}

	void UpdateRotating()
	{
		if (m_curRotateDirection == eRotateDirection.kClockwise)
		{
			if(!m_needToChangeRotateDirection)
			{
				float rotateAngle = m_rotateSpeed * Time.deltaTime;
				// A negative z rotation is the clockwise leg, and a positive one the
				// counter-clockwise leg.
				transform.Rotate(0.0f, 0.0f, -rotateAngle);
				m_curRotateAngle += rotateAngle;
				
				// The last frame can overshoot m_rotateAngle by up to one frame's step, and the
				// counter restarts at 0 without carrying the excess.
				if(m_curRotateAngle >= m_rotateAngle)
				{
					m_curRotateAngle = 0.0f;
					m_curWaittingTimeToChangeRotateDirection = kWaittingTimeToChangeRotateDirection;
					m_needToChangeRotateDirection = true;
				}
			}
			else
			{
				m_curWaittingTimeToChangeRotateDirection -= Time.deltaTime ;
				if(m_curWaittingTimeToChangeRotateDirection <= 0.0f)
				{
					m_curRotateDirection = eRotateDirection.kCounterClockwise;
					m_needToChangeRotateDirection = false;
				}
			}
		}
		else if (m_curRotateDirection == eRotateDirection.kCounterClockwise)
		{
			if(!m_needToChangeRotateDirection)
			{
				float rotateAngle = m_rotateSpeed * Time.deltaTime;
				transform.Rotate(0.0f, 0.0f, rotateAngle); 
				m_curRotateAngle += rotateAngle;
				
				if(m_curRotateAngle >= m_rotateAngle)
				{
					m_curRotateAngle = 0.0f;
					m_curWaittingTimeToChangeRotateDirection = kWaittingTimeToChangeRotateDirection;
					m_needToChangeRotateDirection = true;
				}
			}
			else
			{
				m_curWaittingTimeToChangeRotateDirection -= Time.deltaTime ;
				if(m_curWaittingTimeToChangeRotateDirection <= 0.0f)
				{
					m_curRotateDirection = eRotateDirection.kClockwise;
					m_needToChangeRotateDirection = false;
				}
			}
		}
	}
}
