/*
 * Drives a portal drop item whose remaining-use count is kept in PlayerPrefs under the item ID
 * followed by "SurplusTimes". On Start the count is read and saved back, and the portal may move
 * to the active room's entrance marker. When a player enters its trigger, an exit portal is made
 * at the room's exit marker and the player is moved beside it. A teleport event is then sent. Once
 * the count drops below 1, the drop item is removed through the room manager.
 */
using UnityEngine;

public class ItemPortal : MonoBehaviour
{
    /// <summary>
    /// 剩余使用次数
    /// </summary>
    private const string SURPLUS_TIMES = "SurplusTimes";
    private const string ENTERANCE_NAME = "PortalEntrance";
    private const string EXIT_NAME = "PortalExit";
    public DropItem.DropItemID m_itemID = DropItem.DropItemID.DropItemPortal;
    /// <summary>
    /// 最大传送次数
    /// </summary>
    public int m_maxTimes = 2;
    /// <summary>
    /// 传送出口预制体
    /// </summary>
    public GameObject m_prafabExit;
    /// <summary>
    /// 传送出口
    /// </summary>
    protected GameObject m_exit;
    /// <summary>
    /// 剩余传送次数
    /// </summary>
    protected int m_times;

    private void Start()
    {
        Init();

    }

    /// <summary>
    /// Finds a named child of the active room. A missing room or child yields Vector3.zero, which
    /// puts the object at the world origin.
    /// </summary>
    Vector3 GetPos(string name)
    {
        RoomBase r = (RoomBase)Helper.GetGameController().GetActiveRoom();
        if (r != null)
        {
            Transform t = r.transform.FindChild(name);
            if (t)
            {
                Debug.Log(t.position);
                return t.position;
            }
        }
        return Vector3.zero;
    }

    void Init()
    {
        //读取传送数据
        m_times = PlayerPrefs.GetInt(m_itemID.ToString() + SURPLUS_TIMES, 0);
        //为0时，为第一次生成传送门
        if (m_times == 0)
        {
            m_times = m_maxTimes;
        }
        else//不为0传送 
        {
            m_times--;
            transform.position = GetPos(ENTERANCE_NAME);
        }
        //保存剩余次数
        PlayerPrefs.SetInt(m_itemID.ToString() + SURPLUS_TIMES, m_times);
        //清除物品
        DeleteSelf();
    }

    void CreateExitPortal()
    {
        RoomBase r = (RoomBase)Helper.GetGameController().GetActiveRoom();
        if (r !=null)
        {
            r.OnEnterActionZone();
            r.OnExitActionZone();
            m_exit = Instantiate(m_prafabExit);
            m_exit.transform.SetParent(transform);
            m_exit.transform.localScale = Vector3.one;
            // The position is set after parenting, so it takes the exit marker's world position
            // whatever this portal's own transform is.
            m_exit.transform.position = GetPos(EXIT_NAME);

        }
    }

    void TransferObject()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            CharacterBase cha = other.GetComponentInParent<CharacterBase>();
            if (cha)
            {
                CreateExitPortal();
                if (m_exit != null)
                {
                    cha.transform.position = m_exit.transform.position+Vector3.right;
                    PlayerEventParam pe;
                    pe = new PlayerEventParam();
                    pe.pe = RoDPlayerEvent.PE_TELEPORT;
                    pe.chaid = cha.GetCharacterID();
                    Singleton<PlayerEventMgr>.Instance().SendEvent(pe);
                }
            }
        }
    }

    private void OnDestroy()
    {
        DeleteSelf();
    }

    /// <summary>
    /// 传送无剩余次数之后消除物体
    /// </summary>
    void DeleteSelf()
    {
        if (m_times < 1)
        {
            //delete
            RoomManager rm = Helper.GetRoomManager();
            if (rm != null)
            {
                rm.DeleteDropItem(m_itemID);
            }
        }
    }
}
