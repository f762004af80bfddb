/*
 * Runs a spider hazard that stays idle until it comes inside the main camera's orthographic view.
 * It then either starts moving vertically at m_speedFall or, if it is an egg, hatches after a
 * delay. Arms with auto direction change jump between a left and a right lane around
 * m_centerPointX, each time showing a warning and a direction VFX. Contact with the player, unless
 * the player faces the way the spider points, puts the player into the death sequence and knocks
 * the spider off so it falls under physics. Green spiders also report a one-time mission event.
 */
using UnityEngine;
using System;

public class SpikeBall : MonoBehaviour {
    private const string FUN_NAME_CHANGE_DIRECTION = "ChangeDirection";
	private const string SKELETON_ANI_NAME_RIGHT = "spider_small_r";
	private const string SKELETON_ANI_NAME_LEFT = "spider_small_l";
	private const string SKELETON_ANI_NAME_RIGHT_H = "spider_hard_r";
	private const string SKELETON_ANI_NAME_LEFT_H = "spider_hard_l";
	private const string SKELETON_ANI_NAME_CENTER = "spider_hard_positive";
	const float VFX_RIGHT = 0f;
	const float VFX_LEFT = 180f;

    /// <summary>
    /// Added to y each frame while moving, so its sign sets up or down.
    /// </summary>
    private float m_speedFall;
	private bool m_canMove;
	private bool m_hasStartedOnScreen;

	[SerializeField] bool m_isGreen = false;
    private bool isTriggerMission = false;

	[SerializeField]
	private bool m_canAutoChangeDirection;

	[SerializeField]
	private float m_left;

	[SerializeField]
	private float m_right;

	private bool m_isFallingDown;

	[SerializeField]
	private Vector2 m_forceAfterHitCharacter;

	[SerializeField]
	private SkeletonAnimation m_skeletonAnimation;

	[SerializeField]
	private GameObject m_warningAni;

	[SerializeField]
	private bool m_isHard = false;

	public bool IsHard {
		get {	return m_isHard;}	
	}

	[SerializeField]
	private bool m_isEgg = false;

	[SerializeField]
	private GameObject m_Egg;

	[SerializeField]
	private bool m_isNothingInEgg = false;

	[SerializeField]
	private ParticleSystem m_vfxEggBurst;

	[SerializeField]
	private float m_timeTillEmergeFromEgg;

	[SerializeField]
	public eDirection m_direction;

	public enum eDirection
	{
		DIRECTION_LEFT,                     // 向左走
		DIRECTION_RIGHT,                    // 向右走
		DIRECTION_CENTER,						// 站着
	}

	public bool CanAutoChangeDirection {
		get {
			return m_canAutoChangeDirection;
		}
	}

	[SerializeField]
	private GameObject m_changeDirectionVfx;

	[SerializeField]
	private MinMax m_changeTimes;

	/// <summary>
	/// How many direction changes a hard spider makes, rolled once in Start from m_changeTimes.
	/// m_changeCount counts toward it.
	/// </summary>
	private int m_changeAmount;

	private int m_changeCount;

	[SerializeField]
	private float m_timeIntervalChangeDirection;

	[SerializeField]
	private AudioClip m_soundChangeDirection;

	[SerializeField]
	private AudioClip m_soundEggBurst;
	
	[SerializeField]
	private AudioSource m_crawlSound;

	[SerializeField]
	private AudioClip m_soundHitCharacter;

	void Start(){
		m_changeAmount = m_changeTimes.RandomBetweenInt();
		m_changeCount = 0;
        isTriggerMission = false;
	}

	public float SpeedFall {

		set {
			m_speedFall = value;
		}
	}

    /// <summary>
    /// The x around which m_left and m_right offsets define the two lanes that ChangeDirection
    /// snaps to.
    /// </summary>
    private float m_centerPointX;
	public void SetCenterPointX( float givenX){
        m_centerPointX = givenX;
        OnChangedDirection();
	}

