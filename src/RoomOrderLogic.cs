/*
 * Picks which room prefab to spawn next by a weighted random draw over the unlocked rooms, and
 * keeps per-room counters and a queue of newly unlocked rooms in PlayerPrefs. Init builds one
 * OrderInfo per unlocked room and reads the mission and skill room effects from an XML resource.
 * OnEnterRoom freezes the room just entered so later picks skip it, and resets the weights after
 * each full cycle. GetRoomName serves queued new rooms first; otherwise it rebalances weights by
 * play share, mission bonuses and skill bonuses before drawing. OnExitRoom marks a room passed and
 * drops it from the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class RoomOrderLogic : SingletonBehaviour<RoomOrderLogic>
{
    /// <summary>
    /// PlayerPrefs keys are built from these pieces: room 5's spawn count lives under
    /// "_RoomOrder_5_SpawnedCount_", and the new-room queue lives under
    /// "_RoomOrder__NewUnlockedRoom_".
    /// </summary>
    const string kStrRoomOrder = "_RoomOrder_";
    const string kStrSpawnedCount = "_SpawnedCount_";
    const string kStrNewUnlockedRoom = "_NewUnlockedRoom_";
    /// <summary>
    /// Number of room entries per cycle, and also the freeze value given to an entered room;
    /// InitOrderInfo lowers it to the unlocked room count when there are fewer rooms.
    /// </summary>
    const int kFreezeCount = 6;
    /// <summary>
    /// Mission and skill bonuses add the room count divided by these values to a room's weight, so
    /// with 8 rooms each bonus is 2.0.
    /// </summary>
    const int kMissionEffectAdditionOf = 4;
    const int kCharacterSkillEffectAdditionOf = 4;

    /// <summary>
    /// Entries counted since the last cycle reset in OnEnterRoom; it returns to zero once it
    /// reaches m_freezeCount.
    /// </summary>
    int m_cycledCount;
    List<OrderInfo> m_orderInfos = new List<OrderInfo>();
    /// <summary>
    /// Cycle length in effect for the current room set, which is kFreezeCount clamped to the
    /// unlocked room count.
    /// </summary>
    int m_freezeCount = kFreezeCount;

    /// <summary>
    /// Maps a mission ID to the rooms it boosts, and a character index to the skill-gated rooms it
    /// boosts; both tables are filled from XML once and reused across Init calls.
    /// </summary>
    Dictionary<string, List<MissionEffect>> m_effectOfMissions = new Dictionary<string, List<MissionEffect>>();
    Dictionary<int, List<CharacterSkillEffect>> m_effectOfCharacterSkills = new Dictionary<int, List<CharacterSkillEffect>>();

    /// <summary>
    /// Queue of new rooms that are served ahead of the weighted draw, front first; it is mirrored
    /// to PlayerPrefs as an underscore-terminated list.
    /// </summary>
    List<int> m_newUnlockedRoomIndexes = new List<int>();

    /// <summary>
    /// Rebuilds the new-room queue and the order table on every call, while the effect tables are
    /// read only when empty; returns true even when no rooms are unlocked.
    /// </summary>
    public bool Init()
    {
        InitNewUnlockedRoom();
        InitOrderInfo();

        // mission과 skill 효과는 한번만 init한다.
        InitEffectOfMissionAndSkill();

        return true;
    }

    /// <summary>
    /// Loading and then saving rewrites the stored queue without unparsable or duplicate entries,
    /// merged with any entries already held in memory.
    /// </summary>
    void InitNewUnlockedRoom()
    {
        LoadSavedNewUnlockedRoom();

        SaveNewUnlockedRoom();
    }

    /// <summary>
    /// Rebuilds the order table from RoomManager's unlocked rooms, starting every room unfrozen
    /// with weight 1 and restoring its spawn count from PlayerPrefs.
    /// </summary>
    void InitOrderInfo()
    {
        List<RoomManager.RoomInfo> unlockedRooms = RoomManager.Instance().GetUnlockedRooms();

        // With no unlocked rooms the method returns before clearing anything, so the previous
        // table and counters stay as they were.
        if (unlockedRooms.Count <= 0)
        {
            Debug.LogError("RoomOrderLogic, Init, Unlocked Room is null");
            return;
        }

        m_freezeCount = kFreezeCount;
        // For example, 3 unlocked rooms give a cycle of 3, so after entering two different rooms
        // only one room is left to draw.
        if (m_freezeCount > unlockedRooms.Count)
        {
            m_freezeCount = unlockedRooms.Count;
        }

        m_orderInfos.Clear();
        for (int i = 0; i < unlockedRooms.Count; i++)
        {
            RoomManager.RoomInfo roomInfo = unlockedRooms[i];

            OrderInfo orderInfo = new OrderInfo();
            orderInfo.m_roomIndex = roomInfo.m_index;
            orderInfo.m_roomName = roomInfo.m_prefabName;
            orderInfo.m_freezeCount = 0;
            orderInfo.m_weight = 1.0f;
            orderInfo.m_spawnedCount = GetSpawnedCount(roomInfo.m_index);
            // The played count comes from RoomInfo while the spawn count comes from PlayerPrefs;
            // OnEnterRoom increments both and writes each back to its own store.
            orderInfo.m_playedCount = roomInfo.PlayedCount;

            m_orderInfos.Add(orderInfo);
        }
        m_cycledCount = 0;
    }

    /// <summary>
    /// Reads Resources "Xml/RoomOrderEffect". Each MissionEffect element carries a MissionID and
    /// child elements with a RoomIndex. Each CharacterSkillEffect element carries a CharacterIndex,
    /// children with a ComponentName, and grandchildren with a RoomIndex.
    /// </summary>
    void InitEffectOfMissionAndSkill()
    {
		// The file load is skipped only when both tables are already filled; if just one table is
		// empty, the file is read again and only the empty table is rebuilt.
		if ( m_effectOfMissions.Count > 0 && m_effectOfCharacterSkills.Count > 0 )
			return;

        XmlDocument xmlDocument = new XmlDocument();

        string path = "Xml/RoomOrderEffect";
        string xmlFile = Resources.Load(path).ToString();
        xmlDocument.LoadXml(xmlFile);

        // mission effect
        if (m_effectOfMissions.Count <= 0)
        {
            m_effectOfMissions.Clear();

            XmlNodeList missionNodes = xmlDocument.SelectNodes("RoomOrderEffect/MissionEffect");
            for (int i = 0; i < missionNodes.Count; i++)
            {
                XmlElement missionNode = (XmlElement)missionNodes[i];
                if (missionNode == null)
                {
                    continue;
                }

                string missionID = missionNode.GetAttribute("MissionID");

                List<MissionEffect> missionEffects = null;
                // Repeated MissionEffect elements with the same MissionID append to one list
                // instead of replacing it.
                if (m_effectOfMissions.ContainsKey(missionID))
                {
                    missionEffects = m_effectOfMissions[missionID];
                }
                else
                {
                    missionEffects = new List<MissionEffect>();
                }

                for (int j = 0; j < missionNode.ChildNodes.Count; j++)
                {
                    XmlElement childNode = missionNode.ChildNodes[j] as XmlElement;
                    if (childNode == null)
                    {
                        continue;
                    }

                    // int.Parse throws on a missing or non-numeric RoomIndex, and the exception
                    // propagates out of Init.
                    int effectRoomIndex = int.Parse(childNode.GetAttribute("RoomIndex"));

                    MissionEffect missionEffect = new MissionEffect();
                    missionEffect.m_missionID = missionID;
                    missionEffect.m_effectRoomIndex = effectRoomIndex;
                    missionEffects.Add(missionEffect);
                }

                m_effectOfMissions[missionID] = missionEffects;
            }
        }

        // skill effect
        if (m_effectOfCharacterSkills.Count <= 0)
        {
            m_effectOfCharacterSkills.Clear();

            XmlNodeList characterSkillNodes = xmlDocument.SelectNodes("RoomOrderEffect/CharacterSkillEffect");
            for (int i = 0; i < characterSkillNodes.Count; i++)
            {
                XmlElement characterSkillNode = (XmlElement)characterSkillNodes[i];
                if (characterSkillNode == null)
                {
                    continue;
                }

                int characterIndex = int.Parse(characterSkillNode.GetAttribute("CharacterIndex"));

                List<CharacterSkillEffect> characterSkillEffects = null;
                if (m_effectOfCharacterSkills.ContainsKey(characterIndex))
                {
                    characterSkillEffects = m_effectOfCharacterSkills[characterIndex];
                }
                else
                {
                    characterSkillEffects = new List<CharacterSkillEffect>();
                }

                for (int j = 0; j < characterSkillNode.ChildNodes.Count; j++)
                {
                    XmlElement skillNode = characterSkillNode.ChildNodes[j] as XmlElement;
                    if (skillNode == null)
                    {
						continue;
                    }

                    string skillComponentName = skillNode.GetAttribute("ComponentName");

					// Each skill child yields one effect per room element below it, all tagged
					// with that skill's component name; a skill listing rooms 2 and 4 adds two
					// entries.
					for (int k = 0; k < skillNode.ChildNodes.Count; k++)
					{
						XmlElement childNode = skillNode.ChildNodes[k] as XmlElement;
						if (childNode == null)
						{
							continue;
						}

                        CharacterSkillEffect characterSkillEffect = new CharacterSkillEffect();
                        characterSkillEffect.m_characterIndex = characterIndex;
                        characterSkillEffect.m_skillEffectRoom.m_skillComponentName = skillComponentName;
                        characterSkillEffect.m_skillEffectRoom.m_effectRoomIndex = int.Parse(childNode.GetAttribute("RoomIndex"));
                        characterSkillEffects.Add(characterSkillEffect);
					}
                }

                m_effectOfCharacterSkills[characterIndex] = characterSkillEffects;
            }
        }
    }

    int GetSpawnedCount(int roomIndex)
    {
        return PlayerPrefs.GetInt(kStrRoomOrder + roomIndex + kStrSpawnedCount, 0);
    }

    void SetSpawnedCount(int roomIndex, int count)
    {
        PlayerPrefs.SetInt(kStrRoomOrder + roomIndex + kStrSpawnedCount, count);
    }

    /// <summary>
    /// Called on room entry to update freezes and counters; a room ID of zero or below is ignored
    /// and does not count toward the cycle.
    /// </summary>
    public void OnEnterRoom(RoomBase room)
    {
        int roomIndex = room.GetRoomID();
        if (roomIndex <= 0)
        {
            return;
        }

        m_cycledCount++;
        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            // The entered room gets the full freeze value, and each later entry into a different
            // room lowers it by one, so the room stays out of GetRoomName's draw until its freeze
            // reaches zero or the cycle resets.
            if (roomIndex == m_orderInfos[i].m_roomIndex)
            {
                // 플레이 된 룸
                m_orderInfos[i].m_freezeCount = m_freezeCount;
                m_orderInfos[i].m_spawnedCount++;
                m_orderInfos[i].m_playedCount++;

                // The spawn count is persisted on every entry so it survives restarts;
                // InitOrderInfo reads it back.
                SetSpawnedCount(roomIndex, m_orderInfos[i].m_spawnedCount);

                RoomManager.RoomInfo roomInfo = RoomManager.Instance().GetRoomInfo(roomIndex);
                if (roomInfo != null)
                {
                    roomInfo.PlayedCount = m_orderInfos[i].m_playedCount;
                }

                // On the entry that completes a cycle, the entered room keeps a freeze of 1 so it
                // cannot be drawn again immediately, and its weight returns to 1.
                if (m_cycledCount >= m_freezeCount)
                {
                    m_orderInfos[i].m_freezeCount = 1;
                    m_orderInfos[i].m_weight = 1.0f;
                }

                // With a single room nothing else could be drawn, so that room is never frozen.
                if (m_orderInfos.Count == 1)
                {
                    m_orderInfos[i].m_freezeCount = 0;
                }
            }
            else
            {
                m_orderInfos[i].m_freezeCount--;
                if (m_orderInfos[i].m_freezeCount < 0)
                {
                    m_orderInfos[i].m_freezeCount = 0;
                }

                // When a cycle completes, every other room is unfrozen and its weight is reset to
                // 1, which undoes the adjustments GetRoomName has accumulated; with a cycle of 6,
                // the sixth entry leaves only the room just entered frozen.
                if (m_cycledCount >= m_freezeCount)
                {
                    m_orderInfos[i].m_freezeCount = 0;
                    m_orderInfos[i].m_weight = 1.0f;
                }
            }
        }

        // The counter is reset after the loop so that every room above saw the same
        // completed-cycle test.
        if (m_cycledCount >= m_freezeCount)
        {
            m_cycledCount = 0;
        }
    }

    /// <summary>
    /// Marks the room passed and drops it from the new-room queue, but only for rooms that are in
    /// the order table and have a RoomInfo.
    /// </summary>
    public void OnExitRoom(RoomBase room)
    {
        int roomIndex = room.GetRoomID();
        if (roomIndex <= 0)
        {
            return;
        }

        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            if (roomIndex == m_orderInfos[i].m_roomIndex)
            {
                RoomManager.RoomInfo roomInfo = RoomManager.Instance().GetRoomInfo(roomIndex);
                if (roomInfo != null)
                {
                    roomInfo.IsPassed = true;

                    RemoveNewUnlockedRoom(roomIndex);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Queues a room behind all pending new rooms; reloading first merges the stored entries, and
    /// an existing entry is moved rather than duplicated.
    /// </summary>
    public void PushBackNewUnlockedRoom(int index)
    {
        LoadSavedNewUnlockedRoom();

        if (m_newUnlockedRoomIndexes.Contains(index))
        {
            m_newUnlockedRoomIndexes.Remove(index);
        }

        m_newUnlockedRoomIndexes.Add(index);

        SaveNewUnlockedRoom();
    }

    /// <summary>
    /// Queues a room ahead of all pending new rooms, so GetRoomName serves it first unless it is
    /// the active room.
    /// </summary>
    public void PushFrontNewUnlockedRoom(int index)
    {
        LoadSavedNewUnlockedRoom();

        if (m_newUnlockedRoomIndexes.Contains(index))
        {
            m_newUnlockedRoomIndexes.Remove(index);
        }

        m_newUnlockedRoomIndexes.Insert(0, index);

        SaveNewUnlockedRoom();
    }

    /// <summary>
    /// Merges the stored string into the in-memory list without clearing it: entries already held
    /// keep their place, new ones are appended in stored order, and the empty piece after the
    /// trailing underscore is skipped.
    /// </summary>
    void LoadSavedNewUnlockedRoom()
    {
        string newUnlockedRooms = PlayerPrefs.GetString(kStrRoomOrder + kStrNewUnlockedRoom);
        if (newUnlockedRooms.Length > 0)
        {
            string[] splitString = newUnlockedRooms.Split('_');

            for (int i = 0; i < splitString.Length; i++)
            {
                if (splitString[i].Length <= 0)
                {
                    continue;
                }

                try
                {
                    int index = int.Parse(splitString[i]);
                    if (m_newUnlockedRoomIndexes.Contains(index))
                    {
                        continue;
                    }

                    m_newUnlockedRoomIndexes.Add(index);
                }
                catch
                {
                    // An unparsable piece is logged and dropped, and the next save leaves it out.
                    Debug.LogError("RoomOrderLogic, LoadSavedNewUnlockedRoom, New Unlocked Room Index Invalid: " + splitString[i]);
                }
            }
        }
    }

    /// <summary>
    /// For example, the queue [3, 7] is written as "3_7_", and an empty queue writes an empty
    /// string.
    /// </summary>
    void SaveNewUnlockedRoom()
    {
        string newUnlockedRooms = string.Empty;
        for (int i = 0; i < m_newUnlockedRoomIndexes.Count; i++)
        {
            newUnlockedRooms += (m_newUnlockedRoomIndexes[i] + "_");
        }

        PlayerPrefs.SetString(kStrRoomOrder + kStrNewUnlockedRoom, newUnlockedRooms);
    }

    /// <summary>
    /// Passing isSave as false leaves PlayerPrefs unchanged, so several removals can be saved in
    /// one write.
    /// </summary>
    public void RemoveNewUnlockedRoom(int index, bool isSave = true)
    {
        if (m_newUnlockedRoomIndexes.Count > 0)
        {
            m_newUnlockedRoomIndexes.Remove(index);
        }

        if (isSave)
        {
            SaveNewUnlockedRoom();
        }
    }

    void ClearNewUnlockedRoom(bool isSave = true)
    {
        m_newUnlockedRoomIndexes.Clear();

        if (isSave)
        {
            SaveNewUnlockedRoom();
        }
    }

    bool HasNewUnlockedRoom()
    {
        return (m_newUnlockedRoomIndexes.Count > 0);
    }

    /// <summary>
    /// Returns the prefab name of the next room to spawn, or an empty string when no room can be
    /// chosen. It changes the stored weights, so repeated calls with no room entry in between keep
    /// adding corrections and bonuses.
    /// </summary>
    public string GetRoomName()
    {
        if (HasNewUnlockedRoom())
        {
            // The first queued room that exists and is not the active room wins, bypassing
            // freezes, weights and asset checks.
            for (int i = 0; i < m_newUnlockedRoomIndexes.Count; i++)
            {
                int index = m_newUnlockedRoomIndexes[i];
                RoomManager.RoomInfo roomInfo = RoomManager.Instance().GetRoomInfo(index);

                if (roomInfo != null &&
                    roomInfo.m_index != GameController.Instance().GetActiveRoom().GetRoomID())
                {
                    return roomInfo.m_prefabName;
                }
            }
        }

        if (m_orderInfos.Count <= 0)
        {
            Debug.LogError("RoomOrderLogic, GetRoomName, Order Info is null");
            return string.Empty;
        }

        #region Initial Setting

        // Weight total of the unfrozen rooms, taken before any adjustment; it scales the
        // play-share correction below.
        float totalWeightOfNonFreezedRoom = 0.0f;
        int totalPlayedCount = 0;
        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            if (m_orderInfos[i].m_freezeCount <= 0)
            {
                totalWeightOfNonFreezedRoom += m_orderInfos[i].m_weight;
            }

            totalPlayedCount += m_orderInfos[i].m_playedCount;
        }

        // 모든 룸의 평균 플레이된 비율
        float averagePlayedCountPercentage = 0.0f;
        if (totalPlayedCount > 0)
        {
            // Even share of plays per room, for example 0.25 with four rooms; it stays 0 until any
            // room has been played.
            averagePlayedCountPercentage = (1.0f / m_orderInfos.Count);
        }

        // 룸의 무게가 계속 변하므로 플레이 된 수에 대한 비율 채크를 최신 정보로 갱신한다.
        float totalWeightOfNonFreezedRoom2 = 0.0f;
        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            m_orderInfos[i].m_percentageOfPlayedCount = 0.0f;
            if (totalPlayedCount > 0)
            {
                m_orderInfos[i].m_percentageOfPlayedCount = (float)m_orderInfos[i].m_playedCount / totalPlayedCount;
            }

            float additionalWeightValue = 0.0f;
            if (m_orderInfos[i].m_freezeCount > 0)
            {
                continue;
            }

            // 전체 평균 플레이된 퍼센테이지 보다 높으면 가중치 낮춤
            //  $가중치 = a*b
            //  $a = 룸 평균 플레이 된 퍼센테이지 - 플레이 된 퍼센테이지
            //  $b = 가중치 합계
            if (m_orderInfos[i].m_percentageOfPlayedCount > 0.0f /* 최초 한번 플레이된 가중치는 조정하지 않는다. */)
            {
                // Worked case: four rooms with plays 6, 2, 2 and 0, where one 2-play room is
                // frozen, so the unfrozen total is 3. The other 2-play room has share 0.2, gains
                // (0.25 - 0.2) * 3 = 0.15 and becomes 1.15. The 6-play room gains -1.05 and drops
                // to -0.05. The unplayed room stays at 1.
                additionalWeightValue = (averagePlayedCountPercentage - m_orderInfos[i].m_percentageOfPlayedCount);
                additionalWeightValue = additionalWeightValue * totalWeightOfNonFreezedRoom;
                m_orderInfos[i].m_weight += additionalWeightValue;
            }

            // This second total covers only the adjusted unfrozen weights; the bonuses below are
            // added to it so that the later percentages use the final weights.
            totalWeightOfNonFreezedRoom2 += m_orderInfos[i].m_weight;
        }

        // 미션 진행에 따라 활성화 되는 룸의 가중치를 높임
        //  $미션으로 등장하는 룸의 등장 확률을 높인다.
        //  $진행중인 미션에 대해서.
        //  1.미션 목록 얻어옴
        //  2.진행중인 미션에 연결된 룸의 효과를 모은다.
        List<MissionEffect> activeMissionEffects = new List<MissionEffect>();
        if (m_effectOfMissions.Count > 0)
        {
            GameObject global = GameManager.Instance().GetGlobal();
            if (global)
            {
                MissionManager missionManager = global.GetComponent<MissionManager>();
                if (missionManager)
                {
                    List<RoDMission> missions = missionManager.GetStageMissions();
                    for (int i = 0; i < missions.Count; i++)
                    {
                        // Only missions in the current state contribute room effects; several
                        // missions may name the same room, but that room gets the bonus at most
                        // once.
                        if (missions[i].GetState() != RoDMission.RoDMissionState.MS_CURRENT)
                        {
                            continue;
                        }

                        string missionID = missions[i]._missionID.ToString();
                        if (m_effectOfMissions.ContainsKey(missionID))
                        {
                            activeMissionEffects.AddRange(m_effectOfMissions[missionID]);
                        }
                    }
                }
            }
        }

        // 케릭터 스킬 효과를 받을 수 있는 경우 가중치를 높임
        //  $스킬이 유효한 스테이지에 대해서만
        //  $스킬 전략 : 특정 스테이지를 등장할 수 있도록 기회 자체를 높여준다.
        //  1.현재 케릭터에 대한 정보를 얻어옴
        //  2.케릭터가 사용하는 스킬을 얻어옴
        //  3.사용하는 스킬이 해당 스테이지에 유효하면 등장 확률을 높임
        List<CharacterSkillEffect> activeSkillEffects = new List<CharacterSkillEffect>();
        // Skill effects come only from the entries listed for the active character's ID; whether
        // each one applies is decided per room below.
        CharacterBase activeCharacter = GameController.Instance().GetCharacter();
        if (activeCharacter != null &&
            m_effectOfCharacterSkills.Count > 0)
        {
            int characterIndex = activeCharacter.GetCharacterID();
            if (m_effectOfCharacterSkills.ContainsKey(characterIndex))
            {
                activeSkillEffects.AddRange(m_effectOfCharacterSkills[characterIndex]);
            }
        }

        // 가중치를 조절한다.
        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            float activeMissionWeight = 0.0f;
            float activeSkillWeight = 0.0f;
            if (m_orderInfos[i].m_freezeCount > 0)
            {
                continue;
            }

            for (int j = 0; j < activeMissionEffects.Count; j++)
            {
                if (m_orderInfos[i].m_roomIndex != activeMissionEffects[j].m_effectRoomIndex)
                {
                    continue;
                }

                // With 8 rooms this adds 2.0, and the break keeps several matching missions from
                // stacking.
                activeMissionWeight = m_orderInfos.Count / (float)kMissionEffectAdditionOf;
                m_orderInfos[i].m_weight += activeMissionWeight;
                totalWeightOfNonFreezedRoom2 += activeMissionWeight;

                break;
            }

            for (int j = 0; j < activeSkillEffects.Count; j++)
            {
                if (m_orderInfos[i].m_roomIndex != activeSkillEffects[j].m_skillEffectRoom.m_effectRoomIndex)
                {
                    continue;
                }

                // The component name is resolved through Type.GetType, and names that do not
                // resolve are skipped.
                System.Type skillType = System.Type.GetType(activeSkillEffects[j].m_skillEffectRoom.m_skillComponentName);
                if (skillType == null)
                {
                    continue;
                }

                // The skill may sit on the character object or on one of its children.
                Component component = activeCharacter.GetComponent(skillType);
                if (component == null)
				{
					component = activeCharacter.GetComponentInChildren(skillType);
					if (component == null)
					{
						continue;
					}
				}

                if (component is SkillBase)
                {
                    SkillBase skill = (SkillBase)component;
                    // The room index is cast to RoomManager.RoomType, so skill checks rely on room
                    // indexes matching that enum's values.
                    if (skill.IsEffectiveNextRoom((RoomManager.RoomType)m_orderInfos[i].m_roomIndex) == false)
                    {
                        continue;
                    }

                    // Like the mission bonus, this is applied at most once per room; a room can
                    // receive both bonuses.
                    activeSkillWeight = m_orderInfos.Count / (float)kCharacterSkillEffectAdditionOf;
                    m_orderInfos[i].m_weight += activeSkillWeight;
                    totalWeightOfNonFreezedRoom2 += activeSkillWeight;

                    break;
                }
            }
        }
        #endregion

        #region Ratio making

        List<Ratio.RatioIndex> ratioIndex = new List<Ratio.RatioIndex>();
        // arrayList holds each candidate's percentage, and ratioIndex holds the matching
        // m_orderInfos position at the same list index, so the drawn index maps back to a room.
        ArrayList arrayList = new ArrayList();
        for (int i = 0; i < m_orderInfos.Count; i++)
        {
            if (m_orderInfos[i].m_freezeCount > 0)
            {
                continue;
            }

            // Rooms whose asset is not loaded are left out, but their weight stays in the total,
            // so the remaining percentages can sum to less than 100.
            if (RoomLoader.Instance().IsAssetLoaded(m_orderInfos[i].m_roomName) == false)
            {
                continue;
            }

            float percentage = (m_orderInfos[i].m_weight / totalWeightOfNonFreezedRoom2) * 100.0f;
            // Rooms pushed to zero or negative weight by the play-share correction are left out of
            // the draw.
            if (percentage <= 0.0f)
            {
                continue;
            }

            arrayList.Add(percentage);

            Ratio.RatioIndex sub = new Ratio.RatioIndex();
            sub.m_index = i;

            ratioIndex.Add (sub);
        }

        #endregion

        #region Get Random

        const int loopCount = 3;
        // A negative result is treated as no pick and falls through to the warning and the empty
        // return.
        int arrayListIndex = Ratio.GetRandomIndex(arrayList, loopCount);

        if (arrayListIndex >= 0)
        {
            return m_orderInfos[ratioIndex[arrayListIndex].m_index].m_roomName;
        }

        #endregion

        Debug.LogWarning("RoomOrderLogic, GetRoomName, Failed");

        return string.Empty;
    }

    /// <summary>
    /// Per-room scheduling state: a freeze count above zero excludes the room from the draw, the
    /// weight accumulates corrections until a cycle reset, and the played share is recomputed on
    /// each GetRoomName call.
    /// </summary>
    class OrderInfo
    {
        public int m_roomIndex;
        public string m_roomName;
        public int m_freezeCount;
        public float m_weight;
        public int m_spawnedCount;
        public int m_playedCount;
        public float m_percentageOfPlayedCount;
    }

    class MissionEffect
    {
        public string m_missionID;
        public int m_effectRoomIndex;
    }

    class CharacterSkillEffect
    {
        public int m_characterIndex;
        /// <summary>
        /// Created together with its owner so the XML loader can fill its fields directly.
        /// </summary>
        public SkillEffectRoom m_skillEffectRoom = new SkillEffectRoom();
        public class SkillEffectRoom
        {
            public string m_skillComponentName;
            public int m_effectRoomIndex;
        }
    }
}
