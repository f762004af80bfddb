/*
 * Swaps the player for another unlocked character for a while, after a set number of rooms.
 * CountRoom counts non-transition rooms and schedules ChangeOtherChar. That method spawns the
 * other character and tags it with a Skill72ChangeFake that refers back here. It also starts some
 * of the new character's skills, makes it the controlled character and hides this one. ShowSelf
 * later brings this character back at the fake's position.
 */
using UnityEngine;

public class Skill72Change : SkillBase {

	[SerializeField]
	private int					m_changeRoomNum		= 1;
	[SerializeField]
	private int					m_holdRoomNum		= 1;

	protected int				m_roomCount;
	protected bool				m_isUsed;
	protected CharacterBase		m_host;

	void Start()
	{
		m_host			= GetComponent<CharacterBase>();
		if ( m_host == null )
		{
			Debug.LogError("Character is miss!!!");
		}
	}

	private int GetRandomCharacterID()
	{
		int[] unLockedIndex	= Helper.GetCharacterManager().GetUnlockedIndexes().ToArray();
		// With one or no unlocked characters there is nobody to swap to, so -1 is returned.
		if ( unLockedIndex.Length > 1 )
		{
			int index			= Random.Range(0, unLockedIndex.Length);
			// Draws again until the pick differs from the current character.
			while (unLockedIndex[index] == m_host.GetCharacterID())
			{
				index			= Random.Range(0, unLockedIndex.Length);
			}
			return unLockedIndex[index];
		}
		return -1;
	}

	public void ChangeOtherChar()
	{
		int charID	= GetRandomCharacterID();
		GameObject charPrefab	= Helper.GetCharacterManager().GetCharacterPrefab(charID);
		// When no prefab is found, it returns without hiding the host.
		if ( charPrefab == null )
		{
			return ;
		}

		GameObject swapChar			= Instantiate(charPrefab) as GameObject;
		Vector3 position	= transform.position;
		
		swapChar.transform.position	= position;

		CharacterBase character		= swapChar.GetComponent<CharacterBase>();
		GameController gameController	= Helper.GetGameController();
		if ( character != null && gameController != null && m_host != null )
		{
			character.InitCharacter(charID);
			AddFakeSign(character);
			CheckLaunchSkill(character);

			gameController.SetCharacter(character);
			gameController.SetCameraFollow(0.125f, 0f, 0.2f, 0.2f);

			HideSelf();
		}
	}

	public void AddFakeSign(CharacterBase kCharacter)
	{
		if ( kCharacter == null )
			return ;
		Skill72Change change	= kCharacter.GetComponent<Skill72Change>();
		// Characters that carry their own Skill72Change get no fake marker.
		if ( change )
			return ;
		Skill72ChangeFake changFake	= kCharacter.GetComponent<Skill72ChangeFake>();
		if ( changFake == null )
			changFake	= kCharacter.gameObject.AddComponent<Skill72ChangeFake>();
		// The fake receives this component, the host's ID and the number of rooms to hold.
		if ( changFake )
			changFake.Init(this, m_host.GetCharacterID(), m_holdRoomNum);
	}

	private void CheckLaunchSkill(CharacterBase kCharacter)
	{
		if ( kCharacter != null )
		{
			RoomBase room = Helper.GetGameController().GetActiveRoom() as RoomBase;
			// Skills are started only when the active room is a RoomBase.
			if ( room == null )
				return ;
			SkillZoomOut zoomOut	= kCharacter.GetComponent<SkillZoomOut>();
			if ( zoomOut != null )
			{
				zoomOut.CountRoom();
			}
			SkillEatKiller eatKiller	= kCharacter.GetComponentInChildren<SkillEatKiller>();
			if ( eatKiller != null )
			{
				eatKiller.TakeEffect();
			}
			SkillEffectKiller effectKiller	= kCharacter.GetComponentInChildren<SkillEffectKiller>();
			if ( effectKiller != null )
			{
				effectKiller.Launch();
			}
		}
	}

	private void HideSelf()
	{
		m_host.gameObject.SetActive(false);
	}

	public void	ShowSelf(CharacterBase kFake)
	{
		// Clearing m_isUsed lets CountRoom trigger another swap.
		m_isUsed		= false;
		m_host.gameObject.SetActive(true);
		GameController gameController = Helper.GetGameController();
		if ( gameController )
		{
			gameController.SetCharacter(m_host);
			gameController.SetCameraFollow(0.125f, 0f, 0.2f, 0.2f);
		}
		if ( kFake )
		{
			CharacterBase.eCharacterState state	= kFake.GetState();
			m_host.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
			m_host.transform.position			= kFake.transform.position;
		}
	}

	public bool CountRoom(Room kRoom)
	{
		if ( kRoom is TransitionRoom )
			return false;
		m_roomCount++;
		// The counter resets on a swap; e.g. with m_changeRoomNum 1, the first non-transition room
		// triggers it.
		if ( (m_roomCount == m_changeRoomNum) && !m_isUsed )
		{
			m_roomCount	= 0;
			m_isUsed	= true;
			Invoke("ChangeOtherChar", 0.3f);	
			return true;
		}
		return false;
	}
	
	public override bool IsEffectiveNextRoom (RoomManager.RoomType roomType)
	{
		// Returns true only when the skill is unused and the counter is one short of
		// m_changeRoomNum, so the next counted room will trigger the swap.
		if ( m_isUsed || m_roomCount != (m_changeRoomNum - 1) )
			return false;
		return true;
	}
}