	public float GetLeft {	get {	return m_left;} }
	public float GetRight {	get {	return m_right;} }
	
	/// <summary>
	/// Left and right pick the hard or small clip. CENTER always gets the hard center clip,
	/// whatever m_isHard is.
	/// </summary>
	string GetAniName()
	{
		if (m_direction == eDirection.DIRECTION_LEFT)
		{
			return m_isHard ? SKELETON_ANI_NAME_LEFT_H : SKELETON_ANI_NAME_LEFT;
		}
		else if (m_direction == eDirection.DIRECTION_RIGHT)
		{
			return m_isHard ? SKELETON_ANI_NAME_RIGHT_H : SKELETON_ANI_NAME_RIGHT;

		}
		return SKELETON_ANI_NAME_CENTER;
	}
	
	/// <summary>
	/// Restarts the looping clip for the current direction and draws left-facing spiders behind
	/// (-1) and others in front (1). It hides the pending warning and turns the VFX to y 0 for left
	/// or 180 otherwise, before replaying its particles.
	/// </summary>
	private void OnChangedDirection()
	{
		if (m_skeletonAnimation && m_skeletonAnimation.gameObject.activeSelf )
		{
            m_skeletonAnimation.state.SetAnimation(0,GetAniName(), true);
			var mRenderer = m_skeletonAnimation.GetComponent<Renderer>();
			if (mRenderer)
				mRenderer.sortingOrder =  m_direction == eDirection.DIRECTION_LEFT ? -1 : 1;
		}

		

		if (m_warningAni)
			m_warningAni.SetActive(false);
		
		if (m_changeDirectionVfx)
		{
			var s = m_changeDirectionVfx.transform.localEulerAngles;
			s.y = m_direction == eDirection.DIRECTION_LEFT ? VFX_RIGHT : VFX_LEFT;
			m_changeDirectionVfx.transform.localEulerAngles = s;
			
			var ps = m_changeDirectionVfx.GetComponentInChildren<ParticleSystem>();
			if (ps)
				ps.Play(true);
		}
		
	}

	/// <summary>
	/// Falling spiders skip this entirely, so physics alone moves them after a hit.
	/// </summary>
	void Update () {

		if(m_isFallingDown) return;

		Camera camera = Camera.main;
		//摄像机范围内
        float x = Mathf.Abs(camera.transform.position.x - this.transform.position.x);
		// The view half-width is aspect times orthographicSize. Example: size 5 and aspect 1.6
		// count as on screen within 8 units horizontally and 5 vertically.
		if ( x < camera.aspect * camera.orthographicSize)
        {
			float y = Mathf.Abs(camera.transform.position.y - this.transform.position.y);
            if (y < camera.orthographicSize)
			{
				// Runs once per spider, because m_hasStartedOnScreen is never cleared. Eggs hatch
				// later through EmergeFromEgg, and other spiders start moving immediately.
				if (!m_hasStartedOnScreen && (!m_canMove || m_isEgg))
				{
					m_hasStartedOnScreen = true;
					m_crawlSound.Play();
					if (m_isEgg)
					{
						m_isEgg = false;
						Invoke("EmergeFromEgg", m_timeTillEmergeFromEgg);
					}
					else
					{
						m_canMove = true;
					}

					if (m_canAutoChangeDirection)
					{
						ChangeDirectionWarning();
						// Only the first change is scheduled here. ChangeDirection reschedules
						// itself for hard spiders only.
						Invoke(FUN_NAME_CHANGE_DIRECTION, m_timeIntervalChangeDirection);
					}
				}
			}
		}


		if (m_canMove)
		{
			var pos = transform.position;
			pos.y += m_speedFall * Time.deltaTime;
			transform.position = pos;
		}
	}

