/*
 * A timed invincible sprint skill driven by a small state machine. SetGodMode starts it only if it
 * has not been used. The character then rises by a set height, sprints toward each next room's
 * position, slows near a point short of the last room's exit, and ends. CountRoom advances the
 * room counter, and OnEnterRoom and OnPassDoor freeze and restore velocity around doors. Every
 * state change goes through SetState, whose OnStateChanged applies the effects of the new state;
 * subclasses can override these hooks. Ending restores the collider, the character state, the
 * effects and the camera.
 */
using UnityEngine;

public class GodModeBase : SkillBase {

	public enum eState
	{
		STATE_RISE,
		STATE_SPRINT,
		STATE_SLOW,
		/// <summary>
		/// STATE_END also serves as the idle state, since m_curState starts there.
		/// </summary>
		STATE_END = 3
	};
	protected eState		m_curState		= eState.STATE_END;
	public float				m_speed				= 10f;
	public int				m_roomCout			= 1;
	protected int			m_counter			= 0;
	/// <summary>
	/// The distance from the slow point at which slowing begins. It is also how far before the next
	/// room's position that point is placed.
	/// </summary>
	protected float			m_slowDiantance		= 5.0f;
	protected bool			m_isEffective		= false;
	public float				m_scaleRatio		= 1.5f;
	protected bool			m_showSkillBg		= true;
	protected bool			m_isUsed			= false;
	protected CharacterBase	m_host 				= null;
	protected Vector3		m_direction			= Vector3.right;
	protected Vector3		m_startPos			= Vector3.zero;
	protected Vector3		m_slowPos;
    public float			m_flyHeight			= 1.5f;
    public float			m_riseSpeed			= 2.0f;
	protected bool 			m_isUseRiseAction;
	protected string		m_animationSprint	= "death";
	public GameObject     	m_vfxFirework;
	public float   			m_cameraShakeDelta	= 0.01f;

    protected GameController kGameController;

	void Awake()
	{
		Init();
	}

	public virtual void Init() {
	
		m_isUseRiseAction	= true;
		m_host 				= GetComponent<CharacterBase>();
		m_colliderC 		= m_host.CCollider as CircleCollider2D;
		m_rigidbody 		= m_host.GetComponent<Rigidbody2D>();
		kGameController		= Helper.GetGameController();
	}

    protected GameObject m_sprintVfx;

	protected Rigidbody2D	m_rigidbody;
	protected Room			m_curRoom;
	protected CircleCollider2D	m_colliderC;

	protected virtual void Update() {
		
		if (m_isEffective) {

			if (m_curState == eState.STATE_RISE) {

				// The rise moves the transform directly, not through physics, until the character
				// is m_flyHeight above its start point.
				if((transform.position.y - m_startPos.y) < m_flyHeight) {

					transform.Translate(Vector3.up * m_riseSpeed * Time.deltaTime);
				}
				else {

					SetState(eState.STATE_SPRINT);
				}

			} else if (m_curState == eState.STATE_SPRINT) {

				// Slowing waits until the last room is reached and the character is within
				// m_slowDiantance of the slow point.
				if (m_counter >= m_roomCout) {
					if (Vector3.Distance (m_slowPos, m_host.transform.position) < m_slowDiantance) {
						SetState(eState.STATE_SLOW);
					}
				}

			} else if (m_curState == eState.STATE_SLOW) {

				float distance = Vector3.Distance(m_slowPos, m_host.transform.position);
				// Speed eases linearly from m_speed down to the character's initial speed as the
				// distance shrinks; e.g. speed 10, base 4 and 2.5 of 5 left give 0.5*6+4 = 7.
				float percent = distance / m_slowDiantance;
				percent = Mathf.Clamp(percent, 0.0f, 1.0f);

				m_rigidbody.velocity = percent * (m_speed - m_host.m_InitSpeed) * m_direction + m_host.m_InitSpeed * m_direction;
				Vector3 pos = m_host.transform.position;
				// Passing the slow point ends the mode, first snapping the height to the slow
				// point's y plus m_flyHeight.
				if (pos.x > m_slowPos.x) {
					pos.y = m_slowPos.y + m_flyHeight;
					m_host.transform.position = pos;
					SetState(eState.STATE_END);
				}
			}
		}
	}

