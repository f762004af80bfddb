/*
 * Runs the in-game mission system on a scene component found on the "Global" object, and holds two
 * mission models side by side. The first is driven by the CSV config: MissionInfo rows are sorted
 * into locked, cooling and available lists, a fixed number of MissionDataCounter slots are filled
 * from the available pool, and MissionEvent calls reach the counters through the static OnEvent. A
 * countdown coroutine decides when a fresh set may be picked. Counters, countdown and cooldown
 * counts are saved to PlayerPrefs as a three-line string. The second model builds RoDMission
 * objects from the XML asset and drives them from Update and from player and game events, moving
 * them through pool, current, stage and completion lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;//字典
using System;
using System.Text;
using System.Globalization;

/// <summary>
/// Static entry points go through Instance and do nothing when no instance is found. Init must run
/// before the counter lists, the pools or the RoDMission lists are used by the instance methods.
/// </summary>
public class MissionManager : MonoBehaviour {

    /// <summary>
    /// Separates the timestamp from the remaining seconds on the first save line, the counter
    /// strings on the second and the id|count pairs on the third.
    /// </summary>
    public const char ROOT_SPLIT_CHAR = ',';//数据读取的根分隔符：逗号
    /// <summary>
    /// Separates a mission id from its remaining cooldown count inside each pair on the third save
    /// line.
    /// </summary>
    public const char SUB_SPLIT_CHAR = '|';//数据读取的子分隔符：竖线
    /// <summary>
    /// Ends each of the three save lines and splits the CSV into rows together with BR_R.
    /// </summary>
    public const string BR_N = "\n";//换行符,和 \r
    public const string BR_R = "\r";//换行符,和 \n
    public const string TEXT_COLOR_YELLOW = "#FFDC00FF";//任务描述高亮：黄色
    public const string TEXT_COLOR_GREY = "#7D7D7DFF";//灰色
    public const string TEXT_COLOR_WHITE = "#FFFFFFFF";//白色
    public const string TEXT_COLOR_GREEN = "#2AFF00FF";//绿色
    /// <summary>
    /// PlayerPrefs key for the three-line string written by SaveAll, read by LoadAll and
    /// MissionDataString, and emptied by CleanData.
    /// </summary>
    public const string MISSION_DATA_KEY = "rod_mission_data";
    /// <summary>
    /// 任务 XML 文件
    /// </summary>
    [SerializeField]
    public TextAsset MissionXML;
    /// <summary>
    /// 任务CFG(CSV) 文件
    /// </summary>
    [SerializeField]
    TextAsset m_missionCSV;
    /// <summary>
    /// Cached instance, set by Start or found lazily by the Instance getter.
    /// </summary>
    static MissionManager m_instance;
    /// <summary>
    /// Makes Init a one-time call; later calls do nothing.
    /// </summary>
    bool m_initialized;
    /// <summary>
    /// Raw counter strings from the second save line, held from LoadAll until LoadLastMissions
    /// consumes them and sets this back to null. While it is non-null, InitAllMissions restores
    /// counters instead of picking new ones.
    /// </summary>
    string[] m_loadedCounterData;//读到的进度器记录
    /// <summary>
    /// Every CSV row that parsed to a MissionInfo, in file order; serialized so it can be seen in
    /// the inspector.
    /// </summary>
    [SerializeField]List<MissionInfo> m_infoList;
    /// <summary>
    /// Id lookup for the same rows; a repeated id in the CSV makes Dictionary.Add throw during
    /// InitMissionCFG.
    /// </summary>
    Dictionary<int, MissionInfo> m_infoDic;
    Transform m_counterNode;//计数器节点
    /// <summary>
    /// Reset by PickRandomMissions and LoadLastMissions, raised by OnMissionComplete and capped
    /// there at ACTIVE_MISSION_NUM.
    /// </summary>
    int m_completeNum;//已经完成的任务数
    /// <summary>
    /// One counter per active slot; each counter's m_indexInList equals its position here.
    /// </summary>
    List<MissionDataCounter> m_counterList;
    /// <summary>
    /// Missions that can be drawn: active in the CSV, unlocked, not cooling and not held by a
    /// counter.
    /// </summary>
    List<MissionInfo> m_missionPool;
    /// <summary>
    /// Active missions whose IsLocked was true when the pool was built; CheckUnlockMissions moves
    /// them into the pool once they unlock.
    /// </summary>
    List<MissionInfo> m_lockedMissions;
    List<MissionInfo> m_pickedMissions;//已领取的任务
    List<MissionInfo> m_cooldownMissions;//冷却中的任务
    /// <summary>
    /// Each value drops by one per completed mission in DispatchCooldownPeriod, and the mission
    /// returns to the pool at zero. Filled from the third save line before InitMissionPool reads
    /// it.
    /// </summary>
    Dictionary<int, int> m_cdpMissionDic;//Key: MissionID, Value: CooldownPeriod（冷却进行中的任务）
    int m_totalCoins;//关卡内收集金币总数
    /// <summary>
    /// Added to on each GetCoin and reset to zero on each ExitRoom, so it holds the coins for the
    /// current room only.
    /// </summary>
    int m_getCoins;//已收集到的金币数
    int m_curRoomID;
    int m_curCharID;
    Room m_curRoom;
    int m_startTimeSpan;
    /// <summary>
    /// Seconds left in the running countdown. While it is positive, InitAllMissions will not draw a
    /// new set. OnCountDown ticks it down, SyncPassedTime also subtracts from it, and StopCooldown
    /// sets it to zero.
    /// </summary>
    float m_remainTime;
    /// <summary>
    /// Remaining seconds restored by LoadAll; OnCountDown uses it once as its starting value and
    /// then clears it.
    /// </summary>
    float m_lastRemainTime;
    /// <summary>
    /// Tick length of the countdown, set to 0.5 s in Init.
    /// </summary>
    float m_cdInterval;
    /// <summary>
    /// True from StartCooldown until StopCooldown, that is, while OnCountDown is meant to run.
    /// </summary>
    bool m_isOnCooldown;
    #region New System
    [SerializeField]
    List<RoDMission> missionInstances = new List<RoDMission>();
    /// <summary>
    /// Filled by EnqueueCompeletedMission and drained one at a time by DequeueCompeleteMission,
    /// which also grants the reward.
    /// </summary>
    Queue<RoDMission> m_compeleteMissionQueue = new Queue<RoDMission>();//复活成功时才会取出该列表中的数据放到 m_stageMissions
    List<RoDMission> m_stageMissions = new List<RoDMission>();//复活成功时才会清除列表记录
    /// <summary>
    /// Filled by PickNewMission; StageMissions moves its entries into m_stageMissions and empties
    /// it.
    /// </summary>
    List<RoDMission> m_newMissions = new List<RoDMission>();//提前判定解锁的任务，与 m_stageMissions 一同完成
    /// <summary>
    /// Length in seconds of a full countdown (21600 s is six hours). Init may replace it with the
    /// online config value "CooldownDuration".
    /// </summary>
    public static float COOLDOWN_DURATION = 21600f;
    /// <summary>
    /// Number of counter slots and of current RoDMissions. InitMissionPool sets it to 1 before the
    /// first completion and to 3 after, and RefreshCoolDown raises it from 1 to 3.
    /// </summary>
    public int ACTIVE_MISSION_NUM = 3;
    #endregion
    int m_newsNum;//新任务（newMission）数量记录
    //event
    public Action<long> onCooldown;//(long seconds)
    /// <summary>
    /// Called at the end of RefreshCoolDown, after a new set has been drawn and the countdown
    /// restarted.
    /// </summary>
    public Action onCooldonwRefresh;
    /// <summary>
    /// Looks up the scene object named "Global" on first use; yields null when that object or its
    /// MissionManager component is absent.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject obj_global = GameObject.Find("Global");
                if (obj_global != null)
                    m_instance = obj_global.GetComponent<MissionManager>();
            }

            return m_instance;
        }
    }
    #region 静态入口函数
    /// <summary>
    /// Reads TutorialManager.IsTeachMissionInfo. When it is false, OnMissionEvent drops events,
    /// OnActiveMissions does nothing and IsRewardEnabled is false.
    /// </summary>
    public static bool IsEnabled { get { return TutorialManager.IsTeachMissionInfo; } }

    /// <summary>
    /// Entry point for gameplay code; forwards the event and its optional payload to
    /// OnMissionEvent.
    /// </summary>
    public static void OnEvent(MissionEvent evt, object data = null)
    {
        if (Instance != null)
            Instance.OnMissionEvent(evt, data);
    }

    /// <summary>
    /// Subtracts elapsed seconds from a running countdown; it has no effect once the countdown has
    /// reached zero.
    /// </summary>
    public static void SyncLocalPassedTime(long deltaTime)
    {
        if (Instance != null)
            Instance.SyncPassedTime(deltaTime);
    }

    public static void Save()
    {
        if (Instance != null)
            Instance.SaveAll();
    }

    public static void Load()
    {
        if (Instance != null)
            Instance.LoadAll();
    }
    /// <summary>
    /// Static wrapper over GetCounterByIndex that yields null without an instance.
    /// </summary>
    public static MissionDataCounter GetCounter(int index)
    {
        if (Instance != null)
            return Instance.GetCounterByIndex(index);

        return null;
    }

    /// <summary>
    /// Finds a counter by its mission id (m_id), despite the parameter name; null when none matches
    /// or the list is absent.
    /// </summary>
    public MissionDataCounter GetCounterById(int index)
    {
        if (m_counterList != null)
        {
            foreach (MissionDataCounter mdc in m_counterList)
            {
                if (mdc.m_id == index)
                    return mdc;
            }
        }
        return null;
    }

    public static MissionInfo GetInfo(int infoId)
    {
        if (Instance != null)
            return Instance.GetInfoById(infoId);

        return null;
    }

    public static void CleanMissionData()
    {
        if (Instance != null)
            Instance.CleanData();
    }

    /// <summary>
    /// Raw access to the saved string under MISSION_DATA_KEY, with no parsing.
    /// </summary>
    public static string MissionDataString
    {
        get { return PlayerPrefs.GetString(MISSION_DATA_KEY); }
        set { PlayerPrefs.SetString(MISSION_DATA_KEY, value); }
    }

    /// <summary>
    /// Clears every cooldown and then runs activation. A new set is drawn there only if the
    /// countdown has already ended.
    /// </summary>
    public static void ResetAll()
    {
        if (Instance != null)
        {
            Instance.ResetAllMissionCooldownPeriod();
            Instance.OnActiveMissions();
        }
    }

    public static void ClearAllCooldownMissions()
    {
        if (Instance != null)
            Instance.ResetAllMissionCooldownPeriod();
    }
    /// <summary>
    /// True when at least one counter is still flagged as new.
    /// </summary>
    public static bool HasNews()
    {
        if (Instance != null && Instance.CountNewMissions() > 0)
            return true;

        return false;
    }

    public static void ClearNews()
    {
        if (Instance != null)
            Instance.ClearNewMissions();
    }

    /// <summary>
    /// True only when missions are enabled and at least one non-null counter reports
    /// IsRewardEnabled.
    /// </summary>
    public static bool IsRewardEnabled
    {
        get
        {
            if (!IsEnabled) return false;

            if (Instance != null && Instance.m_counterList != null)
            {
                for (int i = 0; i < Instance.m_counterList.Count; i++)
                {
                    MissionDataCounter counter = Instance.m_counterList[i];
                    if (counter != null && counter.IsRewardEnabled)
                        return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Counts the slots whose counter is not complete; returns 0 when there is no instance.
    /// </summary>
    public static int GetUncompleteNum()
    {
        int count = 0;
        if (Instance != null)
        {
            for (int i = 0, imax = Instance.m_counterList.Count; i < imax; i++)
			{
                if (!Instance.m_counterList[i].IsComplete)
                    count++;
			}
        }

        return count;
    }
    /// <summary>
    /// False for a missing or empty list. Otherwise true only when every counter is complete, for
    /// example 3 of 3.
    /// </summary>
    public bool IsAllComplete
    {
        get
        {
            if (m_counterList != null && m_counterList.Count > 0)
            {
                int num = 0;
                for (int i = 0; i < m_counterList.Count; i++)
                {
                    if (m_counterList[i].IsComplete)
                        num++;
                }
                return (num >= m_counterList.Count);
            }

            return false;
        }
    }
    #endregion
    #region Monobehaviour
    // Use this for initialization
    void Start()
    {
        // The first started instance registers itself unless the Instance getter has already found
        // one.
        if (m_instance == null)
            m_instance = this;
    }
    #endregion
    #region 初始化
    /// <summary>
    /// The call order matters. LoadAll must come before InitMissionPool, because building the pool
    /// reads the cooldown dictionary that LoadAll fills. InstantiateMissions must come before
    /// initMissions and initCurrentMissions, which work on the list it builds.
    /// </summary>
    public void Init()
    {
        if (!m_initialized)
        {
            string cooldownDuration = Yodo1SDK.OnlineValue("CooldownDuration");
            if (!string.IsNullOrEmpty(cooldownDuration))
            {
                // Parses with invariant culture and allows thousands separators, so "21,600" gives
                // 21600. TryParse writes its out argument even on failure, so a text that cannot
                // be parsed leaves the duration at 0.
                float.TryParse(cooldownDuration, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out COOLDOWN_DURATION);
            }

            // Parent object for the counter objects created in InitMissionPool and
            // RefreshCoolDown.
            GameObject objNode = new GameObject("MissionCounters");
            m_counterNode = objNode.transform;
            m_counterNode.SetParent(transform);
            m_totalCoins = 0;
            m_getCoins = 0;
            m_cdInterval = 0.5f;
            m_remainTime = 0;
            m_newsNum = 0;
            InitMissionCFG();
            LoadAll();
            InitMissionPool();
            InstantiateMissions();
            initMissions();
            initCurrentMissions();
            // Set before the player-event handler is attached below; that assignment replaces any
            // handler PlayerEventMgr already held.
            m_initialized = true;
            // 开始接收事件背包事件
            Singleton<PlayerEventMgr>.Instance().onSendEvent = new Action<PlayerEventParam>(this.OnGetPlayerEvent);
        }
        
    }
    /// <summary>
    /// 加载并初始化任务配置信息
    /// </summary>
    private void InitMissionCFG()
    {
        // Without a CSV asset the info list and dictionary stay null.
        if (m_missionCSV == null) return;

        m_infoList = new List<MissionInfo>();
        m_infoDic = new Dictionary<int, MissionInfo>();
        // Splitting on both \n and \r with empty entries removed turns CRLF endings into single
        // rows. The loop then starts at 1 to skip the header row.
        string[] datas = m_missionCSV.text.Split(new string[] { BR_N, BR_R }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 1, imax = datas.Length; i < imax; i++)
        {
            string line = datas[i];
            // Rows that MissionInfo.GetInfoByRaw cannot turn into an info come back as null and
            // are skipped.
            MissionInfo info = MissionInfo.GetInfoByRaw(line);
            if (info != null)
            {
                m_infoList.Add(info);
                m_infoDic.Add(info.m_id, info);
            }
        }
    }

    /// <summary>
    /// Builds the config on demand if it has not been loaded yet; unknown ids give null.
    /// </summary>
    public MissionInfo GetInfoById(int infoId)
    {
        if (m_infoDic == null) InitMissionCFG();
        if (m_infoDic != null)
        {
            if (m_infoDic.ContainsKey(infoId))
            {
                return m_infoDic[infoId];
            }
        }

        return null;
    }

    public MissionInfo GetInfoById(MissionID id)
    {
        return GetInfoById((int)id);
    }

    /// <summary>
    /// Each CSV mission marked active goes to exactly one list: locked if IsLocked, cooling if its
    /// id is in the loaded cooldown dictionary, otherwise the draw pool. The counter slots are then
    /// created and their onComplete is pointed at OnMissionComplete.
    /// </summary>
    private void InitMissionPool()
    {
            m_missionPool = new List<MissionInfo>();
            m_lockedMissions = new List<MissionInfo>();
            m_pickedMissions = new List<MissionInfo>();
            m_cooldownMissions = new List<MissionInfo>();
            
            if(m_cdpMissionDic == null)
            {
                m_cdpMissionDic = new Dictionary<int, int>();
            }

            for (int i = 0, imax = m_infoList.Count; i < imax; i++)
            {
                MissionInfo info = m_infoList[i];
                if (!info.m_isActive)//1:活动期间 0:非活动期间
                    continue;
                if (info.IsLocked)//任务被锁定
                {
                    m_lockedMissions.Add(info);
                }
                else
                {
                    //先加入待选池
                    if (m_cdpMissionDic.ContainsKey(info.m_id))
                    {
                        m_cooldownMissions.Add(info);
                    }
                    else
                    {
                        m_missionPool.Add(info);
                    }
                }
            }

            m_counterList = new List<MissionDataCounter>();
            // Before the first mission is ever completed, only one slot exists; this is the
            // tutorial case that GetCounterList and RefreshCoolDown also look at.
            if(!PlayerPrefsX.GetBool("FirstMission"))
            {
                ACTIVE_MISSION_NUM = 1;
            }
            else
            {
                ACTIVE_MISSION_NUM = 3;
            }
            for (int i = 0; i < ACTIVE_MISSION_NUM; i++)
            {
                MissionDataCounter counter = MissionDataCounter.GetCounter();
                counter.transform.SetParent(m_counterNode);
                counter.m_indexInList = i;
                counter.onComplete = OnMissionComplete;
                m_counterList.Add(counter);
            }
    }

    /// <summary>
    /// Missions that have since unlocked join the pool first. With an empty pool nothing happens.
    /// Saved counter data is restored if present; otherwise a new set is drawn only once the
    /// countdown has run out.
    /// </summary>
    public void InitAllMissions()
    {
        CheckUnlockMissions();
        if (m_missionPool.Count <= 0)
            return;

        if (m_loadedCounterData != null)
        {
            LoadLastMissions();
        }
        else if (m_remainTime <= 0)
        {
            PickRandomMissions();
        }
    }

    /// <summary>
    /// Missions held by the old set go back to the pool unless they are cooling. Then
    /// ACTIVE_MISSION_NUM missions are drawn without replacement, so the pool must hold at least
    /// that many. With a pool of 5 and 3 slots, the indexes come from [0,5), then [0,4), then
    /// [0,3).
    /// </summary>
    void PickRandomMissions()
    {
        m_completeNum = 0;
        MissionInfo info = null;
        //先重置已选择任务
        if (m_pickedMissions.Count > 0)
        {
            for (int i = 0; i < m_pickedMissions.Count; i++)
            {
                info = m_pickedMissions[i];
                if (!m_cdpMissionDic.ContainsKey(info.m_id))
                {
                    m_missionPool.Add(info);
                }
            }
        }
        m_pickedMissions.Clear();

        //随机选择任务
        for (int i = 0; i < ACTIVE_MISSION_NUM; i++)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is always
            // inside the list.
            int index = UnityEngine.Random.Range(0, m_missionPool.Count);
            info = m_missionPool[index];
            m_missionPool.RemoveAt(index);
            m_pickedMissions.Add(info);//已经被领取的任务
            MissionDataCounter counter = m_counterList[i];
            counter.Init(info);
            // Each new draw counts toward the new-missions tally.
            m_newsNum++;
        }
    }

    /// <summary>
    /// Restores each slot from its saved string. Slots with no saved string keep their current
    /// state and only log a warning. The first string that fails to parse ends the loop, and a
    /// fresh random set is drawn instead.
    /// </summary>
    void LoadLastMissions()
    {
        m_completeNum = 0;
        bool flag = true;
        for (int i = 0; i < ACTIVE_MISSION_NUM; i++)
        {
            MissionDataCounter counter = m_counterList[i];
            if (i < m_loadedCounterData.Length && !string.IsNullOrEmpty(m_loadedCounterData[i]))
            {
                flag = counter.InitDataWithString(m_loadedCounterData[i]);

                if (!flag)
                    break;

                // Restored missions leave the pool and are recorded as picked, so a later
                // PickRandomMissions can return them.
                m_missionPool.Remove(counter.m_info);
                m_pickedMissions.Add(counter.m_info);

                if (counter.IsComplete)
                {
                    m_completeNum++;
                }
            }
            else
            {
                Debug.LogWarning(">>>> Mission Counter is empty! Index: " + counter.m_indexInList);
            }
        }
        // Cleared so the saved strings are applied only once; later calls to InitAllMissions draw
        // new sets.
        m_loadedCounterData = null;

        if (!flag)
        {
            PickRandomMissions();
        }
    }
    #endregion
    /// <summary>
    /// Unlike GetInfoById, does not load the config on demand.
    /// </summary>
    public MissionInfo GetMissionInfo(int id)
    {
        if (m_infoDic.ContainsKey(id))
        {
            return m_infoDic[id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The index steps back after each removal so the element that moves into slot i is still
    /// checked. For example, with [A,B] where A has unlocked, A is removed, i becomes 0 again, and
    /// B is checked next.
    /// </summary>
    public void CheckUnlockMissions()
    {
        if (m_lockedMissions != null && m_lockedMissions.Count > 0)
        {
            for (int i = 0; i < m_lockedMissions.Count; i++)
            {
                MissionInfo info = m_lockedMissions[i];
                if (!info.IsLocked)
                {
                    m_lockedMissions.Remove(info);
                    m_missionPool.Add(info);//解锁状态的任务放回任务池
                    i--;
                }
            }
        }
    }

    public void OnGetPlayerEvent(PlayerEventParam ep)
    {
        OnPlayerEvent(ep);
    }

    /// <summary>
    /// 调用任务的事件处理函数
    /// </summary>
    /// <param name="evt"></param>
    private void OnMissionEvent(MissionEvent evt, object data)
    {
        if (!IsEnabled)
            return;

        if (m_counterList == null || m_counterList.Count == 0)
            return;
        //额外统计
        switch (evt)
        {
            case MissionEvent.RunStart:
                // The RunStart payload is a boxed int character id; only positive ids are stamped
                // onto the incomplete counters.
                m_curCharID = (int)data;
                if (m_curCharID > 0)
                    DispatchCharID(m_curCharID);
                break;
            case MissionEvent.EnterRoom:
                // The EnterRoom payload is the Room itself; its id is stamped onto the incomplete
                // counters when it is positive.
                m_curRoom = (Room)data;
                if (m_curRoom != null)
                {
                    m_curRoomID = m_curRoom.GetRoomID();
                    if (m_curRoomID > 0)
                        DispatchRoomID(m_curRoomID);
                }
                break;
            case MissionEvent.GetCoin:
                m_getCoins += (int)data;
                break;
            // Compares the room's coin total with the coins collected in it. With a total of 10
            // and 10 collected, GetAllCoins and both room actions are raised. With 0 collected,
            // GetNoCoin is raised. These calls go through OnEvent again, so counters receive them
            // before the ExitRoom itself. Both room-specific actions are raised together without
            // checking the room here.
            case MissionEvent.ExitRoom:
                if (m_curRoom != null)
                {
                    m_totalCoins = m_curRoom.m_coinTotalNum;
                    if (m_totalCoins > 0 && m_getCoins >= m_totalCoins)
                    {
                        OnEvent(MissionEvent.GetAllCoins, 1);
                        OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.GetAllCoinsInBoxingRIng));
                        OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.GetAllCoinsInSpiderRoom));
                    }
                    if (m_getCoins <= 0)
                    {
                        OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.GetNoCoin));
                    }
                    // Resets the per-room tallies so the next room starts from zero.
                    m_getCoins = 0;
                    m_totalCoins = 0;
                }
                break;
        }
        DispatchEvent(evt, data);//都有进度任务
    }

    /// <summary>
    /// Completed counters receive no further events.
    /// </summary>
    void DispatchEvent(MissionEvent evt, object data)
    {
        MissionDataCounter counter;
        for (int i = 0; i < m_counterList.Count; i++)
        {
            counter = m_counterList[i];
            if (!counter.IsComplete)
            {
                counter.OnGetEvent(evt, data);
            }
        }
    }

    /// <summary>
    /// Only incomplete counters take the character id; completed ones keep the id they already had.
    /// </summary>
    void DispatchCharID(int charId)
    {
        MissionDataCounter counter;
        for (int i = 0; i < m_counterList.Count; i++)
        {
            counter = m_counterList[i];
            if (!counter.IsComplete)
                counter.m_charId = charId;
        }
    }

    void DispatchRoomID(int roomId)
    {
        MissionDataCounter counter;
        for (int i = 0; i < m_counterList.Count; i++)
        {
            counter = m_counterList[i];
            if (!counter.IsComplete)
                counter.m_roomId = roomId;
        }
    }

    /// <summary>
    /// 更新、并重置冷却中的任务
    /// </summary>
    /// <param name="cdp"></param>
    void DispatchCooldownPeriod(int cdp = 1)
    {
        if (m_cooldownMissions != null && m_cooldownMissions.Count > 0)
        {
            for (int i = 0; i < m_cooldownMissions.Count; i++)
            {
                MissionInfo info = m_cooldownMissions[i];
                if(m_cdpMissionDic != null)
                    if (m_cdpMissionDic.ContainsKey(info.m_id))//已经统计该任务
                    {
                        m_cdpMissionDic[info.m_id] -= 1;//间隔减一
                        if (m_cdpMissionDic[info.m_id] <= 0)//重置该任务
                        {
                            m_cdpMissionDic.Remove(info.m_id);
                            m_cooldownMissions.Remove(info);
                            if (!m_pickedMissions.Contains(info))
                                m_missionPool.Add(info);
                            i--;
                        }
                    }
            }
        }
    }
    #region 公共接口
    /// <summary>
    /// Loads or draws the mission set, then refreshes only when neither a live nor a saved
    /// countdown remains and the camera is in the main room. It starts the countdown if it is not
    /// running.
    /// </summary>
    public void OnActiveMissions()
    {
        if (!IsEnabled)
            return;

        //读取并生成任务列表
        InitAllMissions();
		//刷新任务倒计时
		if (m_remainTime <= 0 && m_lastRemainTime <= 0 && GameCamera.Instance.Mover.IsAtMainRoom())
			RefreshCoolDown();
        if (!m_isOnCooldown)
            StartCooldown();
    }

    /// <summary>
    /// 获取任务数据
    /// </summary>
    /// <returns></returns>
    public List<MissionDataCounter> GetCounterList()
    {
        if (m_counterList != null && m_counterList.Count > 0)
        {
            if(!PlayerPrefsX.GetBool("FirstMission"))
            {
                MissionInfo info = GetMissionInfo(8);
                m_counterList[0].Init(info);
                if(m_counterList[0].CountGoal > 1)
                {
                    m_counterList[0].CountGoal = 10;
                }
            }
            return m_counterList;
        }

        //没有数据则获取一次
        InitAllMissions();
        return m_counterList;
    }
    /// <summary>
    /// 获取某序号的任务计数器
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public MissionDataCounter GetCounterByIndex(int index)
    {
        if (m_counterList != null && index < m_counterList.Count)
        {
            return m_counterList[index];
        }
        return null;
    }
    #endregion
    #region 任务完成判断

    /// <summary>
    /// 某个任务完成后的事件处理
    /// </summary>
    /// <param name="counter"></param>
    void OnMissionComplete(MissionDataCounter counter)
    {
        if(!PlayerPrefsX.GetBool("FirstMission"))
        {
            PlayerPrefsX.SetBool("FirstMission", true);
            m_remainTime = 0;
        }
        m_completeNum++;
        // 统计一次任务完成
        StatisticsAnalytics.CustomEvent("mission_complete");
        // Reaching the slot count is logged once more as a completed set, and the count is capped
        // there.
        if (m_completeNum >= ACTIVE_MISSION_NUM)
        {
            m_completeNum = ACTIVE_MISSION_NUM;
            StatisticsAnalytics.CustomEvent("mission_complete_set");
        }

        m_newsNum++;
        // The cooling missions are lowered first, so the just-completed one keeps its full period.
        DispatchCooldownPeriod(1);//更新冷却中的任务
        AddMissionCooldownPeriod(counter.m_id);//添加冷却项
        switch (SingletonBehaviour<GameController>.Instance().GetCurrentGameState())
        {
            case GameController.eGameState.REVIVE_FOR_SKILL://技能复活状态
            case GameController.eGameState.REVIVE_FOR_REAPER://衣服复活状态
            case GameController.eGameState.PLAYING://游戏中状态
                //提示任务完成
                SingletonBehaviour<UIManager>.Instance().ShowMissionCompleteHint(counter.GetMissionDesc(MissionDataCounter.MissionDescTextStyle.DESC_White));//写上黄框里的任务完成字样
                break;
        }
        StatisticsAnalytics.CustomEvent("mission_complete_" + counter.m_id);
    }

    /// <summary>
    /// Counts the counters still flagged m_isNew; requires the counter list to exist.
    /// </summary>
    public int CountNewMissions()
    {
        int newsNum = 0;
        int imax = m_counterList.Count;
        if (imax > 0)
            for (int i = 0; i < imax; i++)
                if (m_counterList[i].m_isNew)
                    newsNum++;

        return newsNum;
    }

    /// <summary>
    /// Clears the new flag on every counter.
    /// </summary>
    public void ClearNewMissions()
    {
        int imax = m_counterList.Count;
        if (imax > 0)
            for (int i = 0; i < imax; i++)
                m_counterList[i].m_isNew = false;
    }
    #endregion
    #region 任务倒计时
    /// <summary>
    /// 开始倒计时
    /// </summary>
    public void StartCooldown()//本函数为每日进度任务刷新时间计时，以及任务冷却计时
    {
        if (m_isOnCooldown)
        {
            StopCooldown();
        }
        m_isOnCooldown = true;
        StartCoroutine("OnCountDown");
    }
    /// <summary>
    /// 停止倒计时
    /// </summary>
    public void StopCooldown()
    {
        // Also zeroes the remaining time, which lets InitAllMissions draw a new set right
        // afterwards.
        m_isOnCooldown = false;
        m_remainTime = 0f;
        StopCoroutine("OnCountDown");
    }
    /// <summary>
    /// 同步时间
    /// </summary>
    /// <param name="deltaTime"></param>
    public void SyncPassedTime(long deltaTime)
    {
        if (m_remainTime > 0)
            m_remainTime -= deltaTime;
    }
    /// <summary>
    /// 倒计时协程
    /// </summary>
    /// <returns></returns>
    IEnumerator OnCountDown()
    {
        m_remainTime = COOLDOWN_DURATION;
		if(m_lastRemainTime > 0)
		{
			m_remainTime = m_lastRemainTime;
			m_lastRemainTime = 0;
		}
        WaitForSeconds wfs = new WaitForSeconds(m_cdInterval);
        while (m_remainTime > 0)
        {
            m_remainTime -= m_cdInterval;
            if (m_remainTime < 0)
                m_remainTime = 0;
            if (onCooldown != null)
				onCooldown.Invoke((long)m_remainTime);
            yield return wfs;
        }

        if (GameCamera.Instance.Mover.IsAtMainRoom())
            RefreshCoolDown();
        else
            StopCooldown();
    }
    /// <summary>
    /// 添加冷却项
    /// </summary>
    /// <param name="mid"></param>
    public void AddMissionCooldownPeriod(int mid)
    {
        MissionInfo info = GetMissionInfo(mid);
        if (info != null && info.m_cooldown_period > 0)
        {
            m_cooldownMissions.Add(info);
            if(m_cdpMissionDic != null)
                m_cdpMissionDic[mid] = info.m_cooldown_period;
        }
    }
    /// <summary>
    /// 重置所有冷却项（例：一个标识为1的任务，冷却了2个任务后便会恢复。冷却过程中则不能出现在任务池等待被抽取）
    /// </summary>
    public void ResetAllMissionCooldownPeriod()
    {
        if (m_cooldownMissions != null && m_cooldownMissions.Count > 0)
        {
            // Cooling missions go straight back to the pool, except those a counter still holds,
            // and all counts are cleared.
            foreach (MissionInfo info in m_cooldownMissions)
                if (!m_pickedMissions.Contains(info))
                    m_missionPool.Add(info);
            // The list and the dictionary are cleared together so InitMissionPool and SaveAll see
            // no cooling missions.
            m_cooldownMissions.Clear();
            m_cdpMissionDic.Clear();
        }
    }
    #endregion
    #region buffer处理
    /// <summary>
    /// 计时器数据保存(8) + 倒计时信息(12) + 特殊（长cd）任务池ID和记录数(id|value，记录数起到记录指针的作用)
    /// </summary>
    public void SaveAll()
    {
        string data = string.Empty;
        //写入倒计时信息：时间戳+倒计时
        data += LocalTimeStamp.Now.ToString() + ROOT_SPLIT_CHAR + ((int)m_remainTime).ToString() + BR_N;

        //写入计时器数据：监数据id + 已完成次数（长度不确定）
        int i = 0, imax = m_counterList.Count;
        for (; i < imax; i++)
        {
            MissionDataCounter counter = m_counterList[i];
            if (counter != null)
            {
                data += counter.DataString;
            }
            if (i < imax - 1)
                data += ROOT_SPLIT_CHAR;
        }
        data += BR_N;

        //写入冷静中的任务：任务ID|倒计时内剩余次数
        i = 0;
        // The pair line is empty when nothing is cooling, but its line break is still written so
        // LoadAll always finds three lines.
        imax = m_cdpMissionDic.Count;
        if (imax > 0)
        {
            foreach (KeyValuePair<int, int> kv in m_cdpMissionDic)
            {
                data += kv.Key.ToString() + SUB_SPLIT_CHAR + kv.Value.ToString();
                if (i < imax - 1)
                    data += ROOT_SPLIT_CHAR;
                i++;
            }
        }
        data += BR_N;

        PlayerPrefs.SetString(MISSION_DATA_KEY, data);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 加载进度器数据和mission id
    /// </summary>
    public void LoadAll()
    {
        // Needs at least three lines. The saved remaining time is reduced by the time passed since
        // saving. With a save at 5000 with 300 s left, loading at 5100 gives 200, and loading at
        // 5400 gives −100, which is clamped to 0. Empty lines leave the matching state as it was.
        string data = PlayerPrefs.GetString(MISSION_DATA_KEY);
        if (!string.IsNullOrEmpty(data))
        {
            string[] args = data.Split(new string[] { BR_N }, StringSplitOptions.None);
            if (args.Length < 3)
                return;

            string[] datas = null;

            //读取倒计时信息
            if(!string.IsNullOrEmpty(args[0]))
            {
                datas = args[0].Split(ROOT_SPLIT_CHAR);
                if (datas.Length < 2)
                    m_lastRemainTime = 0f;
                else
                {
                    int oldTimeStamp = Int32.Parse(datas[0]);
                    int passedTime = Int32.Parse(datas[1]);
                    m_lastRemainTime = passedTime - (LocalTimeStamp.Now - oldTimeStamp);
                    if (m_lastRemainTime < 0)
                        m_lastRemainTime = 0f;
                }
            }

            //读取进度任务信息
            if(!string.IsNullOrEmpty(args[1]))
            {
                // Discards any earlier loaded counter strings before storing the new ones.
                m_loadedCounterData = null;
                datas = args[1].Split(ROOT_SPLIT_CHAR);
                if (datas.Length > 0)
                    ResetLoadedCounterData(datas);
            }

            //读取冷却中的任务信息
            if(!string.IsNullOrEmpty(args[2]))
            {
                datas = args[2].Split(ROOT_SPLIT_CHAR);
                if (datas.Length > 0)
                    ResetCooldownPeriodDic(datas);
            }
        }
    }

    /// <summary>
    /// Copies the split strings into a new array that LoadLastMissions reads by slot index.
    /// </summary>
    void ResetLoadedCounterData(string[] data)
    {
        int i = 0, imax = data.Length;
        m_loadedCounterData = new string[imax];
        for (; i < imax; i++)
        {
            m_loadedCounterData[i] = data[i];
        }
    }

    /// <summary>
    /// Rebuilds the cooldown dictionary from "id|count" entries and skips entries without a '|'. A
    /// repeated id makes Add throw, and a non-numeric part makes int.Parse throw.
    /// </summary>
    void ResetCooldownPeriodDic(string[] data)
    {
        if(m_cdpMissionDic == null)
        {
            m_cdpMissionDic = new Dictionary<int, int>();
        }
        m_cdpMissionDic.Clear();
        for (int i = 0, imax = data.Length; i < imax; i++)
        {
            string[] tempValue = data[i].Split(SUB_SPLIT_CHAR);
            if (tempValue.Length >= 2)
            {
                int mid = int.Parse(tempValue[0]);
                int value = int.Parse(tempValue[1]);
                m_cdpMissionDic.Add(mid, value);
            }
        }
    }
    #endregion
    #region 辅助功能
    /// <summary>
    /// 颜色value:#FFFFFFFF
    /// </summary>
    /// <param name="text"></param>
    /// <param name="colorCode"></param>
    /// <returns></returns>
    public static string SetColorText(string text, string colorCode)
    {
        return "<color=" + colorCode + ">" + text + "</color>";
    }
    #endregion
    #region 原始代码整理
    /// <summary>
    /// Shows a video ad and refreshes the mission set only if the ad finished. In both cases the
    /// listener and global audio volumes are then set from the mute setting.
    /// </summary>
    public void ClearCooldown()
    {
        Singleton<ADManager>.Instance().ShowVideoAd(this,delegate(string result) {
            string msg = string.Empty;
            StatisticsAnalytics.CustomEvent("MissionRefresh_WatchAD");
            if (ADManager.IsShowAdVideoFinished(result, out msg)) {
                StatisticsAnalytics.CustomEvent("MissionRefresh_WatchAD_Successful");
                this.RefreshCoolDown();
            } else {
                Debug.LogError("MissionManager, show video is fail: " + msg);
            }
            AudioListener.volume = Global.IsMuteMusic ? 0 : 1;
            Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().volume = Global.IsMuteMusic ? 0 : 1;
        });
    }
    /// <summary>
    /// Logs each incomplete mission and, after the first completion, grows from one slot to three;
    /// slot 0 keeps its counter. StopCooldown comes before InitAllMissions because it zeroes the
    /// remaining time, which lets a new set be drawn. The countdown is then restarted.
    /// </summary>
    void RefreshCoolDown()
    {
        //写日志
        if(m_counterList.Count>0)
        {
            foreach (MissionDataCounter mi in m_counterList)
            {
                if(!mi.IsComplete)
                {
                    StatisticsAnalytics.CustomEvent("mission_incomplete_refresh", mi.m_id.ToString());
                }
            }
        }

        if(PlayerPrefsX.GetBool("FirstMission") && ACTIVE_MISSION_NUM == 1)
        {
            ACTIVE_MISSION_NUM = 3;

            for (int i = 1; i < ACTIVE_MISSION_NUM; i++)
            {
                MissionDataCounter counter = MissionDataCounter.GetCounter();
                counter.transform.SetParent(m_counterNode);
                counter.m_indexInList = i;
                counter.onComplete = OnMissionComplete;
                m_counterList.Add(counter);
            }
        }
        

        StopCooldown();
        InitAllMissions();
        StartCooldown();
        if (onCooldonwRefresh != null)
            onCooldonwRefresh.Invoke();
    }

    /// <summary>
    /// Empties the save string and releases picked and cooling missions, with cooling ones going
    /// back to the pool. The counters themselves are left as they are.
    /// </summary>
    public void CleanData()
    {
        MissionDataString = string.Empty;
        if (m_pickedMissions != null)
            m_pickedMissions.Clear();
        if (m_cooldownMissions != null)
        {
            m_missionPool.AddRange(Instance.m_cooldownMissions);
            m_cooldownMissions.Clear();
            m_cdpMissionDic.Clear();
        }
    }

    #region stage

    /// <summary>
    /// Completed stage missions start cooling and are removed, with the index stepping back after
    /// each removal. Missions picked since the last call then become current and join the stage
    /// list.
    /// </summary>
    public void StageMissions()
    {
        for (int i = 0; i < m_stageMissions.Count; ++i)
        {
            if (m_stageMissions[i].GetState() == RoDMission.RoDMissionState.MS_COMPELETE)
            {
                m_stageMissions[i].Cooldown();
                m_stageMissions.RemoveAt(i--);
            }
        }

        foreach (RoDMission m in m_newMissions)
        {
            m.Current();
            m_stageMissions.Add(m);
        }
        m_newMissions.Clear();
    }
    #endregion
    #region Compelete Mission Queue

    /// <summary>
    /// Also shows the completion tip for the mission at once.
    /// </summary>
    public void EnqueueCompeletedMission(RoDMission cm)
    {
        m_compeleteMissionQueue.Enqueue(cm);
        UIMissions.ShowCompleteMissionTip(cm);
    }

    /// <summary>
    /// Grants the reward of the mission it removes. PeekCompeleteMission gives null on an empty
    /// queue, where Dequeue would throw.
    /// </summary>
    public RoDMission DequeueCompeleteMission()
    {
        RoDMission ret = m_compeleteMissionQueue.Dequeue();
        if (ret != null)
            ret.Reward();
        return ret;
    }

    public RoDMission PeekCompeleteMission()
    {
        return m_compeleteMissionQueue.Count > 0 ? m_compeleteMissionQueue.Peek() : null;
    }
    #endregion
    #endregion

    #region New System 2
    public void OnGameEvent(GameEvent ge, GameEventParam ep)
    {

        //大厅循环
        for (int i = 0; i < missionInstances.Count; i++)
        {

            RoDMission m = missionInstances[i];
            m.OnGameEvent(ge, ep);

        }
    }

    /// <summary>
    /// Forwards the event to every mission. In the lobby state it also shows the start screen, and
    /// first the completion screen when the event is a completed mission.
    /// </summary>
    public void OnPlayerEvent(PlayerEventParam ep)
    {
        //大厅循环
        for (int i = 0; i < missionInstances.Count; i++)
        {
            RoDMission m = missionInstances[i];
            m.OnPlayerEvent(ep);
        }

        if (SingletonBehaviour<GameController>.Instance().GetCurrentGameState() == GameController.eGameState.INIT)//大厅阶段
        {
            if (ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
            {
                UIMissions.ShowCompeleteMissionScreen();
            }
            UIMissions.ShowStartScreen();
        }
    }

    public List<RoDMission> GetStageMissions()
    {
        return m_stageMissions;
    }

    public List<RoDMission> GetNewMissions()
    {
        return m_newMissions;
    }

    /// <summary>
    /// Builds a new list on each call, so callers may change it freely.
    /// </summary>
    public List<RoDMission> GetCurrentMissions()
    {
        List<RoDMission> ret = new List<RoDMission>();
        foreach (RoDMission m in missionInstances)
        {
            if (m.GetState() != RoDMission.RoDMissionState.MS_CURRENT)
                continue;
            ret.Add(m);
        }
        return ret;
    }

    /// <summary>
    /// Picks a random pooled mission only while fewer than ACTIVE_MISSION_NUM are current. It waits
    /// in m_newMissions until StageMissions makes it current.
    /// </summary>
    public void PickNewMission()
    {
        if (numberCurrentMissions() >= ACTIVE_MISSION_NUM)
        {
            return;
        }
        RoDMission m = randPoolMissions();
        if (m != null)
        {
            m.Pick();
            m_newMissions.Add(m);
        }

    }

    /// <summary>
    /// Chooses the subclass from the ID text before any fields are read; an unknown ID gives a
    /// plain RoDMission.
    /// </summary>
    RoDMission CreateMissionInstance(string mid)
    {
        if ("MID_SCORE" == mid)
            return new RoDMScore();
        else if ("MID_ROBOTDOG" == mid)
            return new RoDMRobotDog();
        else if ("MID_CLOSEBRUSHWITHLASER" == mid)
            return new RoDMCloseBrushWithLaser();
        else if ("MID_CLOSEBRUSHWITHFIRE" == mid)
            return new RoDMCloseBrushWithFireBall();
        else if ("MID_BEATROOM_BOTANICALGARDEN" == mid)
            return new RoDMBeatBotanicalGarden();
        else if ("MID_BEATROOM_ZIPLINE" == mid)
            return new RoDMBeatRoomZipLine();
        else if ("MID_BEATROOM_BEE" == mid)
            return new RoDMBeatRoomBee();
        else if ("MID_SKIPOVERBARREL" == mid)
            return new RoDMSkipOverBarrel();
        else if ("MID_SWIMBETWEENPIRANHA" == mid)
            return new RoDMSwimBetweenPiranha();
        else if ("MID_GETALLCOINSINBOXING" == mid)
            return new RoDMGetAllCoinsInBoxing();
        else if ("MID_HITEDGESBOXINGRING" == mid)
            return new RoDMHitEdgesBoxingRing();
        else if ("MID_STAYPANICONBALL" == mid)
            return new RoDMStayPanicOnBall();
        else if ("MID_NONETENTACLESAGITATED" == mid)
            return new RoDMNoneTentaclesAgitated();
        else if ("MID_SILVERCOIN" == mid)
            return new RoDMSilverCoin();
        else if ("MID_GOLDCOIN" == mid)
            return new RoDMGoldCoin();
        else if ("MID_BEATROOMSCONSECUTIVELY" == mid)
            return new RoDMBeatRooms();
        else if ("MID_EXACTNUMBEROFCOINS" == mid)
            return new RoDMExactNumberCoins();
        else if ("MID_OUTOFWATER" == mid)
            return new RoDMOutOfWater();
        else if ("MID_SHOTTOBREAKDOOR" == mid)
            return new RoDMShotToBreakDoor();
        else if ("MID_BREAKDOORWHILEMIDAIR" == mid)
            return new RoDMBreakDoorWhileMidAir();
        else if ("MID_BEATSAMEROOM" == mid)
            return new RoDMBeatSameRoom();
        else if ("MID_HITNOCOIN" == mid)
            return new RoDMBHitNoCoin();

        //default
        return new RoDMission();
    }

    /// <summary>
    /// Searches the enum values from MID_REVIVECHARACTER up to, but not including, MID_END by name;
    /// a name that is not found gives MID_INVALID.
    /// </summary>
    RoDMissionID _str2mid(string strMissionID)
    {
        for (RoDMissionID id = RoDMissionID.MID_REVIVECHARACTER; id < RoDMissionID.MID_END; id++)
        {
            if (strMissionID == id.ToString())
                return id;
        }

        return RoDMissionID.MID_INVALID;
    }

    /// <summary>
    /// The same name search over RoDPlayerEvent from PE_COIN to PE_END; an unknown name gives
    /// PE_INVALID.
    /// </summary>
    RoDPlayerEvent _str2pe(string spe)
    {
        for (RoDPlayerEvent pe = RoDPlayerEvent.PE_COIN; pe < RoDPlayerEvent.PE_END; pe++)
        {
            if (spe == pe.ToString())
                return pe;
        }

        return RoDPlayerEvent.PE_INVALID;
    }

    RoDMission.RoDMissionCategory _str2category(string mcate)
    {
        switch (mcate)
        {
            case "MC_SKILL":
                return RoDMission.RoDMissionCategory.MC_SKILL;
            case "MC_PURCHASE":
                return RoDMission.RoDMissionCategory.MC_PURCHASE;
            case "MC_TIME":
                return RoDMission.RoDMissionCategory.MC_TIME;
            default:
                return RoDMission.RoDMissionCategory.MC_INVALID;
        }
    }

    /// <summary>
    /// Reads each Mission child of the root, skipping any without an ID. Known child elements fill
    /// the mission's fields, and unknown ones are ignored. Each mission then checks whether it can
    /// be active and is added to missionInstances.
    /// </summary>
    void InstantiateMissions()
    {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // With no resolver, the document loads no external resources.
        doc.XmlResolver = null;
        doc.LoadXml(MissionXML.text);
        foreach (System.Xml.XmlNode pNode in doc.DocumentElement.ChildNodes)
        {
            if (pNode.Name != "Mission")
                continue;
            System.Xml.XmlNode mid = pNode.SelectSingleNode("ID");
            if (mid == null)
                continue;

            RoDMission pMission = CreateMissionInstance(mid.FirstChild.Value);

            foreach (System.Xml.XmlNode pSubNode in pNode.ChildNodes)
            {
                if (pSubNode.Name.Equals("ID"))
                {
                    pMission._missionID = _str2mid(pSubNode.FirstChild.Value);
                }
                else if (pSubNode.Name.Equals("Desc"))
                {
                    pMission._missionParams._goal.desc = pSubNode.FirstChild.Value;
                }
                else if (pSubNode.Name.Equals("Category"))
                {
                    pMission._missionParams._category = _str2category(pSubNode.FirstChild.Value);
                }
                else if (pSubNode.Name.Equals("Goal"))
                {
                    foreach (System.Xml.XmlNode goalSubNode in pSubNode.ChildNodes)
                    {
                        if (goalSubNode.Name.Equals("PlayerEvent"))
                        {
                            pMission._missionParams._goal.playerEvent = _str2pe(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("Min"))
                        {
                            pMission._missionParams._goal.minint = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("Max"))
                        {
                            pMission._missionParams._goal.maxint = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("MinF"))
                        {
                            // Float values are parsed with invariant culture so a '.' decimal
                            // point reads the same on every locale; the int fields use int.Parse
                            // with the current culture.
                            pMission._missionParams._goal.minf = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else if (goalSubNode.Name.Equals("MaxF"))
                        {
                            pMission._missionParams._goal.maxf = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else if (goalSubNode.Name.Equals("MinY"))
                        {
                            pMission._missionParams._goal.miny = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("MaxY"))
                        {
                            pMission._missionParams._goal.maxy = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("LimitRuns"))
                        {
                            pMission._missionParams._goal.runs = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("SpecificCharacterID"))
                        {
                            pMission._missionParams._goal.specificChaID = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("SpecificRoomID"))
                        {
                            pMission._missionParams._goal.specificRoomID = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else if (goalSubNode.Name.Equals("Distance"))
                        {
                            // Distance and LastingTime apply only to the laser and fireball brush
                            // missions; other mission types ignore them.
                            RoDMCloseBrushWithLaser ml = pMission as RoDMCloseBrushWithLaser;
                            if (ml != null)
                                ml.Distance = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);

                            RoDMCloseBrushWithFireBall mf = pMission as RoDMCloseBrushWithFireBall;
                            if (mf != null)
                                mf.Distance = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else if (goalSubNode.Name.Equals("LastingTime"))
                        {
                            RoDMCloseBrushWithLaser ml = pMission as RoDMCloseBrushWithLaser;
                            if (ml != null)
                                ml.LastingTime = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);

                            RoDMCloseBrushWithFireBall mf = pMission as RoDMCloseBrushWithFireBall;
                            if (mf != null)
                                mf.LastingTime = float.Parse(goalSubNode.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                        }
                    }
                }
                else if (pSubNode.Name.Equals("Reward"))
                {
                    foreach (System.Xml.XmlNode goalSubNode in pSubNode.ChildNodes)
                    {
                        if (goalSubNode.Name.Equals("NumKeys"))
                        {
                            pMission._missionParams._reward.numKeys = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else
                        {
                        }
                    }
                }
                else if (pSubNode.Name.Equals("CooldownPeriod"))
                {
                    foreach (System.Xml.XmlNode goalSubNode in pSubNode.ChildNodes)
                    {
                        if (goalSubNode.Name.Equals("NumCompleteMissions"))
                        {
                            pMission._missionParams._cooldownPeriod.numMissionsToBeCleared = int.Parse(goalSubNode.FirstChild.Value);
                        }
                        else
                        {
                        }
                    }
                }
                else if (pSubNode.Name.Equals("ActiveConditions"))
                {
                    foreach (System.Xml.XmlNode onlySubNode in pSubNode.ChildNodes)
                    {
                        if (onlySubNode.Name.Equals("UnlockRoomID"))
                        {
                            int roomID = int.Parse(onlySubNode.FirstChild.Value);
                            pMission._missionParams._activeRequirs.unlockRoomID = roomID;
                        }
                        else if (onlySubNode.Name.Equals("UnlockChaID"))
                        {
                            int chaID = int.Parse(onlySubNode.FirstChild.Value);
                            pMission._missionParams._activeRequirs.requiredChaID = chaID;
                        }
                        else if (onlySubNode.Name.Equals("NumberCompleteMissions"))
                        {
                            int numComplete = int.Parse(onlySubNode.FirstChild.Value);
                            pMission._missionParams._activeRequirs.minCompleteMissions = numComplete;
                        }
                        else
                        {
                        }
                    }
                }
                else if (pSubNode.Name.Equals("Other"))
                {
                    foreach (System.Xml.XmlNode onlySubNode in pSubNode.ChildNodes)
                    {
                        if (onlySubNode.Name.Equals("MissionIconID"))
                        {
                            int iconID = int.Parse(onlySubNode.FirstChild.Value);
                            pMission._missionParams._other.iconID = iconID;
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                }
            }

            // Runs once all fields are set, since the active requirements are read from them.
            pMission.CheckActivability();

            missionInstances.Add(pMission);
        }
    }

    RoDMission createMissionInstance(RoDMission mission)
    {

        return null;
    }

    /// <summary>
    /// Lets each XML-built mission set itself up after all of them exist.
    /// </summary>
    void initMissions()
    {
        foreach (RoDMission m in missionInstances)
        {
            m.OnInit();
        }
    }

    // 随机一个任务池中的任务
    RoDMission randPoolMissions()
    {
        // Collects missions in the pool state and returns one at random, or null when there are
        // none.
        List<RoDMission> pools = new List<RoDMission>();
        pools.Clear();

        foreach (RoDMission m in missionInstances)
        {
            if (m.GetState() == RoDMission.RoDMissionState.MS_POOL)
            {

                pools.Add(m);
            }
        }

        if (pools.Count > 0)
        {

            return pools[UnityEngine.Random.Range(0, pools.Count)];
        }
        return null;
    }

    void initCurrentMissions()
    {
        // Fills the current slots up to ACTIVE_MISSION_NUM. A negative difference runs no loop,
        // and an empty pool stops early with fewer missions current.
        int delta = ACTIVE_MISSION_NUM - numberCurrentMissions();
        if (delta == 0)
        {
            return;
        }

        for (int i = 0; i < delta; i++)
        {
            RoDMission m = randPoolMissions();
            if (m == null)
            {
                return;
            }
            m.Current();
            m_stageMissions.Add(m);
        }
    }

    /// <summary>
    /// Counts missions in the current state; PickNewMission and initCurrentMissions compare this
    /// count with ACTIVE_MISSION_NUM.
    /// </summary>
    int numberCurrentMissions()
    {
        int ret = 0;
        foreach (RoDMission m in missionInstances)
        {
            if (m.GetState() == RoDMission.RoDMissionState.MS_CURRENT)
            {
                ret++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Ticks every XML-built mission once per frame, whatever its state.
    /// </summary>
    void Update()
    {

        //大厅循环
        for (int i = 0; i < missionInstances.Count; i++)
        {
            RoDMission m = missionInstances[i];

            m.OnUpdate();
        }
    }

    #endregion
}