	/// <summary>
	/// Hides the shell. An empty egg only turns off its box collider and never moves. Otherwise the
	/// spider is shown, starts moving and gets its animation set.
	/// </summary>
	void EmergeFromEgg()
	{
		m_vfxEggBurst.Play();
		if (m_soundEggBurst)
			SingletonBehaviour<AudioManager>.Instance().Play(m_soundEggBurst, transform);

		if (m_Egg)
			m_Egg.gameObject.SetActive(false);

		if (m_isNothingInEgg)
		{
			GetComponent<BoxCollider2D>().enabled = false;
		}
		else if (m_skeletonAnimation)
		{
			m_skeletonAnimation.gameObject.SetActive(true);
			m_canMove = true;
			OnChangedDirection();
		}
	}

	void ChangeDirectionWarning()
	{
		if (m_warningAni)
		{
			var s = m_warningAni.transform.localPosition;
			// The warning sits at one of two local offsets, chosen by whether the spider is
			// exactly on the right lane.
			s.x = (transform.position.x == m_centerPointX + m_right ? 3.28f : 5.28f);
			m_warningAni.transform.localPosition = s;
			m_warningAni.SetActive(true);
		}
	}

	/// <summary>
	/// Hard spiders pick a random side and reschedule until the count reaches m_changeAmount.
	/// Example: an amount of 3 gives three changes, and an amount of 0 still gives one. Others flip
	/// once, and CENTER becomes LEFT. The spider then snaps to the matching lane.
	/// </summary>
	void ChangeDirection()
	{
		if (m_isHard)
		{
			m_changeCount++;
			if (m_changeCount < m_changeAmount)
			{
                Invoke(FUN_NAME_CHANGE_DIRECTION, m_timeIntervalChangeDirection);
            }
            m_direction =  UnityEngine.Random.Range(0, 2) == 0 ? eDirection.DIRECTION_LEFT : eDirection.DIRECTION_RIGHT;
        }
		else
		{
			m_direction = m_direction == eDirection.DIRECTION_LEFT ? eDirection.DIRECTION_RIGHT : eDirection.DIRECTION_LEFT;
		}

		var pos = transform.position;
		pos.x = (m_direction == eDirection.DIRECTION_LEFT ? m_centerPointX + m_left : m_centerPointX + m_right);
		transform.position = pos;

		OnChangedDirection();

		SingletonBehaviour<AudioManager>.Instance().Play(m_soundChangeDirection, transform);
	}
	
	public enum eCharacterState
	{
		STATE_RUNNING,
		STATE_JUMPING,
		STATE_SWIMMING,
		STATE_FLAPPING , 
		STATE_IDLE,
		STATE_FALL,
		STATE_DYING,
		STATE_GOD,
		STATE_REVIVE,
        STATE_INIT,
        STATE_SELECTOUT,
	};
	
	private void OnTriggerEnter2D(Collider2D other){
		Check(other.gameObject);
	}
	
	private void OnCollisionEnter2D(Collision2D other){
		Check(other.gameObject);
	}
	
	void OnCollisionStay2D(Collision2D coll) {
		Check(coll.gameObject);
	}

	private void OnTriggerStay2D(Collider2D other){
		Check(other.gameObject);
	}
	
