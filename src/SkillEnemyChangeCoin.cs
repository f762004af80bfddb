/*
 * When a non-player collider enters this object's trigger and carries a Killer that is not yet
 * scaled and whose death cause is listed, that killer is marked scaled and, with probability
 * m_effectProbability, turned into coins. Its Host is destroyed, coins are generated at its
 * position, and a short turn-to-gold effect and sound play. The constructor fixes the killer list
 * and the rooms that IsEffectiveNextRoom accepts.
 */
using UnityEngine;
using System.Collections.Generic;
public class SkillEnemyChangeCoin : SkillBase
{
	public GameObject m_vfxTurnToGold;
	/// <summary>
	/// Compared with a uniform roll in [0, 1] using &lt;=, so 1.0 always converts.
	/// </summary>
	public float m_effectProbability;
	[SerializeField]
	private AudioClip m_audioChangeCoin;

	/// <summary>
	/// Held as ints, so the trigger check casts DeathCause before looking it up.
	/// </summary>
	protected List<int> m_killerTypeList;
	protected List<RoomManager.RoomType> m_effectiveRooms;

	/// <summary>
	/// m_effectProbability is public and serialized, so a value saved on the object replaces the
	/// one set here; the two lists are not serialized and keep these contents.
	/// </summary>
	public SkillEnemyChangeCoin()
	{
		m_effectProbability = 1.0f; //发动概率
		List<int> killertypelist = new List<int>();
		// CAPSICAN, SPIDER and SPIDERWEB have no eCharacterDeathCause member; the chaser does.
		killertypelist.Add((int)CharacterBase.eCharacterDeathCause.DEATH_CAUSE_CHASER);
		m_killerTypeList = killertypelist;
		//开启技能
		List<RoomManager.RoomType> effectiveRooms = new List<RoomManager.RoomType>();
		effectiveRooms.Add(RoomManager.RoomType.BEE_HIVE_ROOM);
		effectiveRooms.Add(RoomManager.RoomType.FISH_TANK);
		effectiveRooms.Add(RoomManager.RoomType.GHOST_ROOM);		
		effectiveRooms.Add(RoomManager.RoomType.ZIP_LINE_TOUR_ROOM);
		m_effectiveRooms = effectiveRooms;
	}
	void  OnTriggerEnter2D (Collider2D other)
	{
		//碰到角色不触发
		if(other.CompareTag("Player"))
		{
			return;
		}
		Killer killer = other.GetComponentInChildren<Killer>();
		if (killer != null) {
			// SetScaled runs before the roll, so each killer gets a single chance even when the
			// roll fails.
			if (!killer.IsScaled () && 
			    m_killerTypeList.Contains ((int)killer.DeathCause)) {
				killer.SetScaled ();
				float prob = UnityEngine.Random.Range (0.0f, 1.0f);
				if (prob <= m_effectProbability) {
					CoinSequence.GenerateCoin (killer.transform.position);
					// Destroys the killer's Host rather than only the Killer object.
					Destroy (killer.Host);
					GameObject TTGVFX = GameObject.Instantiate (m_vfxTurnToGold) as GameObject;
					if (TTGVFX != null) {
						TTGVFX.transform.position = killer.transform.position;
						Destroy (TTGVFX, 0.6f);
						SingletonBehaviour<AudioManager>.Instance ().Play (m_audioChangeCoin, TTGVFX.transform);
					}
				}
			}
		}
	}
	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if (m_effectiveRooms.Contains (roomType)) {
			return true;
		}
		return false;
	}
}
