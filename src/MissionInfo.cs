/*
 * Holds one mission's configuration, parsed from a comma-separated row, plus its runtime cooldown.
 * GetInfoByRaw builds an instance from a line, and InitByRawText splits the columns, expands
 * pipe-separated ranges and lists, and turns the rarity codes into character lists through
 * CharacterManager. Lock state and the required flags are derived from those lists. The localized
 * description is cached and fetched again from TextHelper whenever the language changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class MissionInfo
{
    /// <summary>
    /// A row needs at least ten columns; an eleventh, when present, is the name.
    /// </summary>
    public const int DATA_COLUM_NUM = 10;
    /// <summary>
    /// These values in the character column stand for every character of rarity 1 or 2,
    /// respectively.
    /// </summary>
    public const string K_COMMON_CHAR_ID = "1000";
    public const string K_RARE_CHAR_ID = "2000";

    public string m_name;
    public int m_id;
    public int m_category;
    public int m_goal_min;
    public int m_goal_max;
    public int m_reward_gold_min;
    public int m_reward_gold_max;
    public int m_cooldown_period;
    public int m_weight;
    public string m_desc_key;
    public List<int> m_required_charId_list;
    public List<int> m_required_roomId_list;
    private string _m_desc_raw;
    public string m_language;
    public bool m_isCharacterRequired;
    public bool m_isRoomRequired;
    private bool m_isLocked;
    public bool m_isActive;
    public int m_cooldownNum;

    public string m_desc_raw
    {
        get
        {
            // Refreshing on a language change lets the text follow a language switch without
            // parsing the row again.
            if(string.IsNullOrEmpty(_m_desc_raw) || m_language != TextHelper.language)
            {
                m_language = TextHelper.language;
                _m_desc_raw = TextHelper.Text(m_desc_key);
            }
            
            return _m_desc_raw;
        }
    }

    public bool IsLocked
    {
        get
        {
            // The getter recomputes on every read, replacing anything stored through the setter.
            m_isLocked = IsCharLock || IsRoomLock;
            return m_isLocked;
        }
        set
        {
            m_isLocked = value;
        }
    }

    public bool IsRoomLock
    {
        get
        {
            // Locked only when rooms are required and none of them is unlocked; one unlocked room
            // is enough to unlock. An empty list means not locked. Ids of 0 or less, or a missing
            // RoomManager, never unlock.
            bool isLock = false;
            // check require rooms
            if (m_required_roomId_list.Count > 0)
            {
                isLock = true;
                for (int i = 0, n = m_required_roomId_list.Count; i < n; i++)
                {
                    int roomId = m_required_roomId_list[i];
                    // check if room unlocked: 
                    if (roomId > 0 && RoomManager.Instance() != null && RoomManager.Instance().IsUnlocked(roomId))
                    {
                        isLock = false;
                        return isLock;
                    }
                }
            }
            return isLock;
        }
    }

    public bool IsCharLock
    {
        get
        {
            // Follows the same rule as IsRoomLock, applied to characters through CharacterManager.
            bool isLock = false;
            // check require characters
            if (m_required_charId_list.Count > 0)
            {
                isLock = true;
                for (int i = 0, n = m_required_charId_list.Count; i < n; i++)
                {
                    int charId = m_required_charId_list[i];
                    // check if char unlocked: 
                    if (charId > 0 && CharacterManager.Instance() != null && CharacterManager.Instance().IsUnlocked(charId))
                    {
                        isLock = false;
                        return isLock;
                    }
                }
            }
            return isLock;
        }
    }

    public static MissionInfo GetInfoByRaw(string lineData)
    {
        if (!string.IsNullOrEmpty(lineData))
        {
            MissionInfo info = new MissionInfo();
            info.InitByRawText(lineData);
            return info;
        }
        return null;
    }

    public void InitByRawText(string raw)
    {
        // The columns are id, category, goal range, reward range, characters, rooms, cooldown,
        // weight, active flag (nonzero means active) and description key, in that order. A shorter
        // row leaves every field at its default. int.Parse throws on non-numeric text.
        string[] arr = raw.Split(new char[]{','});
        if (arr.Length >= DATA_COLUM_NUM)
        {
            m_id = int.Parse(arr[0]);
            m_category = int.Parse(arr[1]);
            m_cooldown_period = int.Parse(arr[6]);
            m_weight = int.Parse(arr[7]);
            m_isActive = int.Parse(arr[8]) == 0 ? false : true;
            m_desc_key = arr[9];
            if (arr.Length > DATA_COLUM_NUM)
            {
                m_name = arr[DATA_COLUM_NUM];
            }
            GetRangeInt(arr[2], out m_goal_min, out m_goal_max);
            GetRangeInt(arr[3], out m_reward_gold_min, out m_reward_gold_max); 
            GetListInt(arr[5], out m_required_roomId_list);
            if(string.Equals(arr[4], K_COMMON_CHAR_ID)){
                m_required_charId_list = GetCharactersByRarity(1);
            }
            else if(string.Equals(arr[4], K_RARE_CHAR_ID)){
                m_required_charId_list = GetCharactersByRarity(2);
            }
            else
            {
                GetListInt(arr[4], out m_required_charId_list);
            }
            
            //  语言 和 初始状态
            m_language = TextHelper.language;
            _m_desc_raw = TextHelper.Text(m_desc_key);
            // Both lists must be filled before this point, because the lock getters read their
            // counts.
            m_isLocked = IsCharLock || IsRoomLock;
            m_isCharacterRequired = false;
            // A character is required only if the list has entries and the first one is positive.
            // The room check below follows the same rule.
            if (m_required_charId_list != null && m_required_charId_list.Count > 0 && m_required_charId_list[0] > 0)
            {
                m_isCharacterRequired = true;
            }
            m_isRoomRequired = false;
            if (m_required_roomId_list != null && m_required_roomId_list.Count > 0 && m_required_roomId_list[0] > 0)
            {
                m_isRoomRequired = true;
            }
        }
    }

    /// <summary>
    /// An input of "0" or empty gives 1 to 1 and returns true, and "3|5" gives 3 to 5 and returns
    /// true. "4" gives 4 to 4 but returns false, and three or more parts leave 0 to 0.
    /// </summary>
    private bool GetRangeInt(string raw, out int min, out int max)
    {
        min = 0;
        max = 0;
        if(raw == "0" || string.IsNullOrEmpty(raw))
        {
            min = 1;
            max = 1;
            return true;
        }
        string[] arr = raw.Split(new char[]{'|'});
        if (arr.Length == 2)
        {
            min = int.Parse(arr[0]);
            max = int.Parse(arr[1]);
            return true;
        }
        else if (arr.Length == 1)
        {
            max = min = int.Parse(arr[0]);
        }
        return false;
    }

    /// <summary>
    /// Non-positive ids are dropped, so "3|0|7" gives [3, 7] and "0" gives an empty list. Split
    /// always yields at least one part, so a call that does not throw returns true.
    /// </summary>
    private bool GetListInt(string raw, out List<int> intList)
    {
        string[] arr = raw.Split(new char[]{'|'});
        intList = new List<int>(); 
        if (arr.Length > 0)
        {
            for (int i = 0, n = arr.Length; i < n; i++)
            {
                int v = int.Parse(arr[i]);
                if (v > 0)
                {
                    intList.Add(v);
                }
            }
            return true;
        }
        return false;
    }

    private List<int> GetCharactersByRarity(int level)
    {
        List<int> intList = new List<int>();

        List<CharacterManager.CharacterInfo> list = CharacterManager.Instance().GetCharactersWithRarity(level);
        for (int i = 0, n = list.Count; i < n; i++)
        {
            intList.Add(list[i].m_index);
        }

        return intList;
    }

    public void StartCooldown()
    {
        // The countdown starts at the full period. For example, with a period of 3, two calls to
        // AddCooldownPeriod leave 1, and further calls stop at 0.
        m_cooldownNum = m_cooldown_period;
    }

    public void AddCooldownPeriod(int ct = 1)
    {
        m_cooldownNum -= ct;
        if(m_cooldownNum<=0){
            m_cooldownNum = 0;
        }
    }
}
