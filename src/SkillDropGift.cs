/*
 * Drops a gift item at the character's position in the active room. The drop is recorded with
 * RoomManager, and one second later the matching prefab is spawned two units to the left. Start
 * reads a coin ratio from the character's skill level, which is used only for coin boxes.
 * CreateObject loads the prefab by item ID, parents it to the active room, disables its collider,
 * and fills any CoinBox with a share of the level's coins.
 */
using UnityEngine;

public class SkillDropGift : SkillBase
{
    protected float m_ratio;
    public DropItem.DropItemID m_itemID                             = DropItem.DropItemID.DropItemCoinBox;
    protected Vector3 m_tmpPos = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    /// <summary> one-shot </summary>
    void Init()
    {
        CharacterBase ch = GetComponent<CharacterBase>();
        CharacterManager.CharacterSkill.SkillLevel skillLv = ch.GetSkillLevelInfo();
        if (skillLv != null)
        {
            if (m_itemID == DropItem.DropItemID.DropItemCoinBox)
            {
                // Ratio is read from the skill level's attribute table; for other item IDs,
                // m_ratio stays 0.
                m_ratio = skillLv.m_skillAttributes["Ratio"];
            }
        }
    }

    public void DropObject()
    {
        // 没有金币。
        if (Helper.GetGameController().GetLevelCoinCount() == 0 && m_itemID == DropItem.DropItemID.DropItemCoinBox)
        {
            return;
        }

        Room tailRoom = Helper.GetGameController().GetActiveRoom();
        if (tailRoom != null)
        {
            // 计算出降落点的偏移位置。
            Vector3 offset = transform.position - tailRoom.transform.position;

            // 创建一个DropItem结构体。
            DropItem dropItem = new DropItem();
            dropItem.m_roomID = tailRoom.GetRoomID();
            dropItem.m_itemID = m_itemID;
            // The drop is stored relative to the room's origin, not in world space.
            dropItem.m_pos = offset;

            // 加入RoomManager列表。
            RoomManager roomManager = Helper.GetRoomManager();
            if (roomManager != null)
            {
                roomManager.AddDropItem(dropItem);
            }

            // 请求物体创建完成，立刻移动它到monster之后。
            m_tmpPos = transform.position - Vector3.right * 2.0f;
            // Invoke calls CreateObject by its name string, so renaming that method stops the
            // spawn without any compile error.
            Invoke("CreateObject", 1.0f);
        }
    }

    GameObject GetPrefab()
    {
        string path = string.Empty;
        switch (m_itemID)
        {
            case DropItem.DropItemID.DropItemRebirthFlower:
                path = "SceneObjects/Skills/RebirthFlower";
                break;
            case DropItem.DropItemID.DropItemCoinBox:
                path = "SceneObjects/Skills/DropCoinBox";
                break;
            case DropItem.DropItemID.DropItemHeart:
                path = "SceneObjects/Skills/OneRevive";                
                break;
            case DropItem.DropItemID.DropItemPortal:
                path = "SceneObjects/Skills/ItemPortal";
                break;
            default:
                break;
        }

        // Item IDs without a case leave path empty and return null.
        if (path.Length > 0)
        {
            return Resources.Load(path) as GameObject;
        }
        return null;
    }

    protected void CreateObject()
    {
        GameObject obj = Instantiate(GetPrefab()) as GameObject;
        GameController gameController = Helper.GetGameController();
        if (obj && gameController != null)
        {
            obj.transform.SetParent(gameController.GetActiveRoom().transform);
            obj.transform.position = m_tmpPos;
            obj.GetComponent<Collider2D>().enabled = false;

            CoinBox coinBox = obj.GetComponent<CoinBox>();
            if (coinBox)
            {
                // The coin count is level coins times ratio plus one, truncated: with 37 coins and
                // a ratio of 0.2, 7.4 + 1 = 8.4 gives 8.
                coinBox.SetCoin(m_itemID, (int)(Helper.GetGameController().GetLevelCoinCount() * m_ratio + 1.0f));
            }
        }
    }
}
