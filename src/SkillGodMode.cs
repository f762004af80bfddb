/*
 * Runs a single flight in god state. SetGodMode enters STATE_RISE, which lifts the host
 * m_flyHeight above its start and shows a roulette whose result, passed to StartSprint, sets how
 * many rooms to fly through. STATE_SPRINT drives the rigidbody at m_speed toward the next room and
 * enlarges the host and its collider. CountRoom advances per room, and near the slow point of the
 * last room Update eases the speed toward the host's initial speed. STATE_END undoes the scale,
 * collider, effects and camera changes; SetState ignores repeats, so each transition's side
 * effects run once.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SkillGodMode : SkillBase
{
	public enum eState
	{
		STATE_RISE = 0,
		STATE_HOVER,
		STATE_SPRINT,
		STATE_SLOW,
		STATE_END,
	}
	
	
	/// <summary>
	/// A Resources path loaded when the rise begins.
	/// </summary>
	private const string ROULETTE_PATH = "SceneObjects/Skills/RouletteGodMode";
	
	/// <summary>
	/// Set by SetGodMode and never cleared in this class, so the skill runs once and
	/// IsEffectiveNextRoom then returns false.
	/// </summary>
	protected bool m_isUsed = false;
	public float m_speed = 20f;
	public float m_flyHeight = 1.0f;
	public float m_riseSpeed = 2.0f;
	protected bool m_showSkillBg = true;

	[SerializeField]
	private string RUSH_ANIMATION = string.Empty;
	[SerializeField]
	protected float m_slowDiantance = 20f;

	public float m_cameraShakeDelta = 0.01f;
	public float m_scaleRatio = 1.5f;

	protected Vector3 m_direction = Vector3.right;
	protected eState m_curState = eState.STATE_END;
	
	protected Vector3 m_startPos = Vector3.zero;
	protected Vector3 m_slowPos = Vector3.zero;
	/// <summary>
	/// Start resets this to 1; StartSprint replaces it with the roulette result.
	/// </summary>
	public int m_roomCout = 1;
	protected int m_counter = 0;
	private Room m_curRoom = null;
	
	private CircleCollider2D m_colliderC = null;
	
	protected bool m_isEffective = false;
	protected CharacterBase m_host = null;
	
	protected GameObject m_sprintVfx;
	protected AudioSource m_boostForward;
	protected Rigidbody2D m_rigidbody;
	/// <summary>
	/// Holds the velocity saved while paused and restores it on resume.
	/// </summary>
	private Vector2 m_tempVelocity;
	public GameObject m_vfxFirework;
	
	[SerializeField]
	private AudioClip m_audioBoostForward;
	
	void Start()
	{
		m_host = GetComponent<CharacterBase>();
		m_colliderC = m_host.CCollider as CircleCollider2D;
		m_rigidbody = m_host.GetComponent<Rigidbody2D>();
		float initRoom = Random.Range (0f, 1f);
		m_counter = 0;
		m_roomCout =  1;
	}
	
	/// <summary>
	/// With m_roomCout 2, the first two calls raise the counter to 1 and then 2; the third call
	/// ends god mode and reports the room count.
	/// </summary>
	public void CountRoom(RoomBase kRoom)
	{
		if (!m_isEffective) {
			return;
		}
		if (m_counter >= m_roomCout) {
			SetState(eState.STATE_END);
			MissionManager.OnEvent(MissionEvent.TriggerSkill,m_roomCout);
			return;
		}
		m_counter++;
		// Entering the final room sets the slow point for that room.
		if (m_counter == m_roomCout) {
			SetSlowPos();
		}
		m_direction = DirectionNormal;
		
		// Only mostly horizontal directions reset the velocity here; steep directions keep the
		// current velocity.
		if(Mathf.Abs(m_direction.y) < 0.5)
		{
			m_rigidbody.velocity = m_speed * m_direction;
		}		

		SetCoinLayer("SkillOther");
	}
	[SerializeField]
	private Vector2[] m_roomsAndRatios;
	
	protected virtual void ModifyDirection()
	{
		// Aims from the start position at the next room, then snaps to straight up or down when
		// the room's own axis is mostly vertical.
		m_direction = (m_curRoom.GetNextRoomPosition() - m_startPos).normalized;
		
		Vector3 deic = DirectionNormal;
		
		if (deic.y > 0.5f)
			m_direction = Vector3.up;
		
		else if (deic.y < -.5f) {
			m_direction = Vector3.down;
		}
		CameraFollowDiection(m_direction);
	}

	public void SetDirection(Vector3 kDirection) {
		if (m_isEffective) {
			m_direction = kDirection.normalized;
			
			m_rigidbody.velocity = m_speed * m_direction;
			CameraFollowDiection(m_direction);
		}
	}
	
	void Update()
	{
		if (m_isEffective) {
			if(m_curState == eState.STATE_RISE)
			{
				// Rises until m_flyHeight above the start; with a speed of 2 and a height of 1,
				// this takes about 0.5 s.
				if (transform.position.y - m_startPos.y < m_flyHeight) {
					transform.Translate(Vector3.up * m_riseSpeed *Time.deltaTime);
				}
				else {
					SetState(eState.STATE_HOVER);
				}
			}
			else if (m_curState == eState.STATE_SPRINT) {   // 减速
				// Slowing begins only in the last room, within m_slowDiantance of the slow point.
				if (m_counter >= m_roomCout && Vector3.Distance(m_slowPos, m_host.transform.position) < m_slowDiantance) {
					SetState(eState.STATE_SLOW);
				}
			}
			else if (m_curState == eState.STATE_SLOW) {   // 减速
				if (m_speed > m_host.m_InitSpeed) {
					// The speed is interpolated by distance: with m_speed 20, an initial speed of
					// 8 and a slow distance of 20, being 10 away gives ratio 0.5 and a speed of
					// 14, reaching 8 at the slow point.
					float ratio = Vector3.Distance(m_slowPos, m_host.transform.position) / m_slowDiantance;
					ratio = Mathf.Clamp(ratio, 0, 1);
					m_rigidbody.velocity = (ratio * (m_speed - m_host.m_InitSpeed) + m_host.m_InitSpeed) * m_direction;		
				}
			}
		}
	}
	
	protected void SetState(eState state)
	{
		// Re-entering the same state is ignored, so scaling, effects and sounds are not applied
		// twice.
		if (m_curState == state) {
			return;
		}
		m_curState = state;
		OnStateChanged();
	}
	private void OnStateChanged()
	{
		if(m_curState==eState.STATE_SPRINT)
		{
			ModifyDirection ();

			m_rigidbody.velocity = m_speed * m_direction;
			if(RUSH_ANIMATION!=string.Empty)
			{
				m_host.SetAnimation(RUSH_ANIMATION, true);
			}
			RevertLayer();
			CreateSprintVFX ();
			// With m_counter 0 and m_roomCout 1, the slow point is set as soon as the sprint
			// starts.
			if (m_counter >= m_roomCout - 1) {
				SetSlowPos();
			}
			// Kept so that EndGodMode can destroy the looping sound.
			m_boostForward = SingletonBehaviour<AudioManager>.Instance().Play(m_audioBoostForward, transform, true);
		}
		else if( m_curState == eState.STATE_END)
		{	
			EndGodMode();
		}
		else if (m_curState == eState.STATE_SLOW) {
			SlowDown();
		} else if(m_curState == eState.STATE_RISE)
		{
			// The roulette is placed under UIInfo when that exists, and its spin result comes back
			// through StartSprint.
			GameObject roulette = GameObject.Instantiate(Resources.Load(ROULETTE_PATH)) as GameObject;
			if(roulette)
			{
				UIManager uiManager = Helper.GetUIManager();
				if(uiManager!=null)
				{
					GameObject uiInfo = uiManager.FindUI("UIInfo");
					if(uiInfo!=null)
					{
						roulette.transform.SetParent(uiInfo.transform);
						roulette.transform.localPosition = Vector3.zero;
					}
				}
				RouletteControl rouletteControl = roulette.GetComponent<RouletteControl>();
				if(rouletteControl)
				{
					rouletteControl.StarRotate(StartSprint);
				}
				if (m_showSkillBg) {
					CreateVfxBG (m_scaleRatio);
				}
			}
		}
	}
	
	public virtual void SetGodMode()
	{
		if (!m_isEffective && !m_isUsed) {
			m_isEffective = true;
			m_isUsed = true;
			
			if(m_host==null)
			{
				m_host = GetComponent<CharacterBase>();
			}
			// Captured before rising; both the rise height and ModifyDirection measure from it.
			m_startPos = m_host.transform.position;
			m_host.SetState(CharacterBase.eCharacterState.STATE_GOD);
			if(m_curRoom==null)
			{
				m_curRoom = SingletonBehaviour<RoomLoader>.Instance().GetActiveRoom();
			}
			
			SetState(eState.STATE_RISE);
			if(m_colliderC!=null)
			{
				// Divided back by the same ratio in EndGodMode.
				m_colliderC.radius*=m_scaleRatio;
			}
		}
	}
	private void StartSprint(int rewardLevel)
	{
		m_roomCout = rewardLevel;
		if(m_curRoom==null)
		{
			m_curRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
		}
		SetState(eState.STATE_SPRINT);
	}
	
	private void SetSlowPos()
	{
		// Places the point m_slowDiantance short of the next room along x; for example, a room at
		// x 100 with 20 gives x 80.
		Room curRoom = Helper.GetGameController().GetActiveRoom();
		if (curRoom) {
			m_slowPos = curRoom.GetNextRoomPosition();
			m_slowPos.x -= m_slowDiantance;
		}
	}
	
	/// <summary>
	/// Replaces the slow point with one 10 units before m_curRoom's next room; Update's
	/// interpolation then measures against it.
	/// </summary>
	private void SlowDown() {
		m_sprintVfx.GetComponentInChildren<ParticleSystem>().Stop();
		Vector3 dist = m_curRoom.GetNextRoomPosition();
		dist.x = dist.x - 10f;
		m_slowPos = dist;
	}
	
	private void EndGodMode()
	{
		m_isEffective = false;
		if (m_showSkillBg) {
			EndVfxBG();
		}
		
		Destroy(m_sprintVfx);
		m_sprintVfx = null;
		if (m_boostForward) {
			Destroy(m_boostForward.gameObject);
			m_boostForward = null;
		}
		
		if(m_colliderC!=null)
		{
			m_colliderC.radius /= m_scaleRatio;
		}
		
		m_host.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
		// Undoes the scaling applied by CreateSprintVFX on entering STATE_SPRINT.
		m_host.transform.localScale /= m_scaleRatio;
		
		CameraFollow camera = GameCamera.Instance.Follower;
		if(camera!=null)
		{
			camera.ResetShake();
        }
        CameraFollow.DeleteAccelerateFollow();
    }

	private void CreateSprintVFX ()
	{
		if (m_vfxFirework != null) {
			m_sprintVfx = GameObject.Instantiate (m_vfxFirework) as GameObject;
			if (m_sprintVfx != null) {
				m_sprintVfx.transform.SetParent (transform);
				m_sprintVfx.transform.localScale = Vector3.one;
				m_sprintVfx.transform.localPosition = Vector3.up;
				m_sprintVfx.GetComponentInChildren<ParticleSystem> ().Play ();
				SetSortingLayer.SetLayer (m_sprintVfx.transform, "HUD");
			}
		}
		
		m_host.transform.localScale *= m_scaleRatio;
		
		if(m_cameraShakeDelta>0)
		{
			CameraFollow.Shake(100.0f, m_cameraShakeDelta);
		}
	}
	
	
	/// <summary>
	/// The setter only flips the flag and does none of EndGodMode's cleanup.
	/// </summary>
	public bool IsGod
	{
		get
		{
			return m_isEffective;
		}
		set
		{
			m_isEffective = value;
		}
	}
	
	public bool IsUsed()
	{
		return m_isUsed;
	}
	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if(m_isUsed) {
			return false;
		}
		return true;
	}
	
	private bool m_isPause = false;
	/// <summary>
	/// A repeated flag is ignored, so a second pause cannot overwrite the saved velocity with zero.
	/// </summary>
	private void SetModePause(bool flag){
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
	
	/// <summary>
	/// A unit vector from the current room's position to its next room's position, or right when
	/// there is no room.
	/// </summary>
	protected Vector3 DirectionNormal
	{
		get
		{
			if(m_curRoom!=null)
			{
				return (m_curRoom.GetNextRoomPosition()-m_curRoom.transform.position).normalized;
			}
			return Vector3.right; 
		}
	} 
	/// <summary>
	/// Entering a room freezes the flight until OnPassDoor resumes it.
	/// </summary>
	public void OnEnterRoom(Room room) {
		m_curRoom = room;
		SetModePause (true);
	}
	public void OnPassDoor(){
		SetModePause (false);
		if(IsGod) {
			FixMoveVelocity();
		}
	}
	void FixMoveVelocity(){
		m_direction = DirectionNormal;
		// Unlike ModifyDirection, steep directions fall back to moving right instead of straight
		// up or down.
		if(m_direction.y < -0.5f || m_direction.y > 0.5f)
			m_direction = Vector2.right;
		m_rigidbody.velocity = m_direction * m_speed;
	}

	void SetCoinLayer(string layer)
	{
		Room curRoom = Helper.GetGameController().GetActiveRoom();
		if(curRoom)
		{
			Coin[] coins = curRoom.GetComponentsInChildren<Coin>(true);
			for(int i=0; i<coins.Length; ++i)
			{
				Renderer rend = coins[i].GetComponent<Renderer>();
				if(rend)
				{
					rend.sortingLayerName = layer;
				}
			}
		}
	}
	protected override void ModifyLayer()
	{
		m_host.Render.sortingLayerName = "SkillPlayer";
		m_vfxBg.GetComponent<Renderer>().sortingLayerName = "SkillBG";
		SetCoinLayer("SkillOther");
	}
	
	protected override void RevertLayer()
	{
		m_host.Render.sortingLayerName = "Player";
		SetCoinLayer("FGObjects");
	}
	
	/// <summary>
	/// Only the first matching case applies; a leftward direction leaves the camera unchanged.
	/// </summary>
	private void CameraFollowDiection(Vector2 direction) {
		if (direction.x > 0.5f) {
			CameraFollow.AccelerateFollow(0.1f, Vector2.right);
		} else if (direction.y > .5f) {
			CameraFollow.AccelerateFollow(0.1f, Vector2.up);
		} else if (direction.y < -0.5f) {
			CameraFollow.AccelerateFollow(0.8f, Vector2.down);
		}
	}
}