	protected void SetState(eState state)
	{
		// Repeating the current state does nothing, so each state's entry effects run once per
		// change.
		if (m_curState == state)
			return;
		m_curState = state;
		OnStateChanged();
	}

	protected virtual void OnStateChanged()
	{
		switch (m_curState) {

		case eState.STATE_RISE:
			if (m_showSkillBg) {
				CreateVfxBG(m_scaleRatio);
			}
			// With the rise action off, RISE only shows the background and moves straight on to
			// SPRINT.
			if (m_isUseRiseAction == false) {
				SetState(eState.STATE_SPRINT);
			}
			break;
		case eState.STATE_SPRINT:
			ModifyDirection();
			m_rigidbody.velocity = GetSpeed();
			m_host.SetAnimation(m_animationSprint,true);
            CreateSprintVFX();
			// With m_roomCout 1 and the counter at 0, the slow point is taken from the current
			// room as soon as the sprint starts.
			if (m_counter >= m_roomCout - 1) {
				SetSlowPos();
			}
			break;
		case eState.STATE_SLOW:
			SlowDown();
			break;
		case eState.STATE_END:	
            EndGodMode();
			break;
		default:
			break;
		}
	}

    public bool IsEffective()
    {
        return m_isEffective;
    }

	public virtual void CountRoom(RoomBase kRoom)
	{
		if (m_isEffective == false)
			return;
		
		m_counter++;
		// Counting more rooms than m_roomCout ends the mode outright; e.g. with 1, the second
		// counted room ends it.
		if (m_counter > m_roomCout) {
			SetState(eState.STATE_END);
			return;
		}
		
		m_direction = GetDirectionNormal();
		
		// Velocity is re-aimed only for mostly horizontal directions; steep ones keep their
		// current velocity.
		if (Mathf.Abs(m_direction.y) < 0.5)
			m_rigidbody.velocity = m_speed * m_direction;

		// Entering the final room while sprinting sets the slow point for that room.
		if (m_counter == m_roomCout && m_curState == eState.STATE_SPRINT)
			SetSlowPos();
	}

	private void SetSlowPos()
	{
		m_curRoom = kGameController.GetActiveRoom();
		if ( m_curRoom != null )
		{
			m_slowPos = m_curRoom.GetNextRoomPosition();
			// The slow point sits m_slowDiantance to the left of the next room's position.
			m_slowPos.x -= m_slowDiantance;
			if ( m_curRoom is BoxingRing )
			{
				((BoxingRing)m_curRoom).RemoveMaxRange();
			}
		}
	}

	public virtual void SetGodMode()
	{
		// Runs only when the mode is inactive and has never been used, so repeat calls are
		// ignored.
		if (m_isEffective == false && !m_isUsed) {
			m_isEffective = true;
			m_isUsed = true;
			m_counter = 0;
			m_startPos = transform.position;
			m_host.SetState(CharacterBase.eCharacterState.STATE_GOD);
			MissionManager.OnEvent(MissionEvent.TriggerSkill, 1);
			// The radius is doubled here and halved in EndGodMode, so the two must stay paired.
			if ( m_colliderC != null )
				m_colliderC.radius *= 2f;
			if ( m_curRoom == null )
				m_curRoom = SingletonBehaviour<RoomLoader>.Instance().GetActiveRoom();
			
			// Forcing END first makes sure SetState sees a change and runs RISE's entry effects.
			m_curState = eState.STATE_END;
			SetState(eState.STATE_RISE);
		}
	}

	protected virtual void SlowDown()
	{
		if (m_showSkillBg) {
			EndVfxBG();
		}

		if (m_sprintVfx != null)
			m_sprintVfx.GetComponentInChildren<ParticleSystem>().Stop();
	}

	protected virtual void EndGodMode()
	{
		m_isEffective = false;
		if ( m_colliderC != null )
			m_colliderC.radius /= 2f;
		m_host.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
        DestroySprintVFX();
        Camera kCamera = Camera.main;
        CameraFollow kFollow = kCamera.GetComponent<CameraFollow>();
        if (kFollow != null)
        {
            kFollow.ResetShake();
        }
		CameraFollow.DeleteAccelerateFollow();
	}

