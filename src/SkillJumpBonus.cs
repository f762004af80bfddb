/*
 * Counts a combo through the SkillCombo base each time OnJump is called, and reports itself
 * effective only for the laser, kitchen and giant rooms.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
public class SkillJumpBonus : SkillCombo
{	
	/// <summary>
	/// Filled only by the constructor and read by IsEffectiveNextRoom.
	/// </summary>
	protected List<RoomManager.RoomType> m_effectiveRooms;
	
	public SkillJumpBonus()
	{
		//开启技能
		List<RoomManager.RoomType> effectiveRooms = new List<RoomManager.RoomType>();
		effectiveRooms.Add(RoomManager.RoomType.LASER_ROOM);
		effectiveRooms.Add(RoomManager.RoomType.KITCHEN_ROOM);
		effectiveRooms.Add(RoomManager.RoomType.GIANT_ROOM);
		m_effectiveRooms = effectiveRooms;
	}
	public void OnJump()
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
