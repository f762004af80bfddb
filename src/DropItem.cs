using UnityEngine;

/// <summary>
/// An item a skill dropped in a room (gift box, key, heart, portal, rebirth flower). It is kept
/// in PlayerPrefs, one entry per item ID, so a later run finds it in the same room.
/// </summary>
public class DropItem
{
    public enum DropItemID
    {
        // 0 is no item: RoomManager.DeleteDropItem ignores IDs of 0 or less.
        DropItemKey = 1,
        DropItemRebirthFlower,
        DropItemCoinBox,
        DropItemHeart,
        DropItemPortal,
    }

    private const string KEY_ROOM_ID = "RoomID";
    private const string KEY_POS_X = "PosX";
    private const string KEY_POS_Y = "PosY";
    private const string KEY_POS_Z = "PosZ";

    public DropItemID m_itemID;
    public int m_roomID;
    public Vector3 m_pos;   // offset from the room's position

    public void Reset()
    {
        m_roomID = 0;
        m_pos = Vector3.zero;
    }

    public static bool HasKey(DropItemID itemID)
    {
        return PlayerPrefs.HasKey(Key(itemID, KEY_ROOM_ID));
    }

    public void Load()
    {
        m_roomID = PlayerPrefs.GetInt(Key(m_itemID, KEY_ROOM_ID), 0);
        m_pos = new Vector3(PlayerPrefs.GetFloat(Key(m_itemID, KEY_POS_X), 0f),
                            PlayerPrefs.GetFloat(Key(m_itemID, KEY_POS_Y), 0f),
                            PlayerPrefs.GetFloat(Key(m_itemID, KEY_POS_Z), 0f));
    }

    public void Save()
    {
        PlayerPrefs.SetInt(Key(m_itemID, KEY_ROOM_ID), m_roomID);
        PlayerPrefs.SetFloat(Key(m_itemID, KEY_POS_X), m_pos.x);
        PlayerPrefs.SetFloat(Key(m_itemID, KEY_POS_Y), m_pos.y);
        PlayerPrefs.SetFloat(Key(m_itemID, KEY_POS_Z), m_pos.z);
    }

    public void ClearData()
    {
        PlayerPrefs.DeleteKey(Key(m_itemID, KEY_ROOM_ID));
        PlayerPrefs.DeleteKey(Key(m_itemID, KEY_POS_X));
        PlayerPrefs.DeleteKey(Key(m_itemID, KEY_POS_Y));
        PlayerPrefs.DeleteKey(Key(m_itemID, KEY_POS_Z));
    }

    // For example "DropItemDropItemKeyRoomID", in the style of CoinBox's per-item keys.
    private static string Key(DropItemID itemID, string field)
    {
        return "DropItem" + itemID + field;
    }
}
