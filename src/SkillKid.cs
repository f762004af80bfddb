using UnityEngine;

/// <summary>
/// The kid born from a dying parent (SkillBirthKid): it starts its life in an invincible sprint
/// through m_roomCout rooms. It is born in motion, so it skips the rise and sprints at once.
/// </summary>
public class SkillKid : GodModeBase {

	public override void Init()
	{
		base.Init();
		m_isUseRiseAction = false;
	}

	// The kid only gets its one sprint at birth; afterwards it favours no room.
	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		return !m_isUsed;
	}
}
