/*
 * Holds the state of every room. Static room data is read from the Resources XML "Xml/Rooms".
 * Per-room progress lives in PlayerPrefs under keys built from the room index: unlocked flag, play
 * count, passed flag, room and coin levels, and two story flags. Init must run before the other
 * members: it builds the room list, unlocks the initially unlocked rooms on first run only, reads
 * score thresholds and loads drop items. Unlock and Lock change lock state with side effects: each
 * saves the room, notifies the unlocked-rooms subject and updates RoomOrderLogic.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;

public class RoomManager: Singleton<RoomManager> {
    /// <summary>
    /// Values start at 1; elsewhere a room index of 0 means no room, as in a DependenceRoomIndex of
    /// 0 meaning no prerequisite.
    /// </summary>
    public enum RoomType {
        LASER_ROOM = 1,
        FISH_TANK = 2, 
        CHASE_ROOM = 3,
        SLIME_ROOM = 4,
        GIANT_ROOM = 5,
        PIRANHA_TANK = 6,
        UMBRELLA_ROOM = 7,	// numbers are the same as index
        BIRDPOOP_ROOM = 8,
        GHOST_ROOM=9,
        KITCHEN_ROOM=10,
        GRAVITY_ROOM=11,
        ZIP_LINE_TOUR_ROOM = 12,
        BEE_HIVE_ROOM = 13,
        BARREL_ROOM = 14,
        UNDERWATER_CAVE = 15,
        BOXING_RING = 16,
        CIRCUS_ROOM = 17,
        MINE_CART_ROOM = 18,
        SICK_ROOM = 19,
        SPIKEBALL_ROOM = 20,
    };

    public enum eUpgradeCategory
    {
        UPGRADE_INVALID = 0,
        UPGRADE_COINS   = 1,
        UPGRADE_STORY   = 2,
    }

    // Names callers compare UpgradeRes._uc with: no category means nothing was raised (levels at max).
    public static class UpgradeConst { public const eUpgradeCategory UC_MAX_LEVEL = eUpgradeCategory.UPGRADE_INVALID; }
    public static class UpgradeCost { public const eUpgradeCategory UC_NON = eUpgradeCategory.UPGRADE_INVALID; }

    /// <summary>
    /// Result of RoomInfo.Upgrade. _storyUpgradeIndex stays -1 unless a story flag was set, and
    /// _roomIndex is filled in whether or not anything rose.
    /// </summary>
    public struct UpgradeRes
    {
        public bool						_succeed;
        public int						_roomIndex;
        public eUpgradeCategory			_uc;
        public int						_storyUpgradeIndex;
    }

    /// <summary>
    /// One room: descriptive keys filled from XML during Init, plus saved progress. The text
    /// properties store a key on set and return TextHelper's text for that key on get, so reading
    /// m_name back does not return the string that was assigned.
    /// </summary>
    public class RoomInfo
    {
        /// <summary>
        /// Saved keys are prefix + index + suffix; room 3's play count, for example, is stored
        /// under "_RoomInfo_3_PlayedCount_".
        /// </summary>
        private const string kStrRoomInfo = "_RoomInfo_";
        private const string kStrPlayedCount = "_PlayedCount_";
        private const string kStrIsPlayed = "_IsPlayed_";
        public int m_index;		
        int _dependenceRoomIndex;
        public String m_nameKey;			// used to search .xml stored in Resources
        String m_descKey;			// used to search .xml stored in Resources
        String _strActionKey;		// used to search .xml stored in Resources
        public String m_prefabName;
        public String m_uiTexture;
        public String UIGachaDoorPath_;
        public String uiCloseDoor_;
        public String m_emotionIcon;
        String m_originStoryKey;
        String m_hazardStoryKey;
        String m_tutorialMessageKey;
        String m_teachAniName;

        public bool m_isUnlocked;
        int m_playedCount;
        bool m_isPlayed;

        int _nRoomLevel;
        int _nCoinLevel;
        bool[] _stories = new bool[2];

        bool m_isRevivedTutorial;

        public int DependenceRoomIndex
        {
            get
            {
                return _dependenceRoomIndex;
            }
            set
            {
                _dependenceRoomIndex = value;
            }
        }

        public String m_name {
            get {
                return TextHelper.Text(m_nameKey);
            }
            set {
                m_nameKey = value;
            }
        }
        public String m_enName {
            get {
                return TextHelper.Text(m_nameKey, "English");
            }
        }
        public String m_desc {
            get {
                return TextHelper.Text(m_descKey);
            }
            set {
                m_descKey = value;
            }
        }
        public String Action {
            get {
                return TextHelper.Text(_strActionKey);
            }
            set {
                _strActionKey = value;
            }
        }
        public String m_originStory {
            get {
                return TextHelper.Text(m_originStoryKey);
            }
            set {
                m_originStoryKey = value;
            }
        }
        public String _hazardStory {
            get {
                return TextHelper.Text(m_hazardStoryKey);
            }
            set {
                m_hazardStoryKey = value;
            }
        }
        public String TutorialMessageKey {
            get {
                return m_tutorialMessageKey;
            }
            set {
                m_tutorialMessageKey = value;
            }
        }
        public string TeachAniName {
            get {
                return m_teachAniName;
            }
            set {
                m_teachAniName = value;
            }
        }
        /// <summary>
        /// The setter writes through to PlayerPrefs, so Load and Reset persist the value as they
        /// assign it.
        /// </summary>
        public int PlayedCount
        {
            get {
                return m_playedCount;
            }
            set {
                m_playedCount = value;
                PlayerPrefs.SetInt(kStrRoomInfo + m_index + kStrPlayedCount, m_playedCount);
            }
        }
        /// <summary>
        /// Stored under the _IsPlayed_ key as 1 or 0.
        /// </summary>
        public bool IsPassed
        {
            get {
                return m_isPlayed;
            }
            set {
                m_isPlayed = value;
                PlayerPrefs.SetInt(kStrRoomInfo + m_index + kStrIsPlayed, m_isPlayed == true ? 1 : 0);
            }
        }

        /// <summary>
        /// Held in memory only: neither Load nor Save touches it, so it is false again after each
        /// Init.
        /// </summary>
        public bool IsRevivedTutorial
        {
            get
            {
                return m_isRevivedTutorial;
            }
            set
            {
                m_isRevivedTutorial = value;
            }
        }

        public int RoomLevel { get { return _nRoomLevel; } }
        public int CoinLevel { get { return _nCoinLevel; } }
        public bool[] StoryLevel { get { return _stories; } }

        /// <summary>
        /// A dependence index of 0 means no prerequisite. Otherwise the room is unlockable once the
        /// room with that index is unlocked; an index that matches no room gives false.
        /// </summary>
        public bool IsUnlockable()
        {
            if (_dependenceRoomIndex == 0)
            {
                return true;
            }

            RoomInfo dependenceRoomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(_dependenceRoomIndex);
            if (dependenceRoomInfo != null && dependenceRoomInfo.m_isUnlocked)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for levels 1 up to MAXROOMLEVEL - 1, that is 1 to 4 with the default 5.
        /// </summary>
        public bool IsUpgradeable()
        {
            if (_nRoomLevel > 0 && _nRoomLevel < MAXROOMLEVEL)
                return true;

            return false;
        }

        /// <summary>
        /// Unlock calls this so a newly opened room starts at coin level 1, while Reset leaves it
        /// at 0.
        /// </summary>
        public void OnUnlock()
        {
            _nCoinLevel = 1;
        }

        /// <summary>
        /// Picks one unset story flag at random, sets it and returns its index. Random.Range with
        /// int bounds excludes the upper bound, so every unset index can be chosen. When all flags
        /// are already set, it returns 0 and changes nothing.
        /// </summary>
        private int _upgradeStory() {
            int storyUpgradeIndex = 0;

            System.Collections.ArrayList arrayListStory = new System.Collections.ArrayList();
            arrayListStory.Clear();
            for (int i = 0; i < _stories.Length; ++i)
            {
                if (!_stories[i])
                {
                    arrayListStory.Add(i);
                }
            }
            if (arrayListStory.Count > 0)
            {
                storyUpgradeIndex = (int)arrayListStory[UnityEngine.Random.Range(0, arrayListStory.Count)];
                _stories[storyUpgradeIndex] = true;
            }
            return storyUpgradeIndex;
        }

        /// <summary>
        /// Raises the room level by one and, when the coin level can still rise, the coin level
        /// too. Example: room level 2 with coin level 3 becomes 3 and 4, with _uc UPGRADE_COINS and
        /// _succeed true. At coin level 6 the room level still rises, but _uc stays UPGRADE_INVALID
        /// and _succeed is false. When the room level is outside 1 to MAXROOMLEVEL - 1, nothing
        /// changes and nothing is saved.
        /// </summary>
        public UpgradeRes Upgrade()
        {
            UpgradeRes res;
            res._succeed            = false;
            res._uc                 = eUpgradeCategory.UPGRADE_INVALID;
            res._roomIndex          = 0;
            res._storyUpgradeIndex  = -1;

            if (_nRoomLevel > 0 && _nRoomLevel < MAXROOMLEVEL)
            {
                ++_nRoomLevel;

                System.Collections.Generic.List<eUpgradeCategory> listUpgradeCategory = new List<eUpgradeCategory>();
                listUpgradeCategory.Clear();

                // Only categories that can still rise become candidates; with a single candidate,
                // the random pick always returns it.
                if (_nCoinLevel > 0 && _nCoinLevel < MAXCOINLEVEL)
                {
                    listUpgradeCategory.Add(eUpgradeCategory.UPGRADE_COINS);
                }

                if (listUpgradeCategory.Count > 0)
                {
                    int category = UnityEngine.Random.Range(0, listUpgradeCategory.Count);
                    res._uc = listUpgradeCategory[category];
                }

                switch(res._uc)
                {
                    case eUpgradeCategory.UPGRADE_COINS:
                    {
                        ++_nCoinLevel;
                        res._succeed = true;
                    }
                    break;

                    case eUpgradeCategory.UPGRADE_STORY:
                    {
                        res._storyUpgradeIndex = _upgradeStory();
                        res._succeed = true;
                    }
                    break;

                    default:
                        break;
                }

                // Saves only on the path where the room level was raised.
                Save();
            }

            res._roomIndex = m_index;

            return res;
        }

        /// <summary>
        /// Restores defaults: locked, unplayed, not passed, room level 1, coin level 0, stories
        /// cleared. Play count and passed flag reach PlayerPrefs at once through their setters; the
        /// other fields wait for Save.
        /// </summary>
        public void Reset()
        {
            m_isUnlocked = false;
            PlayedCount = 0;
            IsPassed = false;

            _nRoomLevel = 1;
            _nCoinLevel = 0;
            for (int storyUpgrade = 0; storyUpgrade < _stories.Length; ++storyUpgrade)
            {
                _stories[storyUpgrade] = false;
            }

            m_isRevivedTutorial = false;
        }

        /// <summary>
        /// A room with index -1 is skipped. Missing keys give locked, zero plays, not passed, room
        /// level 1 and coin level 1.
        /// </summary>
        public void Load()
        {
            if (m_index == -1) { return; }

            m_isUnlocked = PlayerPrefs.GetInt("UnlockedRoom_" + m_index, 0) == 1;
            PlayedCount = PlayerPrefs.GetInt(kStrRoomInfo + m_index + kStrPlayedCount, 0);
            IsPassed = PlayerPrefs.GetInt(kStrRoomInfo + m_index + kStrIsPlayed, 0) == 1;

            _nRoomLevel = (int)PlayerPrefsX.GetLong("LevelRoom_" + m_index, 1);
            _nCoinLevel = (int)PlayerPrefsX.GetLong("CoinsLevelRoom_" + m_index, 1);
            _stories = PlayerPrefsX.GetBoolArray("StoriesRoom_" + m_index, false, 2);
        }

        public void Save()
        {
            if (m_index == -1) { return; }

            PlayerPrefs.SetInt("UnlockedRoom_" + m_index, m_isUnlocked == true ? 1 : 0);
            // Assigning these properties to themselves makes their setters write play count and
            // passed flag to PlayerPrefs.
            PlayedCount = m_playedCount;
            IsPassed = m_isPlayed;             
            PlayerPrefsX.SetLong("LevelRoom_" + m_index, _nRoomLevel);
            PlayerPrefsX.SetLong("CoinsLevelRoom_" + m_index, _nCoinLevel);
            PlayerPrefsX.SetBoolArray("StoriesRoom_" + m_index, _stories);
        }
    }

    /// <summary>
    /// PlayerPrefs flag set at the end of each Init, so the initially unlocked rooms are unlocked
    /// only once; Reset clears it to repeat that.
    /// </summary>
    const string IS_ROOM_INIT_UNLOCKED = "IsRoomInitUnlocked";

    /// <summary>
    /// Notified on each successful Unlock and Lock; being a Component, it tests false when null or
    /// destroyed.
    /// </summary>
    Subject                 m_subNumberRooms;
    List<RoomInfo>          m_roomList          = new List<RoomInfo>();
    List<int>               m_initUnlockedIndex = new List<int>();
    List<DropItem>          m_dropItemList      = new List<DropItem>();
    /// <summary>
    /// Score thresholds indexed by unlocked-room count: entry n is the score needed for the next
    /// room when n rooms are open.
    /// </summary>
    List<int>               m_scoresUnlockedNextRoom = new List<int>();

    RoomManager() 
    {
    }

    /// <summary>
    /// Limits shared by every RoomInfo; because they are static, Unity does not serialize them.
    /// </summary>
    [SerializeField]
    public static int MAXROOMLEVEL = 5;
    [SerializeField]
    public static int MAXCOINLEVEL = 6;

    /// <summary>
    /// Builds one DropItem for each DropItemID that has a saved key and loads it from storage; IDs
    /// without a key are left out.
    /// </summary>
    void LoadDropItems() {
        m_dropItemList.Clear();

        var kDropItemIDs = Enum.GetValues(typeof(DropItem.DropItemID));
        foreach (DropItem.DropItemID kItemValue in kDropItemIDs) {
            if (DropItem.HasKey(kItemValue)) {
                DropItem kDropItem = new DropItem();
                kDropItem.Reset();
                kDropItem.m_itemID = kItemValue;
                kDropItem.Load();

                m_dropItemList.Add(kDropItem);
            }
        }
    }

    void SaveDropItems() {
        for (int i = 0; i < m_dropItemList.Count; ++i) {
            DropItem dropItem = m_dropItemList[i];
            dropItem.Save();
        }
    }

    /// <summary>
    /// Parses the rooms XML again on every call. Returns TextHelper's text for the first CoinText
    /// element whose Level attribute equals coinLvl, or an empty string when none matches. A Level
    /// that is not a number makes int.Parse throw.
    /// </summary>
    public string GetCoinLevelText(int coinLvl) {
        XmlDocument xmlDoc = new XmlDocument();
        TextAsset xmlBundle = Resources.Load("Xml/Rooms") as TextAsset;
        xmlDoc.LoadXml(xmlBundle.text);
        XmlNodeList xmlNodeList;
        xmlNodeList = xmlDoc.SelectNodes("Rooms/CoinText");
        foreach (XmlNode xmlNode in xmlNodeList) {
            XmlElement xmlRoomElement = (XmlElement)xmlNode;
            if (xmlRoomElement == null) {
                continue;
            }

            int level = int.Parse(xmlRoomElement.GetAttribute("Level"));
            if (level == coinLvl) {
                return TextHelper.Text(xmlRoomElement.FirstChild.Value);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Rebuilds the room list from each Rooms/Room element in XML order. Each room is Reset to
    /// defaults, filled from attributes, then Loaded so that saved progress overrides the defaults.
    /// </summary>
    public void Init() {
        m_subNumberRooms = SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectUnlockedRoomsNumberChange>();

        m_roomList.Clear();
        XmlDocument xmlDoc = new XmlDocument();
        string xmlFile = "Xml/Rooms";
        string xmlBundle = Resources.Load(xmlFile).ToString();
        xmlDoc.LoadXml(xmlBundle);

        XmlNodeList xmlNodeList;
        xmlNodeList = xmlDoc.SelectNodes("Rooms/Room");
        foreach (XmlNode xmlNode in xmlNodeList) {
            XmlElement xmlRoomElement = (XmlElement)xmlNode;
            if (xmlRoomElement == null) {
                continue;
            }

            RoomInfo roomInfo = new RoomInfo();
            roomInfo.Reset();
            roomInfo.m_index = int.Parse(xmlRoomElement.GetAttribute("Index"));
            roomInfo.m_name = xmlRoomElement.GetAttribute("Name");
            roomInfo.m_desc = xmlRoomElement.GetAttribute("Desc");
            roomInfo.Action = xmlRoomElement.GetAttribute("Action");
            roomInfo.m_prefabName = xmlRoomElement.GetAttribute("PrefabName");
            roomInfo.m_uiTexture = xmlRoomElement.GetAttribute("UITexture");
            roomInfo.UIGachaDoorPath_ = "UI/Rooms/" + xmlRoomElement.GetAttribute("UITextureDoor");
            roomInfo.uiCloseDoor_ = "UI/Rooms/" + xmlRoomElement.GetAttribute("UITextureDoorClose");
            roomInfo.m_emotionIcon = xmlRoomElement.GetAttribute("EmotionIcon");
            roomInfo.m_originStory = xmlRoomElement.GetAttribute("OriginStory");
            roomInfo._hazardStory = xmlRoomElement.GetAttribute("HazardStory");
            roomInfo.TutorialMessageKey = xmlRoomElement.GetAttribute("TutorialMessage");
            roomInfo.TeachAniName = xmlRoomElement.GetAttribute("TeachAniName");

            // Only the first child's text is used. If it is not an int, the dependence stays 0,
            // meaning no prerequisite.
            XmlNode xmlDependenceNode = xmlRoomElement.SelectSingleNode("UnlockDependences");
            if (xmlDependenceNode != null) {
                string value = xmlDependenceNode.FirstChild.InnerText.ToString();
                int intValue = 0;
                if (int.TryParse(value, out intValue)) {
                    roomInfo.DependenceRoomIndex = intValue;
                }
            }

            roomInfo.Load();
            m_roomList.Add(roomInfo);
        }

        // Listed rooms are added to m_initUnlockedIndex on every Init, but unlocked only on the
        // first Init after install or after Reset.
        bool isRoomInitUnlocked = PlayerPrefsX.GetBool(IS_ROOM_INIT_UNLOCKED, false);

        xmlNodeList = xmlDoc.SelectNodes("Rooms/InitUnlocked");
        foreach (XmlNode xmlNode in xmlNodeList) {
            XmlElement xmlRoomElement = (XmlElement)xmlNode;
            if (xmlRoomElement == null) {
                continue;
            }

            int roomIndex = int.Parse(xmlRoomElement.GetAttribute("Index"));

            if (!isRoomInitUnlocked)
            {
                Unlock(roomIndex);
            }

            m_initUnlockedIndex.Add(roomIndex);
        }
        PlayerPrefsX.SetBool(IS_ROOM_INIT_UNLOCKED, true);

        m_scoresUnlockedNextRoom.Clear();
        // Thresholds come first from this online value, a comma-separated list such as
        // "100,250,500". A parse failure is swallowed and keeps whatever entries were added before
        // it.
        string onlineValue = Yodo1SDK.OnlineValue("ScoresUnlockRoom");
        if (!string.IsNullOrEmpty(onlineValue)) {
            try {
                string[] scores = onlineValue.Split(',');
                for (int i = 0; i < scores.Length; ++i) {
                    m_scoresUnlockedNextRoom.Add(int.Parse(scores[i]));
                }
            } catch (Exception) {
            }
        }
        // The XML scores are used only when the online value gave none; each bad node is logged
        // and skipped.
        if (m_scoresUnlockedNextRoom.Count == 0) {
            xmlNodeList = xmlDoc.SelectNodes("Rooms/ScoresUnlockRoom/score");
            foreach (XmlNode xmlNode in xmlNodeList) {
                try
                {
                    m_scoresUnlockedNextRoom.Add(int.Parse(xmlNode.InnerText));
                }
                catch (Exception e)
                {
                    Debug.LogError("read the xml node error: ScoresUnlockRoom/score. - " + e);
                }
            }
        }

        // Keeps at least one room open: the first initially unlocked index, or else the first room
        // in XML order.
        if (GetUnlockedCount() <= 0)
        {
            if (m_initUnlockedIndex.Count > 0)
            {
                Unlock(m_initUnlockedIndex[0]);
            }
            else
            {
                Unlock(m_roomList[0].m_index);
            }
        }

        LoadDropItems();
    }

    public void Save() {
        foreach (RoomInfo roomInfo in m_roomList) {
            roomInfo.Save();
        }
    }

    /// <summary>
    /// Clears the first-run flag so the next Init unlocks the initial rooms again, then resets and
    /// saves every room. The initial index list and the drop items are left as they are.
    /// </summary>
    public void Reset() {
        PlayerPrefsX.SetBool(IS_ROOM_INIT_UNLOCKED, false);
            
        foreach (RoomInfo roomInfo in m_roomList) {
            roomInfo.Reset();
            roomInfo.Save();
        }
    }

    public bool IsInitUnlocked(int index) {
        foreach (int i in m_initUnlockedIndex) {
            if (i == index)
                return true;
        }
        return false;
    }

    public bool IsUnlocked(int index) {
        if (m_roomList != null) {
            RoomInfo roomInfo = m_roomList.Find(x => x.m_index == index);
            if (roomInfo != null) {
                return roomInfo.m_isUnlocked;
            }
        }
        return false;
    }

    public bool IsAllUnlocked()
    {
        foreach (RoomInfo roomInfo in m_roomList)
        {
            if (!roomInfo.m_isUnlocked)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Goes through Lock so that each room gets the full lock side effects.
    /// </summary>
    public void LockAll()
    {
        foreach (RoomInfo roomInfo in m_roomList)
        {
            if (roomInfo.m_isUnlocked)
            {
                Lock(roomInfo.m_index);
            }
        }
    }

    public void UnlockAll()
    {
        foreach (RoomInfo roomInfo in m_roomList)
        {
            if (!roomInfo.m_isUnlocked)
            {
                Unlock(roomInfo.m_index);
            }
        }
    }

    /// <summary>
    /// Unlock the specified index.
    /// </summary>
    public bool Unlock(int index) {
        // Returns false and does nothing for an unknown or already unlocked index. Otherwise it
        // sets coin level 1, saves, notifies the subject, sends a PE_UNLOCKROOM player event
        // carrying the index, and adds the room to RoomOrderLogic.
        if (m_roomList != null) {
            RoomInfo roomInfo = m_roomList.Find(x => x.m_index == index);
            if (roomInfo != null && !roomInfo.m_isUnlocked) {
                roomInfo.m_isUnlocked = true;
                roomInfo.OnUnlock();
                roomInfo.Save();

                if (m_subNumberRooms) {
                    m_subNumberRooms.Notify();
                }

                PlayerEventParam playerEvent = new PlayerEventParam();
                playerEvent.pe = RoDPlayerEvent.PE_UNLOCKROOM;
                playerEvent.paramN = roomInfo.m_index;
                Singleton<PlayerEventMgr>.Instance().SendEvent(playerEvent);

                SingletonBehaviour<RoomOrderLogic>.Instance().PushBackNewUnlockedRoom(roomInfo.m_index);

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike Unlock, this acts even on a room that is already locked. It also resets the room's
    /// progress (levels, play count, passed flag, stories) before saving.
    /// </summary>
    public void Lock(int index)
    {
        if (m_roomList != null)
        {
            RoomInfo roomInfo = m_roomList.Find(x => x.m_index == index);
            if (roomInfo != null)
            {
                roomInfo.m_isUnlocked = false;
                roomInfo.Reset();
                roomInfo.Save();

                if (m_subNumberRooms)
                {
                    m_subNumberRooms.Notify();
                }

                SingletonBehaviour<RoomOrderLogic>.Instance().RemoveNewUnlockedRoom(roomInfo.m_index, true);
            }
        }
    }

    public int GetUnlockedCount() {
        if (m_roomList != null) {
            int count = 0;

            for (int i = 0; i < m_roomList.Count; ++i) {
                RoomInfo roomInfo = m_roomList[i];
                if (roomInfo.m_isUnlocked) {
                    count++;
                }
            }

            return count;
        }
        return 0;
    }

    /// <summary>
    /// With thresholds [100, 250, 500], one unlocked room gives 250, and three or more give the
    /// last entry, 500. An empty list makes the index -1, which List throws on.
    /// </summary>
    public int GetScoreUnlockNextRoom()
    {
        int numUnlocked = GetUnlockedCount();
        int count = m_scoresUnlockedNextRoom.Count;
        if (numUnlocked < count)
        {
            return m_scoresUnlockedNextRoom[numUnlocked];
        }
        else
        {
            return m_scoresUnlockedNextRoom[count - 1];
        }
    }

    public int GetCount() {
        if (m_roomList != null) {
            return m_roomList.Count;
        }
        return 0;
    }

    public RoomInfo GetRoomInfo(int roomIndex) {
        if (m_roomList != null) {
            return m_roomList.Find(x => x.m_index == roomIndex);
        }
        return null;
    }

    public RoomInfo GetRoomInfo(string prefabName) {
        if (m_roomList != null) {
            return m_roomList.Find(x => x.m_prefabName == prefabName);
        }
        return null;
    }

    /// <summary>
    /// Returns 0 for an empty name. For an unknown non-empty name, Find returns null and reading
    /// m_index throws.
    /// </summary>
    public int GetRoomID(string prefabName) {
        if (m_roomList != null && prefabName != string.Empty) {
            return m_roomList.Find(x => x.m_prefabName == prefabName).m_index;
        }
        return 0;
    }

    /// <summary>
    /// Returns the live list rather than a new one, so callers that change it change the manager's
    /// state.
    /// </summary>
    public List<RoomInfo> GetRoomList() {
        return m_roomList;
    }

    /// <summary>
    /// Builds a new list on each call, in room-list order.
    /// </summary>
    public List<RoomInfo> GetUnlockedRooms() {
        List<RoomManager.RoomInfo> unlockedRooms = new List<RoomInfo>();
        unlockedRooms.Clear();
        for (int i = 0; i < m_roomList.Count; ++i) {
            RoomInfo roomInfo = m_roomList[i];
            if (roomInfo.m_isUnlocked) {
                unlockedRooms.Add(roomInfo);
            }
        }
        return unlockedRooms;
    }

    /// <summary>
    /// A roomID of 0 or below gives null rather than an empty list.
    /// </summary>
    public List<DropItem> GetDropItems(int roomID) {
        if (roomID > 0) {
            return m_dropItemList.FindAll(x => x.m_roomID == roomID);
        }
        return null;
    }

    public void AddDropItem(DropItem kDropItem) {
        // Replaces any item with the same ID; when none matches, Remove(null) just returns false.
        // The new item is saved at once.
        DropItem kFindItem = m_dropItemList.Find(x => x.m_itemID == kDropItem.m_itemID);
        m_dropItemList.Remove(kFindItem);
        m_dropItemList.Add(kDropItem);
        kDropItem.Save();
    }

    public void DeleteDropItem(DropItem.DropItemID itemID) {
        // IDs of 0 or below are ignored. ClearData runs on the found item before it is taken out
        // of the list.
        if (itemID > 0) {
            DropItem kFindItem = m_dropItemList.Find(x => x.m_itemID == itemID);
            if (kFindItem != null) {
                kFindItem.ClearData();
            }
            m_dropItemList.Remove(kFindItem);
        }
    }

    /// <summary>
    /// True when every existing initially unlocked room is passed; also true when there are none.
    /// </summary>
    public bool IsPausedInitRooms()
    {
        RoomInfo roomInfo = null;
        for (int i = 0; i < m_initUnlockedIndex.Count; ++i)
        {
            roomInfo = GetRoomInfo(m_initUnlockedIndex[i]);
            if (roomInfo != null && !roomInfo.IsPassed)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// False as soon as any initially unlocked room has its revived-tutorial flag set.
    /// </summary>
    public bool NeverRevivedInitRooms()
    {
        RoomInfo roomInfo = null;
        for (int i = 0; i < m_initUnlockedIndex.Count; ++i)
        {
            roomInfo = GetRoomInfo(m_initUnlockedIndex[i]);
            if (roomInfo != null && roomInfo.IsRevivedTutorial)
            {
                return false;
            }
        }
        return true;
    }
}