	/// <summary>
	/// Called on both enter and stay for triggers and collisions, so the guards below keep a kill
	/// from repeating.
	/// </summary>
	void Check (GameObject other)
	{
		if (other.CompareTag("Player")){
			
			CharacterBase boy =  other.GetComponentInParent<CharacterBase>();
			
			if (boy)
			{
				float scaleX = boy.transform.localScale.x;

				// A player facing right is ignored by a right-pointing spider, and a player facing
				// left by a left-pointing one.
				if (scaleX > 0)
				{
					// face right
					if (m_direction == eDirection.DIRECTION_RIGHT)
					{
						return;
					}
				}
				else if (m_direction == eDirection.DIRECTION_LEFT)
				{
					return;
				}
			}
			

			var force = m_forceAfterHitCharacter;
			// The knockback points away from the lane: x is negated when the spider sits on the
			// right lane.
			force.x *= transform.position.x == m_centerPointX + m_right ? - 1f : 1f;
			
			if (boy && !boy.IsNotControl() ){
					var skillBirthKid = boy.GetComponent<SkillBirthKid>();
					if ( skillBirthKid != null){
						// A SkillBirthKid consumes the hit, and neither the player nor the spider
						// is affected.
						skillBirthKid.BirthKid();
						return ;
					}
			
				// A gravity scale of 2 marks a player already hit, which stops the stay callbacks
				// from running the death sequence again.
				if (boy.gameObject.GetComponent<Rigidbody2D>().gravityScale == 2f) return;
				
				boy.SetGravityScale(2f);
				
				var colls = boy.gameObject.GetComponentsInChildren<Collider2D>();
					
				foreach(var coll in colls){
					coll.gameObject.layer = LayerMask.NameToLayer("HazardNoKill");
				}
					
				if(TriggerToFall.ActiveInstance != null){
					TriggerToFall.ActiveInstance.CanSlowFall = false;
				}

				var r = boy.GetComponent<Rigidbody2D>();
				
				if (r)
					r.AddForce(force);
				
				boy.SetState(CharacterBase.eCharacterState.STATE_IDLE);
				boy.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_PERFORMANCE, ("death"), true);



                SingletonBehaviour<GameController>.Instance().OnCharacterDeathTrigger();

                SpikeBallRoom spikeBallRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as SpikeBallRoom;
                if (spikeBallRoom)
                {
                    spikeBallRoom.DisableAllSpiders();
                }
            }
			
			// The spider flies the opposite way, turns solid, stops its pending lane changes and
			// crawl sound, and from then on Update returns early.
			var rigid = GetComponent<Rigidbody2D>();
			if (rigid)
			{
				rigid.isKinematic = false;
				
				force.x *= -1f;
				
				rigid.AddForce(force);
			}
			
			m_isFallingDown = true;
			
			var collider = GetComponent<Collider2D>();
			if (collider && collider.isTrigger)
			{
				collider.isTrigger = false;
			}

            CancelInvoke(FUN_NAME_CHANGE_DIRECTION);
            m_crawlSound.Stop();
            SingletonBehaviour<AudioManager>.Instance().Play(m_soundHitCharacter, transform);
			
		}
		else if(other.GetComponent<Killer>())
		{
			// Touching a Killer plays that object's own clip once and freezes the spider's
			// rigidbody.
			AudioSource sound = other.GetComponent<AudioSource>();
			if (sound)
				sound.PlayOneShot(sound.clip);
			
			var rigid = GetComponent<Rigidbody2D>();
			if (rigid)
			{
				rigid.isKinematic = true;
			}
		}

        // Any object tagged Mission under a live player fires the event at most once per spider,
        // because isTriggerMission is reset only in Start.
        if (m_isGreen)
        {
            var boy = other.GetComponentInParent<CharacterBase>();
            if (boy && !boy.IsDead() && other.CompareTag("Mission") && !isTriggerMission)
            {
                isTriggerMission = true;
                MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.PassGreenSpider));
            }
        }
	}
	
	
	/// <summary>
	/// Cuts the horizontal velocity of both the spider and the player to 1%. Example: 5 becomes
	/// 0.05.
	/// </summary>
	private void CancleVelocityX()
	{
		var rigid = GetComponent<Rigidbody2D>();
		if (rigid)
		{
			Vector2 velocity = rigid.velocity;
			velocity.x = velocity.x * 0.01f;
			rigid.velocity = velocity;
		}
		
		var character = SingletonBehaviour<GameController>.Instance().GetCharacter();
		if (character)
		{
			var rigitbody = character.GetComponent<Rigidbody2D>();
			if (rigitbody)
			{
				Vector2 velocity = rigitbody.velocity;
				velocity.x = velocity.x * 0.01f;
				rigitbody.velocity = velocity;
			}
		}
	}
}