    protected virtual void CreateSprintVFX()
    {
		if (m_vfxFirework != null )
		{
	    	m_sprintVfx = (GameObject)Instantiate(m_vfxFirework);       
	    	if (m_sprintVfx != null)
	    	{
	    		m_sprintVfx.transform.SetParent(transform);
	            m_sprintVfx.transform.localScale = Vector3.one;
	            m_sprintVfx.transform.localPosition = Vector3.up;
	    		m_sprintVfx.GetComponentInChildren<ParticleSystem>().Play();
	    	}
		}
		if (m_cameraShakeDelta > 0)
        	CameraFollow.Shake(100, m_cameraShakeDelta, 0);
    }

    protected virtual void DestroySprintVFX()
    {
        if (m_sprintVfx != null)
        {
            Destroy(m_sprintVfx);
            m_sprintVfx = null;
        }
    }

    public bool IsGod()
	{
		return m_isEffective;
	}

	public bool IsUsed()
	{
		return m_isUsed;
	}

	protected virtual void ModifyDirection() {

		if ( m_curRoom == null )
			return;
        
		m_direction = GetDirectionNormal();
		// Steep directions snap to straight up or down; others keep their angle.
		if (m_direction.y > 0.5f) {
			m_direction = Vector3.up;
		} else if (m_direction.y < -0.5f) {
			m_direction = Vector3.down;
		}
        
		CameraFollowDiection(m_direction);
	}

	public void SetDirection(Vector3 kDirection)
	{
		if (m_isEffective) {
			m_direction = kDirection.normalized;
			// Setting the velocity at once lets a direction trigger turn the sprint immediately.
			GetComponent<Rigidbody2D>().velocity = m_speed * m_direction;
			CameraFollowDiection(m_direction);
       	}
	}

	protected virtual Vector3 GetDirectionNormal()
	{
		m_curRoom			= kGameController.GetActiveRoom();
		
		// Aims from the character toward the active room's next-room position, refreshing
		// m_curRoom on every call.
		Vector3 target = m_curRoom.GetNextRoomPosition();
		Vector3 dirNormal = (target - transform.position).normalized;

		return dirNormal;
	}

	protected virtual Vector2 GetSpeed()
	{
		Vector2 speed = m_speed * m_direction;

        return speed;
	}

	private void CameraFollowDiection(Vector2 direction) {
		// Right takes priority over vertical, and downward uses a factor of 0.8 against 0.1 for
		// the others. A direction that matches none of these leaves the camera unchanged.
		if ( direction.x > 0.5f )
		{
			CameraFollow.AccelerateFollow(0.1f, Vector2.right);
		}
		else if ( direction.y > 0.5f )
		{
			CameraFollow.AccelerateFollow(0.1f, Vector2.up);
		}
		else if ( direction.y < -0.5f )
		{
			CameraFollow.AccelerateFollow(0.8f, Vector2.down);
		}
	}

	private bool m_isPause = false;
	protected Vector2 m_tempVelocity;
	private void SetModePause(bool flag)
	{
		// Ignoring a repeated flag keeps the saved velocity from being overwritten by the zero set
		// on pause.
		if (m_isPause == flag) {
			return;
		}

		m_isPause = flag;
		if (m_isPause) {
			m_tempVelocity = m_rigidbody.velocity;
			m_rigidbody.velocity = Vector2.zero;
			m_rigidbody.Sleep();

		} else {
			m_rigidbody.WakeUp();
			m_rigidbody.velocity = m_tempVelocity;
		}
	}

	public virtual void OnEnterRoom(Room room) {
		
		m_curRoom	= room;
		
		SetModePause(true);
	}

	public virtual void OnPassDoor() {
		
		SetModePause(false);
		
		FixMoveVelocity();
	}

	private void FixMoveVelocity() {

		m_direction = GetDirectionNormal();
		
		// After a door, steep directions fall back to straight right.
		if (m_direction.y < -0.5f || m_direction.y > 0.5f)
				m_direction = Vector2.right;

		m_rigidbody.velocity = GetSpeed();

	}
}
