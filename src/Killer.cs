/*
 * Kills the player character on contact unless a protection takes the hit. Check tests the
 * character's skills and items in a fixed order and returns at the first one that applies.
 * Otherwise it calls Die, and if the game's character is then dead it sends KilledTheCharacter
 * upwards with this Killer so that hazards on parent objects can react.
 */
using UnityEngine;


[RequireComponent(typeof(Collider2D))]
public class Killer : MonoBehaviour 
{
	private const string MESSAGE_KILLED_CHARACTER = "KilledTheCharacter";


	[SerializeField]protected CharacterBase.eCharacterDeathCause deathCause;

	protected bool m_isScaled;

	/// <summary>
	/// Falls back to this object when no host is assigned.
	/// </summary>
	public GameObject Host{
		get{
			if (m_host != null) {
				return m_host;
			}
			return gameObject;
		}
	}
	private Vector2 m_killedPoint;
	public Vector2 KilledPoint{
		get{ return m_killedPoint; }
	}
	public CharacterBase.eCharacterDeathCause DeathCause{
		get{ return deathCause; }
	}
	[SerializeField]protected GameObject m_host;

	public virtual void OnCollisionEnter2D(Collision2D other)
	{
		Check(other.gameObject);
	}
		
	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		Check(other.gameObject);
	}
	/// <summary>
	/// The order of the checks decides which protection is used when several apply. An eat skill,
	/// for example, wins over a shield, so reordering the checks changes gameplay.
	/// </summary>
	private void Check(GameObject other){
		if(other.CompareTag("Player"))
		{
			CharacterBase character = other.GetComponentInParent<CharacterBase>();
			if (character)
			{

				SkillEatFish skillEatFish = character.GetComponent<SkillEatFish>();
				if (skillEatFish != null && skillEatFish.CanEat(this))
				{
					return;
				}

				SkillEatKiller skillEatKiller = character.GetComponent<SkillEatKiller>();
				if (skillEatKiller != null && skillEatKiller.CanEat(this))
				{
					return;
				}

				SkillEffectKiller skillEffectKiller = character.GetComponentInChildren<SkillEffectKiller>();
				if (skillEffectKiller != null && skillEffectKiller.CanEffect(this))
				{
					skillEffectKiller.TakeEffect (base.gameObject);//base.gameObject of Killer
					return;
				}

				SkillShield skillShield = character.GetComponent<SkillShield>();
				if (skillShield != null && skillShield.IsEffective(deathCause))
				{
					skillShield.LoseEffect();
					// The shield is spent and this killer's collider is switched off, so the same
					// hazard cannot hit again straight away.
					GetComponent<Collider2D> ().enabled = false;
					return;
				}

				SkillCactus skillCactus = character.GetComponent<SkillCactus>();
				if (skillCactus && skillCactus.IsEffective(this))
				{
					skillCactus.SetEaten();
					return;
				}

				SkillKid skillKid = character.GetComponent<SkillKid>();
				if (skillKid && skillKid.IsGod ())
				{
					return;
				}

				ItemOneRevive itemOneRevive = character.GetComponentInChildren<ItemOneRevive>();
				if (itemOneRevive != null && itemOneRevive.IsEffective(deathCause))
				{
					itemOneRevive.DestroySelf();
					return;
				}

				if(character.GetState() == CharacterBase.eCharacterState.STATE_GOD)
				{
					return;
				}
				character.Die(this, null);

				// The character is fetched again from the game controller, so the message is sent
				// only if the current character really died.
				character = Helper.GetGameController().GetCharacter();
				if ( character && character.IsDead() ) 
				{
					//Send message if he's dead
					SendMessageUpwards( MESSAGE_KILLED_CHARACTER, this, SendMessageOptions.DontRequireReceiver );
				}
			}

			// This is reached only when no protection returned early. The sound is not restarted
			// while it is already playing, and ResetAudio stops it two seconds later.
			if(GetComponent<AudioSource>() != null && !GetComponent<AudioSource> ().isPlaying)
			{
				GetComponent<AudioSource> ().Play ();
				Invoke ("ResetAudio", 2f);
			}
		}	
	}

	void ResetAudio()
	{
		if(GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying)
		{
			GetComponent<AudioSource> ().Stop ();
		}
	}

	public bool IsScaled()
	{
		return m_isScaled;
	}

	public void SetScaled(){
		m_isScaled = true;
	}
}
