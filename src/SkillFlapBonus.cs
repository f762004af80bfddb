/*
 * Counts a combo through the SkillCombo base each time OnFlap is called, and reports itself
 * effective only for the ghost and slime rooms.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
public class SkillFlapBonus : SkillCombo
{	
	/// <summary>
	/// Filled only by the constructor and read by IsEffectiveNextRoom.
	/// </summary>
	protected List<RoomManager.RoomType> m_effectiveRooms;
	
	public SkillFlapBonus()
	{
		//开启技能
		List<RoomManager.RoomType> effectiveRooms = new List<RoomManager.RoomType>();
		effectiveRooms.Add(RoomManager.RoomType.GHOST_ROOM);
		effectiveRooms.Add(RoomManager.RoomType.SLIME_ROOM);
		m_effectiveRooms = effectiveRooms;
	}
	public void OnFlap()
	{
		OnCombo();
	}
	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if (m_effectiveRooms.Contains (roomType)) {
			return true;
		}
		return false;
	}
}
