/*
 * With probability m_ratio, records a key drop in RoomManager at this object's position relative
 * to the tail room; no object is spawned here.
 */
using UnityEngine;

public class SkillDropKey : SkillBase
{
    public float m_ratio                            = 1.0f;
    protected DropItem.DropItemID m_itemID          = DropItem.DropItemID.DropItemKey;

    public void DropObject()
    {
        // 概率。
        float rate = Random.Range(0.0f, 1.0f);
        // The roll includes both 0 and 1, so the default m_ratio of 1.0 always drops, while 0
        // drops only on a roll of exactly 0.
        if (m_ratio < rate)
        {
            return;
        }

        Room tailRoom = Helper.GetGameController().GetTailRoom();
        if (tailRoom != null)
        {
            Vector3 offset = transform.position - tailRoom.transform.position;
            DropItem dropItem = new DropItem();
            dropItem.m_roomID = tailRoom.GetRoomID();
            dropItem.m_itemID = m_itemID;
            dropItem.m_pos = offset;

            RoomManager roomManager = Helper.GetRoomManager();
            if (roomManager != null)
            {
                roomManager.AddDropItem(dropItem);
            }
        }
    }
}
