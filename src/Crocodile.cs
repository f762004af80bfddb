/*
 * Drives a Spine-animated crocodile through an idle, following, diving and sick state machine. The
 * current state, set through SetState, decides how Update moves it. Idle sinks it to the river
 * line, following tracks a target along the river, and diving chases the player character. Kills
 * go through the base Killer trigger handler, either by contact in OnTriggerEnter2D or by reaching
 * the player in a dive. A character carrying an effective SkillCactus instead makes the crocodile
 * sick, and the "sick" animation event later grants that character god mode. A water effect and an
 * optional bubble effect are child objects created in Awake.
 */
using System;
using UnityEngine;

public class Crocodile : Killer
{
	public enum eState
	{
		kIdle,
		kFollowing,
		kDive,
		kSick,
	}
	public const string ANIMATION_IDLE = "crocodile_idle";
	public const string ANIMATION_WAITTING = "crocodile_open";
	public const string ANIMATION_ATTACK_BARREL = "crocodile_attack";
	public const string ANIMATION_ATTACK_CHARACTER_IN_RIVER = "crocodile_attack2";
	public const string ANIMATION_ATTACK_CHARACTER = "crocodile_attack3";
	public const string ANIMATION_SICK_CACTUS = "crocodile_cactus";

	/// <summary>
	/// Name of the Spine event, fired from the cactus animation, that SickEvent reacts to.
	/// </summary>
	const string EAT_SICK_EVENT = "sick";
	
	[SerializeField]
	private float m_speed = 20;
	[SerializeField]
	private GameObject prefabWaterVFX = null;
	[SerializeField]
	private GameObject m_prefabWaterBubbleVFX = null;

	private SkeletonAnimation m_skeletonAnimation;
	private string m_currentAnimation = string.Empty;
	/// <summary>
	/// World Y of the river surface; idle and following movement, the water effect and the bubble
	/// effect are all placed relative to it.
	/// </summary>
	public float m_posRiverY;
	/// <summary>
	/// Set once KillCharacter kills its target; while following, it sends the crocodile back to
	/// idle.
	/// </summary>
	private bool m_isKilledCharacter = false;
	private GameObject m_vfxWater = null;
	private GameObject m_followingTarget = null;
	private GameObject m_vfxWaterBubble = null;
	private Crocodile.eState m_curState = Crocodile.eState.kIdle;

	[SerializeField]
	AudioClip m_soundEatCharacter = null;
	[SerializeField]
	AudioClip m_soundSwim = null;
	/// <summary>
	/// Looping swim sound, created on first use while following, then paused on arrival and
	/// unpaused when moving again.
	/// </summary>
	AudioSource	m_soundSwimPlayer;

	// Use this for initialization
	void Awake ()
	{
		m_skeletonAnimation = GetComponent<SkeletonAnimation> ();
		// Subscribing here lets the sick animation's event grant god mode at a set moment in the
		// clip.
		m_skeletonAnimation.state.Event += SickEvent;
		m_vfxWater = GameObject.Instantiate (prefabWaterVFX);
		m_vfxWater.transform.SetParent (transform);

		if (m_prefabWaterBubbleVFX)
		{
			m_vfxWaterBubble = Instantiate (m_prefabWaterBubbleVFX);
			m_vfxWaterBubble.transform.SetParentE (transform);
			
			m_vfxWaterBubble.SetActive (false);
		}
	}

