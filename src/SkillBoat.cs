/*
 * A god-mode boat skill: IsEffective accepts the active room only when the skill is idle and the
 * room ID is 2 or 14, moving the water top behind the player in room 2. Movement is forced
 * rightward, and EndEffect ends the state and returns the host to swimming.
 */
using UnityEngine;

public class SkillBoat : GodModeBase {
    public SkillBoat()
    {
        
    }

    // 当前房间是否有效
    public bool IsEffective()
    {
        // Returns false while the effect is running or after it has been used, whatever the room.
        if (!m_isEffective && !m_isUsed)
        {
            Room kCurRoom = Helper.GetGameController().GetActiveRoom();
            if (kCurRoom != null)
            {
                int rID = kCurRoom.GetRoomID();
                if (rID == 2)
                {
                    // 水面层级放到角色后面
                    Transform tWaterNode = kCurRoom.transform.FindChild("Art/water_top");
                    if (tWaterNode)
                    {
                        SetSortingLayer.SetLayer(tWaterNode, "PlayerBack");
                    }

                    return true;
                }
                else if (rID == 14)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // 处理方向
    protected override void ModifyDirection()
    {
        m_direction = Vector3.right;
    }

    // 干掉当前技能作用效果
    public void EndEffect()
    {
        if (!m_isEffective)
        {
            return;
        }

        SetState(eState.STATE_END);

        // Clearing m_isUsed here makes the skill available again after it ends.
        m_isUsed = false;

        // 恢复移动状态，否则人物失去控制
        m_host.SetState(CharacterBase.eCharacterState.STATE_SWIMMING);
    }

    // 是否在当前页面下技能有效
    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        // 只有鱼缸和木桶两个房间能够使用
        if (roomType == RoomManager.RoomType.FISH_TANK || roomType == RoomManager.RoomType.BARREL_ROOM)
        {
            return true;
        }
        return false;
    }
}