	/// <summary>
	/// Runs for every Spine event but acts only on "sick". If the player's cactus still applies to
	/// this crocodile, it switches the player to god mode and returns the crocodile to idle.
	/// </summary>
	void SickEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.Name.Equals (EAT_SICK_EVENT))
		{
			CharacterBase	player = SingletonBehaviour<GameController>.Instance().GetCharacter();
			
			if (player)
			{
				SkillCactus		cactus = player.GetComponent<SkillCactus> ();
				
				if (cactus && cactus.IsEffective (this))
				{
					cactus.SetGodMode();
					SetState(eState.kIdle);
				}
			}
		}
	}
	/// <summary>
	/// Restarts the track only when the name changes, so calling this every frame with the same
	/// clip does not rewind it. The time scale is applied on every call.
	/// </summary>
	public void SetAnimation(string anim, bool loop, float timeScale = 1f)
	{
		if(m_currentAnimation != anim)
		{
			m_skeletonAnimation.state.SetAnimation(0, anim, loop);
			m_currentAnimation = anim;
		}
		
		m_skeletonAnimation.timeScale = timeScale;
	}

	void	CheckToSick (CharacterBase kCharacter)
	{
		if (kCharacter)
		{
			SkillCactus		cactus = kCharacter.GetComponent<SkillCactus> ();

			if (cactus && cactus.IsEffective (this))
			{
				SetState (eState.kSick);
			}
		}
	}

	/// <summary>
	/// Leaving a dive for idle first shows the bubble effect at the river line under the crocodile.
	/// Entering sick queues the cactus clip after whatever plays on track 0.
	/// </summary>
	public void SetState(eState state)
	{
		if (m_curState == eState.kDive && state == eState.kIdle)
		{
			if (m_vfxWaterBubble)
			{
				m_vfxWaterBubble.SetActive (true);
				m_vfxWaterBubble.transform.position = new Vector2(transform.position.x, m_posRiverY);
			}
		}
		
		m_curState = state;
		
		if (m_curState == eState.kSick)
		{
			m_skeletonAnimation.state.AddAnimation(0, ANIMATION_SICK_CACTUS, false, 0.0f);
		}
	}
	public void SetFollowingTarget(GameObject target)
	{
		m_followingTarget = target;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(m_curState)
		{
		case Crocodile.eState.kIdle:
			{
				Vector3 lowerPos = transform.position;
				lowerPos.y = m_posRiverY;
				transform.position = Vector3.MoveTowards(transform.position, lowerPos, m_speed * Time.deltaTime);
			}
			break;
		case Crocodile.eState.kFollowing:
			{
				if(m_followingTarget)
				{
					// The target point sits 1 unit left of the target, on the river line.
					Vector2 destPos = new Vector2(m_followingTarget.transform.position.x - 1.0f, m_posRiverY);
					transform.position = Vector2.MoveTowards(transform.position, destPos, m_speed * Time.deltaTime);

					// Arrival is an almost-exact distance check, which MoveTowards reaches by
					// landing on the destination.
					if (Vector2.Distance (transform.position, destPos) <= 0.00001f)
					{
						if (m_soundSwimPlayer)
						{
							m_soundSwimPlayer.Pause ();			
						}
					}
					else
					if (m_soundSwimPlayer == null)
					{
						m_soundSwimPlayer = SingletonBehaviour<AudioManager>.Instance().Play (m_soundSwim, transform, true);
					}
					else
					{
						m_soundSwimPlayer.UnPause ();	
					}
				}

				if(m_isKilledCharacter)
				{
					SetState(Crocodile.eState.kIdle);
				}
			}
			break;
		case Crocodile.eState.kDive:
			{
				CharacterBase charAI = SingletonBehaviour<GameController>.Instance().GetCharacter();

				// It chases only while the character is alive and controllable; otherwise it rises
				// to one unit above the camera's bottom edge and then goes idle.
				if(charAI.IsDead() == false && charAI.IsNotControl() == false)
				{
					Vector3 updatedPos = charAI.transform.position;
					updatedPos.x = updatedPos.x;
					// Dive movement runs at twice m_speed.
					transform.position = Vector3.MoveTowards(transform.position, updatedPos, m_speed * 2.0f * Time.deltaTime);

					if (Vector3.Distance(transform.position, updatedPos) <= 0.00001f)
					{
						KillCharacter(charAI);
						SingletonBehaviour<AudioManager>.Instance().Play (m_soundEatCharacter, transform);					
					}
				}
				else
				{
					Vector3 updatedPos = new Vector3(transform.position.x, BarrelRoom.GetCameraBottomY() + 1, transform.position.z);
					transform.position = Vector3.MoveTowards(transform.position, updatedPos, m_speed * 2.0f * Time.deltaTime);

					if (Vector3.Distance(transform.position, updatedPos) <= 0.00001f)
					{
						SetState(Crocodile.eState.kIdle);
					}
				}
			}
			break;
		case Crocodile.eState.kSick:
			{

			}
			break;
		default:
			break;
		}

		// The water effect trails the crocodile's x at half a unit under the river line, at twice
		// m_speed.
		if (m_vfxWater)
		{
			Vector3 waterPos = new Vector3 (transform.position.x, m_posRiverY - 0.5f, transform.position.z);
			m_vfxWater.transform.position = Vector3.MoveTowards (m_vfxWater.transform.position, waterPos, m_speed * 2.0f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Ignored while diving, since dive kills go through KillCharacter. If the Player survives the
	/// base kill logic, only the sick check runs, and the eat sound and idle switch are skipped. If
	/// it died, or no character exists, the sound plays and the crocodile goes idle.
	/// </summary>
	public override	void OnTriggerEnter2D(Collider2D other)
	{
		if (m_curState != Crocodile.eState.kDive) {

				if(other.CompareTag("Player")== true)
				{
						SetAnimation(ANIMATION_ATTACK_CHARACTER, false, 1f);
						base.OnTriggerEnter2D(other);

						CharacterBase player = Helper.GetGameController().GetCharacter();
						if (player)
						{
							BarrelRoom.DestroyFollowingVFX (player.gameObject);

							if (player.IsDead ())
							{
								// The dead body is frozen kinematic and hidden rather than left to
								// physics.
								player.GetComponent<Rigidbody2D> ().isKinematic = true;
								player.SetAnimation ("death", true);
								Helper.SetVisible (player.gameObject, false);
							}
							else
							{
								CheckToSick (player);
								return;
							}
						}

						SingletonBehaviour<AudioManager>.Instance().Play (m_soundEatCharacter, transform);
						SetState(Crocodile.eState.kIdle);
				}

		}
	}

	/// <summary>
	/// Reactivates the character before passing its CCollider to the base trigger handler. If the
	/// character died, it is hidden again, marked as killed and stripped of its following effect;
	/// otherwise the cactus check decides whether the crocodile turns sick.
	/// </summary>
	public void	KillCharacter (CharacterBase character)
	{
		if (character == false)
		{
			return ;
		}

		character.gameObject.SetActive (true);

		base.OnTriggerEnter2D (character.CCollider);

		if (character.IsDead ())
		{
			character.gameObject.SetActive (false);
			m_isKilledCharacter = true;
			BarrelRoom.DestroyFollowingVFX (character.gameObject);
		}
		else
		{
			CheckToSick (character);	
		}
	}
}
