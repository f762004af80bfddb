/*
 * Loads character definitions and skills from the Characters XML resource, merges each character's
 * saved progress from PlayerPrefs, and then serves as the place the game reads and changes that
 * progress. Init must run first: it builds the character list, applies the remote cold-down
 * override, performs the first-run unlocks and reads the selected character. Most other methods
 * find characters by their m_index through m_characterList. Each CharacterInfo persists its own
 * state under keys built from its index, while the manager persists the selection and the
 * free-regen flag. Cold downs are started by ColdDown, ticked once per second by Update and
 * reconciled with a timestamp by SyncColdDown.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The constructor is private, so code outside the class reaches the manager through
/// Singleton&lt;CharacterManager&gt;.Instance(), as LastSelectedCharIndex does.
/// </summary>
public class CharacterManager : Singleton<CharacterManager> {
    /// <summary>
    /// Highest bonus level; Init reads Bonus0 through Bonus5, so each BonusNumbers_ list has
    /// MAXBONUSLEVEL + 1 = 6 entries, and Upgrade stops offering a score bonus once _bonusLevel
    /// reaches 5.
    /// </summary>
    private const int MAXBONUSLEVEL = 5;
    private const string KEY_LAST_CHAR_INDEX = "key_last_char_index";
    /// <summary>
    /// Key fragments that CharacterInfo.Load and Save join with the character index: for index 7
    /// the level key is CharacterIndex_7_Level_ and the ownership key is CurrentOwnedCharacter_7.
    /// Changing any of these strings leaves earlier saved progress unread.
    /// </summary>
    private const string PREFIX_NUMBERDEATHS = "NumberDeaths";
    private const string CHARACTER_INDEX = "CharacterIndex_";
    private const string LEVEL = "_Level_";
    private const string OWNEDCHARACTERPREFIX = "CurrentOwnedCharacter_";
    /// <summary>
    /// Keys not tied to one character: the selected character index and the flag marking the
    /// first-run unlock as done.
    /// </summary>
    private const string SELECTEDCHARACTER = "SelectedCharacterIndex";
    private const string IS_CHARACTER_INIT_UNLOCKED = "IsCharacterInitUnlocked";
    /// <summary>
    /// Cold-down keys; the remaining time is stored as a float and the start time as a long written
    /// as a string.
    /// </summary>
    private const string COLD_DOWN_REMAINING = "_ColdDowmRemaining";
    private const string COLD_DOWN_LAST_TIME = "_ColdDowmLastTime";
    /// <summary>
    /// The skill level key is suffixed with the skill ID, not the character index, so characters
    /// that share a skill ID share one stored skill level.
    /// </summary>
    private const string CHARACTER_SKILL = "CharacterSkill_";
    private const string CHARACTER_BONUS = "CharacterBonusLevel_";
    // stories
    private const string PREFIX_CHARACTER_STORY = "CharacterStory_";
    // skins
    private const string PREFIX_CHARACTER_SKIN = "CharacterSkin_";
    private const string PREFIX_CHARACTER_SELECTEDSKIN = "CharacterSelectedSkin_";

    /// <summary>
    /// Stored as 1 or 0 and mirrored in m_isFreeRegen.
    /// </summary>
    private const string CHARACTER_FREE_REGEN = "CharacterFreeRegen";

    /// <summary>
    /// CHARACTER_MAX_LEVEL bounds SetLevel, while MAXCHALEVEL (10) bounds Upgrade, IsMaxLevel and
    /// IsUpgradeable, and is the level UnlockAll assigns.
    /// </summary>
    public const int CHARACTER_DEFAULT_LEVEL = 1;
    public const int CHARACTER_MAX_LEVEL = 3;
    [SerializeField]
    public static int MAXCHALEVEL = 10;

    /// <summary>
    /// CHARACTER_SKILL_MAX_LEVEL is the bound that SetSkillLevel checks and GetSkillLevelInfo
    /// clamps to.
    /// </summary>
    public const int CHARACTER_SKILL_MAX_LEVEL = 5;
    [SerializeField]
    public static int MAXSKILLLEVEL = 5;

    #region for character skin color by rarity (hex)
    /// <summary>
    /// Outcome returned by CharacterInfo.Upgrade: whether it succeeded, the category chosen, the
    /// character index, and the story or skin slot unlocked.
    /// </summary>
    public struct UpgradeResult {
        public bool _isSucceed;
        public CharacterManager.eUpgradeCategory _uc;
        public int _chaIndex;
        public int _storyUpgradeIndex;
        public int _upgradedSkinIndex;

        /// <summary>
        /// Resets to a failed, invalid result, with -1 meaning no story. _upgradedSkinIndex is left
        /// as is, which for a freshly created struct is 0.
        /// </summary>
        public void Clear() {
            _isSucceed = false;
            _uc = eUpgradeCategory.UPGRADE_INVALID;
            _chaIndex = 0;

            _storyUpgradeIndex = -1;
        }
    }
    /// <summary>
    /// Categories Upgrade can pick from; UPGRADE_INVALID marks that none applied.
    /// </summary>
    public enum eUpgradeCategory { 
        UPGRADE_INVALID,
        UPGRADE_SKILL,
        UPGRADE_STORY,      // unlock random story skinned
        UPGRADE_SKIN,       // unlock random skin
        UPGRADE_SCOREBONUS, // bonus for item occuring
    }
    /// <summary>
    /// Hex colour strings per rarity; they stay empty until Init finds a RarityColors node with at
    /// least three attributes.
    /// </summary>
    public static string RarityColorHexCommon = string.Empty;
    public static string RarityColorHexRare = string.Empty;
    public static string RarityColorHexLegend = string.Empty;
    #endregion

    /// <summary>
    /// All characters in XML order. Lookups search it by m_index, not by list position.
    /// </summary>
    private List<CharacterInfo> m_characterList = new List<CharacterInfo>();
    /// <summary>
    /// Indexes listed under InitUnlocked, in XML order. LastSelectedCharIndex and the fallback in
    /// Init use its first entry.
    /// </summary>
    private List<int> m_initUnlockedIndex = new List<int>();
    /// <summary>
    /// Skill definitions parsed in Init and found by skill ID.
    /// </summary>
    private List<CharacterSkill> m_characterSkillList = new List<CharacterSkill>();
    /// <summary>
    /// Held in memory only and never persisted.
    /// </summary>
    private int m_tempSelectedCharacter;
    private int m_SelectedCharacter;
    /// <summary>
    /// Previous selection, recorded by SetSelectedCharacter and ColdDown.
    /// </summary>
    private int m_LastSelectedCharacter;
    private bool m_isFreeRegen;

    /// <summary>
    /// Shuffled deck of unlocked characters dealt by GetRandomCharInfo; m_randCharIndex is the
    /// position of the next one to deal.
    /// </summary>
    private List<CharacterInfo> m_randCharList;
    private int m_randCharIndex;

    /// <summary>
    /// Seconds accumulated toward the next one-second cold-down tick in Update; SyncLocalPassedTime
    /// also adds to it.
    /// </summary>
    private float elapsedTime;

    public bool FreeRegen {
        get {
            return m_isFreeRegen;
        }
    }

    public List<CharacterInfo> CharacterList {
        get {
            return m_characterList;
        }
    }

    private CharacterManager() {
    }

    /// <summary>
    /// Builds the whole manager state. A second call replaces the character list but appends to
    /// m_initUnlockedIndex and m_characterSkillList, which are not cleared here.
    /// </summary>
    public void Init() {
        m_characterList.Clear();

        // Optional remote override for cold-down times: a comma list of exactly three values, one
        // per rarity. For example "30,60,120" gives a rarity-2 character 60 seconds. Any other
        // count falls back to each character's ColdDownTime attribute.
        string _coldDownValue = Yodo1SDK.OnlineValue("CharacterColdDown");
        string[] _cdVals = new string[] { };
        if (!string.IsNullOrEmpty(_coldDownValue)) {
            _cdVals = _coldDownValue.Split(',');
        }

        XmlDocument xmlDoc = new XmlDocument();
        string xmlResPath = "Xml/Characters";
        // Resources.Load finds Xml/Characters under a Resources folder, and its text is parsed as
        // one XML document.
        string xml = Resources.Load(xmlResPath).ToString();
        xmlDoc.LoadXml(xml);

        XmlNode _colorsNode = xmlDoc.SelectSingleNode("Document/Characters/RarityColors");
        // Colours are read by attribute position (common, rare, legend), not by attribute name.
        if (_colorsNode != null && _colorsNode.Attributes.Count > 2) {
            RarityColorHexCommon = _colorsNode.Attributes[0].InnerText;
            RarityColorHexRare = _colorsNode.Attributes[1].InnerText;
            RarityColorHexLegend = _colorsNode.Attributes[2].InnerText;
        }

        // caharcter
        XmlNodeList chracterNodeList = xmlDoc.SelectNodes("Document/Characters/Character");
        foreach (XmlNode iNode in chracterNodeList) {
            XmlElement chracterElement = (XmlElement)iNode;
            if (chracterElement == null) {
                continue;
            }

            CharacterInfo characterInfo = new CharacterInfo();
            // Init sets defaults that the XML values then overwrite; it leaves m_index at -1 until
            // Index is parsed.
            characterInfo.Init();

            characterInfo.m_index = int.Parse(chracterElement.GetAttribute("Index"));
            // A missing or non-numeric RarityLevel becomes 0. Such a character gets no remote
            // cold-down override and appears in none of the three rarity lists.
            if (!int.TryParse(chracterElement.GetAttribute("RarityLevel"), out characterInfo.RarityLevel_)) {
                characterInfo.RarityLevel_ = 0;
            }
            
            characterInfo.m_name = chracterElement.GetAttribute("Name");
            // Skin attributes are numbered from 1 in the XML, so Name_Skin1 to Name_Skin5 fill
            // slots 0 to 4; Icon_Skin attributes map the same way.
            for (int c = 0; c < characterInfo.SkinUnlocks.Length; ++c) {
                characterInfo.SetSkinName(c, chracterElement.GetAttribute("Name_Skin" + (c + 1).ToString()));
            }
            // load skin icon name
            for (int d = 0; d < characterInfo.SkinIcons.Length; ++d) {
                characterInfo.SetSkinIcon(d, chracterElement.GetAttribute("Icon_Skin" + (d + 1).ToString()));
            }
            // read score bonus numbers
            for (int bonusIndex = 0; bonusIndex <= MAXBONUSLEVEL; ++bonusIndex) {
                string _bonusSN = chracterElement.GetAttribute("Bonus" + bonusIndex.ToString());
                int _bonusN = 0;
                int.TryParse(_bonusSN, out _bonusN);
                characterInfo.BonusNumbers_.Add(_bonusN);
            }
            characterInfo.m_desc = chracterElement.GetAttribute("Desc");

            characterInfo._skillName = chracterElement.GetAttribute("SkillName");
            characterInfo._skillDesc = chracterElement.GetAttribute("SkillDesc");

            // Overrides the value 1 set by CharacterInfo.Init.
            characterInfo.m_slotCount = 2; // reset to 2 slots

            characterInfo.m_prefabName = chracterElement.GetAttribute("PrefabName");
            characterInfo.m_uiTexture = chracterElement.GetAttribute("UITexture");
            characterInfo.m_emotionIcon = chracterElement.GetAttribute("EmotionIcon");


            // RarityLevel_ picks the override entry, with rarity 1 using entry 0. Both paths parse
            // with the invariant culture, so a decimal point reads the same on every device
            // locale.
            if (_cdVals.Length == 3 && characterInfo.RarityLevel_ > 0) {
                characterInfo.m_coldDownPresetTime = float.Parse(_cdVals[characterInfo.RarityLevel_ - 1], System.Globalization.CultureInfo.InvariantCulture);
            }
            else {
                characterInfo.m_coldDownPresetTime = float.Parse(chracterElement.GetAttribute("ColdDownTime"), System.Globalization.CultureInfo.InvariantCulture);
            }

            characterInfo._originStory = chracterElement.GetAttribute("Lore1");
            characterInfo._quoteStory = chracterElement.GetAttribute("Lore2");
            characterInfo._gossipStory = chracterElement.GetAttribute("Lore3");

            // The skill ID comes from the first child element's Index attribute; a character
            // without child elements keeps skill ID 0.
            if (chracterElement.FirstChild != null) {
                XmlElement skillElement = (XmlElement)chracterElement.FirstChild;
                characterInfo.m_skillID = int.Parse(skillElement.GetAttribute("Index"));
            }

            // load from dir before add to character list
            characterInfo.Load();

            // Load, called just before this, needs m_index and m_skillID already parsed, because
            // the saved keys are built from them; while the index is still -1 it loads nothing.
            m_characterList.Add(characterInfo);
        }

        // unlock startup characters
        bool IsCharacterInitUnlocked = PlayerPrefsX.GetBool(IS_CHARACTER_INIT_UNLOCKED, false);
        // On the first run (flag false), each InitUnlocked character is unlocked and selected in
        // turn, so the last one listed ends up selected; later runs only record the indexes. The
        // flag is set after the loop whether or not any entry exists.
        chracterNodeList = xmlDoc.SelectNodes("Document/Characters/InitUnlocked");
        foreach (XmlNode iNode in chracterNodeList) {
            XmlElement chracterElement = (XmlElement)iNode;
            if (chracterElement == null) {
                continue;
            }
            int characterIndex = int.Parse(chracterElement.GetAttribute("Index"));
            if (!IsCharacterInitUnlocked) {
                Unlock(characterIndex);
                SetSelectedCharacter(characterIndex);
            }
            m_initUnlockedIndex.Add(characterIndex);
        }
        PlayerPrefsX.SetBool(IS_CHARACTER_INIT_UNLOCKED, true);

        // Ensures at least one character is unlocked even when saved data leaves none: the first
        // InitUnlocked entry, or else the first character in the list.
        if (GetUnlockedCount() <= 0) {
            if (m_initUnlockedIndex.Count > 0) {
                Unlock(m_initUnlockedIndex[0]);
            }
            else {
                Unlock(m_characterList[0].m_index);
            }
        }

        // Skills nest three levels: Skill, its level elements, and key/value elements under each
        // level. Dictionary.Add throws on a repeated Key within one level, and values are parsed
        // with the invariant culture.
        chracterNodeList = xmlDoc.SelectNodes("Document/Skills/Skill");
        foreach (XmlElement skillElement in chracterNodeList) {
            CharacterSkill skill = new CharacterSkill();
            skill.m_index = int.Parse(skillElement.GetAttribute("Index"));
            skill.m_name = skillElement.GetAttribute("Name");
            skill.m_desc = skillElement.GetAttribute("Desc");

            skill.m_skillLevels = new List<CharacterSkill.SkillLevel>();
            foreach (XmlElement iNode in skillElement.ChildNodes) {
                CharacterSkill.SkillLevel sklLvl = new CharacterSkill.SkillLevel();
                sklLvl.m_index = int.Parse(iNode.GetAttribute("Index"));
                sklLvl.m_desc = iNode.GetAttribute("Desc");

                sklLvl.m_skillAttributes = new Dictionary<string, float>();

                foreach (XmlElement levelNode in iNode.ChildNodes) {
                    string key = levelNode.GetAttribute("Key");
                    float val = float.Parse(levelNode.GetAttribute("Value"), System.Globalization.CultureInfo.InvariantCulture);
                    sklLvl.m_skillAttributes.Add(key, val);
                }
                skill.m_skillLevels.Add(sklLvl);
            }
            m_characterSkillList.Add(skill);
        }

        // Read after the first-run loop, whose SetSelectedCharacter calls already wrote this key;
        // with no saved value it defaults to 0. The last selection starts equal to it.
        m_SelectedCharacter = PlayerPrefs.GetInt(SELECTEDCHARACTER, 0);
        m_LastSelectedCharacter = m_SelectedCharacter;
        // Any nonzero stored value means a free regen is available.
        m_isFreeRegen = PlayerPrefs.GetInt(CHARACTER_FREE_REGEN, 0) == 0 ? false : true;
    }

    #region free regen
    /// <summary>
    /// Consumes the free regen once; does nothing when none is available.
    /// </summary>
    public void UseFreeRegen() {
        if (m_isFreeRegen) {
            m_isFreeRegen = false;
            PlayerPrefs.SetInt(CHARACTER_FREE_REGEN, 0);
        }
    }

    public void SetFreeRegen() {
        m_isFreeRegen = true;
        PlayerPrefs.SetInt(CHARACTER_FREE_REGEN, 1);
    }
    #endregion

    /// <summary>
    /// Writes every character's keys plus the selected index. SetLevel and SetSkillLevel call it
    /// even though each changes only one character.
    /// </summary>
    public void Save() {
        foreach (var characterInfo in m_characterList) {
            characterInfo.Save();
        }
        PlayerPrefs.SetInt(SELECTEDCHARACTER, m_SelectedCharacter);
    }

    /// <summary>
    /// The index and skill ID are kept across Init, so the following Save writes the reset values
    /// over the stored keys.
    /// </summary>
    public void Reset() {
        foreach (var characterInfo in m_characterList) {
            characterInfo.m_isUnlocked = false;

            // ClearColdDown runs before Init, while m_isColdDown still shows the running cold
            // down, so the cold-down keys are deleted and OnCoolDownEnd fires.
            characterInfo.ClearColdDown();
            int _index = characterInfo.m_index;
            int _skillID = characterInfo.m_skillID;
            characterInfo.Init();
            characterInfo.m_index = _index;
            characterInfo.m_skillID = _skillID;
            characterInfo.Save();
        }

        // Clearing the flag makes the next Init unlock and select the InitUnlocked characters
        // again.
        PlayerPrefsX.SetBool(IS_CHARACTER_INIT_UNLOCKED, false);
    }

    public bool IsInitUnlocked(int index) {
        foreach (int i in m_initUnlockedIndex) {
            if (i == index)
                return true;
        }

        return false;
    }

    /// <summary>
    /// -1 means the selected character; unknown indexes count as locked.
    /// </summary>
    public bool IsUnlocked(int index = -1) {
        if (index == -1)
            index = m_SelectedCharacter;

        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null) {
                return characterInfo.m_isUnlocked;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    public bool IsAllUnlocked() {
        foreach (var chaInfo in m_characterList) {
            if (!chaInfo.m_isUnlocked)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Locks every unlocked character except the selected one. Skins are locked first because
    /// LockSkins only acts on unlocked characters and would do nothing after Lock. Running cold
    /// downs are left in place.
    /// </summary>
    public void LockAll() {
        foreach (var chaInfo in m_characterList) {
            if (chaInfo.m_isUnlocked) {
                if (chaInfo.m_index == m_SelectedCharacter) {
                    continue;
                }

                LockSkins(chaInfo.m_index);
                Lock(chaInfo.m_index);
            }
        }
    }

    /// <summary>
    /// Unlocks each character, then unlocks all its skins and sets its level to MAXCHALEVEL;
    /// UnlockSkins requires an unlocked character, so the unlock comes first. UnlockSkins saves
    /// before the level changes, so the new level reaches PlayerPrefs only at a later Save.
    /// </summary>
    public void UnlockAll() {
        foreach (var chaInfo in m_characterList) {
            if (!chaInfo.m_isUnlocked) {
                Unlock(chaInfo.m_index);
            }
            if (chaInfo.m_isUnlocked) {
                UnlockSkins(chaInfo.m_index);
                chaInfo.m_level = MAXCHALEVEL;
            }
        }
    }

    /// <summary>
    /// Marks the character owned, opens its first skin, persists it, reports PE_UNLOCKCHA with the
    /// character index, and refreshes the main room views when that room is loaded. Returns false
    /// only when no character has the index. Calling it for an already unlocked character repeats
    /// all of this, including the event.
    /// </summary>
    public bool Unlock(int index) {
        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null) {
                characterInfo.m_isUnlocked = true;
                characterInfo.OnUnlock();
                characterInfo.Save();

                // sending unlock event to server
                PlayerEventParam _pep = new PlayerEventParam();
                _pep.pe = RoDPlayerEvent.PE_UNLOCKCHA;
                _pep.paramN = characterInfo.m_index;
                Singleton< PlayerEventMgr >.Instance().SendEvent( _pep );

                MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
                if (mainRoom != null) {
                    mainRoom.m_charsScroll.RefreshCells();
                    mainRoom.charStage.Refresh();
                    mainRoom.charStage.RefreshCharInfo();

                    mainRoom.m_charInfoPanel.RefreshView();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Saves and refreshes only when the character is currently unlocked. Skins, level and cold
    /// down are left untouched, and unlike Unlock no event is sent.
    /// </summary>
    public void Lock(int index) {
        if (m_characterList != null && IsUnlocked(index)) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null) {
                characterInfo.m_isUnlocked = false;
                characterInfo.Save();

                MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
                if (mainRoom != null) {
                    mainRoom.m_charsScroll.RefreshCells();
                }
            }
        }
    }

    /// <summary>
    /// Ignored unless the character exists, is unlocked, and level lies in 1..CHARACTER_MAX_LEVEL;
    /// for example, SetLevel(i, 4) does nothing.
    /// </summary>
    public void SetLevel(int index, int level) {
        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                if (level > 0 && level <= CHARACTER_MAX_LEVEL) {
                    characterInfo.m_level = level;
                    Save();
                }
            }
        }
    }

    /// <summary>
    /// Does not check that the index exists or is unlocked; GetSelectedCharacter corrects that on
    /// read. Setting the same index again leaves the last selection unchanged.
    /// </summary>
    public void SetSelectedCharacter(int index) {
        if (m_SelectedCharacter != index) {
            this.m_LastSelectedCharacter = m_SelectedCharacter;
            this.m_SelectedCharacter = index;
            PlayerPrefs.SetInt(SELECTEDCHARACTER, this.m_SelectedCharacter);
        }
    }

    public void SetTempSelectedCharacter(int index) {
        m_tempSelectedCharacter = index;
    }

    public int GetTempSelectedCharacter() {
        return m_tempSelectedCharacter;
    }

    public int GetLastSelectedChar() {
        return m_LastSelectedCharacter;
    }

    /// <summary>
    /// Checks the stored selection on each read. If it is missing or locked, the first character in
    /// the list becomes the selection in memory only. PlayerPrefs is not written, and the new
    /// choice is not checked for being unlocked. The error branch is reached only when
    /// m_characterList is null.
    /// </summary>
    public int GetSelectedCharacter() {
        if (this.m_characterList != null) {
            // check if the character is unlocked.
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == m_SelectedCharacter);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                return m_SelectedCharacter;
            }

            // if not set it as first character.
            m_SelectedCharacter = this.m_characterList[0].m_index;
            return m_SelectedCharacter;
        }

        Debug.LogError("Character data is missing!!");
        return 0;
    }

    public int GetUnlockedCount() {
        if (this.m_characterList != null) {
            int count = 0;
            foreach (var characterInfo in m_characterList) {
                if (characterInfo.m_isUnlocked) {
                    count++;
                }
            }

            return count;
        }

        return 0;
    }

    /// <summary>
    /// Indexes of unlocked characters in list order, with the list capacity preset to the unlocked
    /// count.
    /// </summary>
    public List<int> GetUnlockedIndexes() {
        var indexes = new List<int>(GetUnlockedCount());

        if (m_characterList != null && m_characterList.Count > 0) {
            CharacterInfo chaInfo = m_characterList[0];
            for (int i = 0; i < m_characterList.Count; ++i) {
                chaInfo = m_characterList[i];
                if (chaInfo.m_isUnlocked) {
                    indexes.Add(chaInfo.m_index);
                }
            }
        }

        return indexes;
    }

    //Get totalCount.
    public int GetCount() {
        if (this.m_characterList != null) {
            return m_characterList.Count;
        }

        return 0;
    }

    /// <summary>
    /// -1 means the selected character as stored, without the unlocked check that
    /// GetSelectedCharacter applies; returns null when no character has the index.
    /// </summary>
    public CharacterInfo GetCharacterInfo(int index = -1) {
        if (index == -1)
            index = m_SelectedCharacter;

        if (this.m_characterList != null) {
            return m_characterList.Find(x => x.m_index == index);
        }

        return null;
    }

    /// <summary>
    /// Retrieves the character prefab by the given index. If not found - returns null.
    /// </summary>
    /// <param name="index">Index - identifies character by his unique index.</param>
    /// <returns></returns>
    public GameObject GetCharacterPrefab(int index) {
        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null) {
                // Prefabs live under the Characters/ resource folder, the same prefix
                // GetCharacterResourcePathPrefix returns; the as-cast yields null when no
                // GameObject asset is at the path.
                string path = "Characters/" + characterInfo.m_prefabName;
                return Resources.Load(path) as GameObject;
            }
        }

        return null;
    }

    public string GetCharacterResourcePathPrefix() {
        return "Characters/";
    }

    public List<CharacterInfo> GetCharacterList() {
        return m_characterList;
    }

    //Get unlocked characters, or null if none
    public List<CharacterInfo> GetUnlockCharacterList() {
        // The filter is counted once and then copied, so each call returns a new list that callers
        // may change without affecting m_characterList.
        var charList = GetCharacterList();
        var shortList = charList.Where( i => i.m_isUnlocked );
        if (shortList.Count() > 0)
            return shortList.ToList();

        return null;
    }

    /// <summary>
    /// Starts the cold down of the character with the given index, then moves the selection to a
    /// usable character: the first unlocked, idle character after it in list order, or else the
    /// first such character before it. Example: with 1, 2 and 3 unlocked and idle, ColdDown(2)
    /// selects 3 and ColdDown(3) selects 1. If no character is usable, the selection stays on the
    /// cooling one.
    /// </summary>
    public void ColdDown(int index) {
        CharacterInfo selectInfo = null;
        CharacterInfo updatedInfo = null;

        int curIndex = -1; // index of selected one

        for (int i = 0; i < m_characterList.Count; ++i ) {
            var info = m_characterList[i];
            if (info == null)
                continue;

            if (!info.m_isUnlocked)
                continue;

            // If index is not an unlocked character, curIndex stays -1, and the first idle
            // unlocked character is selected.
            if (info.m_index == index) {
                curIndex = i;
                info.ColdDown();
            }
            else if ( curIndex == -1 && selectInfo == null && !info.IsColdDown() ) { // select before one
                selectInfo = info;
            }
            else if ( curIndex != -1 && i > curIndex && updatedInfo == null && !info.IsColdDown() ) { // select after one
                updatedInfo = info;
                break;
            }
       }

        // Records the previous selection even when the selection does not change afterwards.
        this.m_LastSelectedCharacter = m_SelectedCharacter;

        if (updatedInfo != null) { // selected character is updated character if updated exist. updated has higher prior to current
            SetSelectedCharacter(updatedInfo.m_index);
        } else if ( selectInfo != null ) { // selected character is selected if updated does not exist
            SetSelectedCharacter(selectInfo.m_index);
        }
    }

    /// <summary>
    /// Passing -1 clears the selected character, through GetCharacterInfo's default; unknown
    /// indexes are ignored.
    /// </summary>
    public void ClearColdDown(int index) {
        CharacterInfo characterInfo = GetCharacterInfo(index);
        if (characterInfo == null) {
            return;
        }

        characterInfo.ClearColdDown();
    }

    /// <summary>
    /// Reads Time.deltaTime, so it expects a call each frame. Only one second is taken from the
    /// accumulator per call, so a large backlog, such as 30 seconds added by SyncLocalPassedTime,
    /// is worked off over the next 30 calls.
    /// </summary>
    public void Update() {
        elapsedTime += Time.deltaTime;
        if (elapsedTime < 1.0f) {
            return;
        }
            

        elapsedTime -= 1.0f;
        for (int i = 0; i < m_characterList.Count; ++i) {
            CharacterInfo iCharacterInfo = m_characterList[i];
            if (iCharacterInfo.m_isUnlocked) {
                iCharacterInfo.Update(1.0f);
            }
        }
    }

    /// <summary>
    /// Recomputes the remaining time from a timestamp, only for characters currently cooling, so
    /// idle characters' zero start time is never used.
    /// </summary>
    public void SyncColdDown(long timeStamp) {
        foreach (var iCharacter in m_characterList) {
            if (iCharacter.IsColdDown()) {
                iCharacter.SyncColdDown(timeStamp);
            }
        }
    }

    /// <summary>
    /// Adds elapsed seconds to the accumulator; Update drains them one second per call.
    /// </summary>
    public void SyncLocalPassedTime(long passedSecond) {
        elapsedTime += passedSecond;
    }

    /// <summary>
    /// Stores a level in 1..CHARACTER_SKILL_MAX_LEVEL for an unlocked character; Save then writes
    /// it under the skill-ID key.
    /// </summary>
    public void SetSkillLevel(int characterID, int level) {
        if (this.m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == characterID);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                if (level > 0 && level <= CHARACTER_SKILL_MAX_LEVEL) {
                    characterInfo.m_skillLevel = level;
                    Save();
                }
            }
        }
    }

    //Get Character's skill level
    public int GetSkillLevel(int characterID) {
        // Returns 0 for an unknown or locked character, a value no stored skill level takes, since
        // levels start at 1.
        if (this.m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == characterID);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                return characterInfo.m_skillLevel;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns null when no skill has the ID.
    /// </summary>
    public CharacterSkill GetSkillInfo(int skillID) {
        if (this.m_characterSkillList != null) {
            CharacterSkill skillInfo = m_characterSkillList.Find(x => x.m_index == skillID);
            if (skillInfo != null) {
                return skillInfo;
            }
        }

        return null;
    }

    /// <summary>
    /// Clamps level into 1..CHARACTER_SKILL_MAX_LEVEL before the search, so 0 gives level 1 and 9
    /// gives level 5. Logs only when the skill is missing; a skill without the requested level
    /// element returns null without logging.
    /// </summary>
    public CharacterSkill.SkillLevel GetSkillLevelInfo(int skillID, int level) {
        if (this.m_characterSkillList != null) {
            CharacterSkill skillInfo = m_characterSkillList.Find(x => x.m_index == skillID);
            level = level < 1 ? 1 : level;
            level = level > CHARACTER_SKILL_MAX_LEVEL ? CHARACTER_SKILL_MAX_LEVEL : level;
            if (skillInfo != null && level > 0 && level <= CHARACTER_SKILL_MAX_LEVEL) {
                return skillInfo.m_skillLevels.Find(x => x.m_index == level);
            }
        }
        Debug.LogError("skill info not found!!");

        return null;
    }

    /// <summary>
    /// Opens all skins of an unlocked character and saves; locked characters are skipped.
    /// </summary>
    public void UnlockSkins(int index) {
        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                for ( int i=0; i<characterInfo.SkinUnlocks.Length; ++i ) {
                    characterInfo.SkinUnlocks[i] = true;
                }
                characterInfo.Save();
            }
        }
    }

    /// <summary>
    /// Closes every skin, the first one included, of an unlocked character. The selected skin index
    /// is not reset.
    /// </summary>
    public void LockSkins(int index) {
        if (m_characterList != null) {
            CharacterInfo characterInfo = m_characterList.Find(x => x.m_index == index);
            if (characterInfo != null && characterInfo.m_isUnlocked) {
                for (int i = 0; i < characterInfo.SkinUnlocks.Length; ++i) {
                    characterInfo.SkinUnlocks[i] = false;
                }
                characterInfo.Save();
            }
        }
    }

    /// <summary>
    /// Reads a separately stored last-character index. A stored 0, which is also the default, is
    /// treated as unset and replaced by the first InitUnlocked index.
    /// </summary>
    public static int LastSelectedCharIndex {
        get {
            int _lastCharIndex = PlayerPrefs.GetInt(KEY_LAST_CHAR_INDEX, 0);
            if (_lastCharIndex == 0 && Singleton< CharacterManager >.Instance() != null) { // if not set, use init unlocked char
                return Singleton< CharacterManager >.Instance().m_initUnlockedIndex[0];
            }
            return _lastCharIndex;
        }
        set {
            PlayerPrefs.SetInt(KEY_LAST_CHAR_INDEX, value);
        }
    }

    /// <summary>
    /// Chooses the next character in three tiers: first, a random unlocked, idle character other
    /// than the selected one; else the selected one if it is idle; else a random cooling character
    /// other than the selected one. Returns null when nothing is unlocked, or when the only
    /// unlocked character is the selected one and it is cooling.
    /// </summary>
    public CharacterInfo GetRandomAvailableCharacter() {
        List<CharacterInfo> chaList = GetUnlockCharacterList();
        if (chaList != null && chaList.Count > 0) {
            List<CharacterInfo> available = new List<CharacterInfo>();
            List<CharacterInfo> rest = new List<CharacterInfo>();
            CharacterInfo chaInfo = null;
            CharacterInfo curChaInfo = null;
            for (int i = 0, icnt = chaList.Count; i < icnt; ++i) {
                chaInfo = chaList[i];

                if (!chaInfo.m_isUnlocked)
                    continue;

                if (chaInfo.m_index == m_SelectedCharacter) {
                    curChaInfo = chaInfo;
                    continue;
                }

                if (chaInfo.m_isColdDown) {
                    rest.Add(chaInfo);
                    continue;
                }

                available.Add(chaInfo);
            }

            if (available.Count > 0) {
                if (available.Count == 1) {
                    return available[0];
                }

                int rndStep = UnityEngine.Random.Range(0, available.Count);
                return available[rndStep];
            }

            if (curChaInfo != null && !curChaInfo.m_isColdDown) {
                return curChaInfo;
            }

            if (rest.Count > 0) {
                return rest[UnityEngine.Random.Range(0, rest.Count)];
            }
        }

        return null;
    }

    public CharacterInfo GetRandomCharacter() {
        return GetRandomCharInfo();
    }

    /// <summary>
    /// Deals from the shuffled deck, building it on first use and again when it runs out, so each
    /// unlocked character other than the selected one is returned once per pass.
    /// </summary>
    private CharacterInfo GetRandomCharInfo() {
        if (m_randCharList == null) {
            ResetRandomCharList();
        }

        // Reshuffling here also picks up characters unlocked or locked since the last pass, and
        // leaves out whichever character is selected now.
        if (m_randCharIndex >= m_randCharList.Count) {
            ResetRandomCharList();
        }


        CharacterInfo chaInfo = m_randCharList[m_randCharIndex];
        ++m_randCharIndex;

        return chaInfo;
    }

    /// <summary>
    /// Rebuilds the deck from the unlocked characters minus the current selection, then shuffles it
    /// by swapping each position with a random position anywhere in the list.
    /// </summary>
    public void ResetRandomCharList() {
        if (m_randCharList != null) {
            m_randCharList.Clear();
        }

        m_randCharIndex = 0;

        List<CharacterInfo> chaList = GetUnlockCharacterList();
        var remainList = chaList.Where(info => info.m_index != m_SelectedCharacter);
        m_randCharList = remainList.ToList();

        int rndStep;
        CharacterInfo tempInfo;
        for (int i = 0, icnt = m_randCharList.Count; i < icnt; ++i) {
            rndStep = UnityEngine.Random.Range(0, icnt);
            tempInfo = m_randCharList[rndStep];
            m_randCharList[rndStep] = m_randCharList[i];
            m_randCharList[i] = tempInfo;
        }
    }

    /// <summary>
    /// Rarity lists are computed on first access and reused afterwards: rarity 1 is common, 2 rare
    /// and 3 epic.
    /// </summary>
    public List<CharacterInfo> CommonCharacters {
        get {
            if (m_commonChars == null) {
                m_commonChars = GetCharactersWithRarity(1);
            }
            return m_commonChars;
        }
    }

    public List<CharacterInfo> RareCharacters {
        get {
            if (m_rareChars == null) {
                m_rareChars = GetCharactersWithRarity(2);
            }
            return m_rareChars;
        }
    }

    public List<CharacterInfo> EpicCharacters {
        get {
            if (m_epicChars == null) {
                m_epicChars = GetCharactersWithRarity(3);
            }
            return m_epicChars;
        }
    }

    private List<CharacterInfo> m_commonChars;
    private List<CharacterInfo> m_rareChars;
    private List<CharacterInfo> m_epicChars;

    /// <summary>
    /// Builds a new list on each call, keeping list order.
    /// </summary>
    public List<CharacterInfo> GetCharactersWithRarity( int ralevel = 1 ) {
        List<CharacterInfo> chars = new List<CharacterInfo>();
        foreach ( CharacterInfo chaInfo in m_characterList ) {
            if ( chaInfo.RarityLevel_ == ralevel ) {
                chars.Add( chaInfo );
            }
        }
        return chars;
    }
    #region Nested Type

    /// <summary>
    /// Per-character definition and progress. Text fields hold localization keys, progress persists
    /// to PlayerPrefs under keys built from m_index, and the cold-down timer lives here with events
    /// for listeners.
    /// </summary>
    public class CharacterInfo {
        /// <summary>
        /// OnCoolDownUpdate receives the remaining seconds on each tick; OnCoolDownEnd takes no
        /// arguments.
        /// </summary>
        public delegate void CoolDownDelegate(float remainingTime);
        public delegate void CoolDownEndDelegate();

        #region Fields
        /// <summary>
        /// Unique id used for lookups and in saved key names. -1 marks an instance with no index
        /// yet, which Load and Save skip.
        /// </summary>
        public int m_index;
        private string m_nameKey;
        private string m_descKey;
        public int RarityLevel_;

        /// <summary>
        /// Bonus values by bonus level, filled once by CharacterManager.Init; CharacterInfo.Init
        /// does not clear this list.
        /// </summary>
        public List<int> BonusNumbers_ = new List<int>();

        public string m_prefabName;
        public string m_uiTexture;
        public string m_emotionIcon;
        public bool m_isUnlocked;
        public int m_level;
        public int m_slotCount;
        public int _totalDeaths;

        // character cold down
        public bool m_isColdDown;
        /// <summary>
        /// Full cold-down length in seconds, the seconds remaining, and the start time in seconds
        /// taken from NetworkManager.
        /// </summary>
        public float m_coldDownPresetTime;
        public float m_coldDownRemainingTime;
        public long m_coldDownLastTime;

        // skill
        public int m_skillID;
        private string m_skillNameKey;
        private string m_skillDescKey;
        public int m_skillLevel;

        /// <summary>
        /// Score bonus level, from 0 to MAXBONUSLEVEL, raised only by Upgrade.
        /// </summary>
        private int _bonusLevel;

        // some resource related members
        private int _selectedSkinIdx;
        /// <summary>
        /// Three story flags and five skin flags; Load replaces these arrays with the ones read
        /// through PlayerPrefsX.
        /// </summary>
        private bool[] _stories = new bool[3];
        private bool[] _skinUnlocks = new bool[5];
        private string[] _skinnedNames = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
        private string[] _skinIcons = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};

        // story
        private string m_originStoryKey;
        private string m_quoteStoryKey;
        private string m_gossipStoryKey;
        #endregion
        #region properties

        /// <summary>
        /// Setters store a localization key; getters translate it through TextHelper.Text on every
        /// read.
        /// </summary>
        public string m_name { get { return TextHelper.Text( m_nameKey ); } set { m_nameKey = value; } }
        public string m_desc { get { return TextHelper.Text( m_descKey ); } set { m_descKey = value; } }
        public string _skillName { get { return TextHelper.Text( m_skillNameKey ); } set { m_skillNameKey = value; } }
        public string _skillDesc { get { return TextHelper.Text( m_skillDescKey ); } set { m_skillDescKey = value; } }

        public int BonusLevel { get { return _bonusLevel; } }

        public string _originStory { get { return TextHelper.Text( m_originStoryKey ); } set { m_originStoryKey = value; } }
        public string _quoteStory { get { return TextHelper.Text( m_quoteStoryKey ); } set { m_quoteStoryKey = value; } }
        public string _gossipStory { get { return TextHelper.Text( m_gossipStoryKey ); } set { m_gossipStoryKey = value; } }

        public int SkillLevel { get { return m_skillLevel; } }

        /// <summary>
        /// These return the arrays themselves, so callers that write into them, as UnlockSkins
        /// does, change this character directly.
        /// </summary>
        public bool[] Stories { get { return _stories; } }
        public bool[] SkinUnlocks { get { return _skinUnlocks; } }
        public string[] SkinIcons { get { return _skinIcons; } }
        public int SelectedSkinIndex { get { return _selectedSkinIdx; } }
        #endregion
        #region handle skin
        /// <summary>
        /// Accepts any index within the skin array, without checking that the skin is unlocked, and
        /// saves immediately.
        /// </summary>
        public void SelectSkin(int skinindex) {
            if (skinindex < 0)
                return;

            if (skinindex < _skinUnlocks.Length) {
                _selectedSkinIdx = skinindex;
                Save();
            }
        }
        #endregion
        /// <summary>
        /// Skin 0 is the base look, opened whenever the character is unlocked.
        /// </summary>
        public void OnUnlock() {
            // unlock the orignal skin
            _skinUnlocks.SetValue(true, 0);
        }
        #region skin name/icon
        /// <summary>
        /// Out-of-range indexes are ignored; the names are localization keys.
        /// </summary>
        public void SetSkinName(int skinIndex, string skinnedName) {
            if (skinIndex >= 0 && skinIndex < _skinnedNames.Length) {
                _skinnedNames[skinIndex] = skinnedName;
            }
        }

        public void SetSkinIcon(int skinIndex, string iconName) {
            if (skinIndex >= 0 && skinIndex < _skinIcons.Length) {
                _skinIcons[skinIndex] = iconName;
            }
        }
        #endregion
        /// <summary>
        /// Returns the value for the current bonus level; for example, level 2 returns the number
        /// read from Bonus2. An out-of-range level gives 0.
        /// </summary>
        public int GetBonusNumber() {
            if (_bonusLevel >= 0 && _bonusLevel < BonusNumbers_.Count) {
                return BonusNumbers_[_bonusLevel];
            }
            return 0;
        }

        /// <summary>
        /// Returns the value for the level below the current one, or 0 at bonus level 0.
        /// </summary>
        public int GetPreviousBonusNumber() {
            if ((_bonusLevel - 1) >= 0 && (_bonusLevel - 1) < BonusNumbers_.Count) {
                return BonusNumbers_[_bonusLevel - 1];
            }
            return 0;
        }

        /// <summary>
        /// Skin 0 uses the base name; any other skin translates its own key.
        /// </summary>
        public string GetCharName() {
            if (SelectedSkinIndex == 0) {
                return m_name;
            }

            return TextHelper.Text(_skinnedNames[SelectedSkinIndex]);
        }

        /// <summary>
        /// Makes the same choice in English; limitFirst forces the base name whatever the skin.
        /// </summary>
        public string GetCharEnName(bool limitFirst = false) {
            if (SelectedSkinIndex == 0 || limitFirst) {
                return TextHelper.Text(m_nameKey, "English");
            }
            else {
                return TextHelper.Text(_skinnedNames[SelectedSkinIndex], "English");
            }
                
        }

        /// <summary>
        /// Resets progress and text keys to defaults; m_index of -1 makes Load and Save skip until
        /// a real index is set. Skin names, icons and BonusNumbers_ are left as they are, so
        /// CharacterManager.Reset keeps them.
        /// </summary>
        public void Init() {
            m_index = -1;
            m_name = string.Empty;
            RarityLevel_ = 0;
            m_desc = string.Empty;
            m_prefabName = string.Empty;
            m_uiTexture = string.Empty;
            m_emotionIcon = string.Empty;
            m_isUnlocked = false;
            m_level = CHARACTER_DEFAULT_LEVEL;
            m_slotCount = 1;
            m_isColdDown = false;
            m_coldDownPresetTime = 60.0f;
            m_coldDownRemainingTime = 0;
            m_coldDownLastTime = 0;

            m_skillID = 0;
            m_skillLevel = 1;

            _bonusLevel = 0;
            _totalDeaths = 0;

            _stories.SetValue(false, 0);
            _stories.SetValue(false, 1);
            _stories.SetValue(false, 2);

            _selectedSkinIdx = 0;
            _skinUnlocks.SetValue(false, 0);
            _skinUnlocks.SetValue(false, 1);
            _skinUnlocks.SetValue(false, 2);
            _skinUnlocks.SetValue(false, 3);
            _skinUnlocks.SetValue(false, 4);
        }

        /// <summary>
        /// Reads saved progress. Each value has a default, so a character with no saved data comes
        /// out locked, at level CHARACTER_DEFAULT_LEVEL and skill level 1.
        /// </summary>
        public void Load() {
            if (m_index == -1)
                return;

            m_isUnlocked = PlayerPrefs.GetInt(OWNEDCHARACTERPREFIX + m_index, 0) == 1;
            m_level = PlayerPrefs.GetInt(CHARACTER_INDEX + m_index + LEVEL, CHARACTER_DEFAULT_LEVEL);
            // Keyed by skill ID, so m_skillID must be set before Load.
            m_skillLevel = PlayerPrefs.GetInt(CHARACTER_SKILL + m_skillID, 1);

            _bonusLevel = PlayerPrefs.GetInt(CHARACTER_BONUS + m_index, 0);
            _totalDeaths = PlayerPrefs.GetInt(PREFIX_NUMBERDEATHS + m_index, 0);

            _stories = PlayerPrefsX.GetBoolArray(PREFIX_CHARACTER_STORY + m_index, false, 3);

            _skinUnlocks = PlayerPrefsX.GetBoolArray(PREFIX_CHARACTER_SKIN + m_index, false, 5);
            _selectedSkinIdx = PlayerPrefsX.GetIntArray(PREFIX_CHARACTER_SELECTEDSKIN + m_index, 0, 1)[0];
            

            m_coldDownRemainingTime = PlayerPrefs.GetFloat(CHARACTER_INDEX + m_index + COLD_DOWN_REMAINING, 0);
            // The start time exists only after ColdDown wrote it, as a string, because PlayerPrefs
            // has no long type.
            if (PlayerPrefs.HasKey(CHARACTER_INDEX + m_index + COLD_DOWN_LAST_TIME)) {
                m_coldDownLastTime = long.Parse(PlayerPrefs.GetString(CHARACTER_INDEX + m_index + COLD_DOWN_LAST_TIME, "0"));
            }

            // A cold down counts as running only when time remains and a start time is known.
            m_isColdDown = m_coldDownRemainingTime > 0f && m_coldDownLastTime > 0;
        }

        /// <summary>
        /// Writes all progress except the cold-down start time, which only ColdDown writes.
        /// </summary>
        public void Save() {
            if (m_index == -1)
                return;

            // persist local
            PlayerPrefs.SetInt(OWNEDCHARACTERPREFIX + m_index, m_isUnlocked ? 1 : 0);
            PlayerPrefs.SetInt(CHARACTER_INDEX + m_index + LEVEL, m_level);
            PlayerPrefs.SetFloat(CHARACTER_INDEX + m_index + COLD_DOWN_REMAINING, m_coldDownRemainingTime);

            PlayerPrefs.SetInt(CHARACTER_SKILL + m_skillID, m_skillLevel);
            PlayerPrefs.SetInt(CHARACTER_BONUS + m_index, _bonusLevel);

            PlayerPrefsX.SetBoolArray(PREFIX_CHARACTER_STORY + m_index, _stories);

            PlayerPrefsX.SetBoolArray(PREFIX_CHARACTER_SKIN + m_index, _skinUnlocks);
            PlayerPrefs.SetInt(PREFIX_NUMBERDEATHS + m_index, _totalDeaths);// number of deaths

            int[] selectedSkin = { _selectedSkinIdx };
            PlayerPrefsX.SetIntArray(PREFIX_CHARACTER_SELECTEDSKIN + m_index, selectedSkin);
        }

        /// <summary>
        /// m_name returns the translated text, so this check depends on what TextHelper returns for
        /// the key.
        /// </summary>
        public bool IsEmpty() {
            return (m_index <= 0 && (m_name == null || m_name.Length == 0));
        }

        public bool IsMaxLevel() {
            return (m_level >= MAXCHALEVEL);
        }

        public bool IsUpgradeable() {
            return (m_level > 0 && m_level < MAXCHALEVEL);
        }

        /// <summary>
        /// True when the character can be played now.
        /// </summary>
        public bool IsUseable {
            get {
                return m_isUnlocked && !m_isColdDown;
            }
        }

        /// <summary>
        /// Starts a full cold down, counts a death and stamps the start with network time. Only the
        /// two cold-down keys are written here; the death count reaches PlayerPrefs at the next
        /// Save.
        /// </summary>
        public void ColdDown() {
            m_isColdDown = true;
            ++_totalDeaths;
            m_coldDownRemainingTime = m_coldDownPresetTime;
            m_coldDownLastTime = SingletonBehaviour<NetworkManager>.Instance().GetCurrentTimeInSeconds();

            PlayerPrefs.SetFloat(CHARACTER_INDEX + m_index + COLD_DOWN_REMAINING, m_coldDownRemainingTime);
            PlayerPrefs.SetString(CHARACTER_INDEX + m_index + COLD_DOWN_LAST_TIME, m_coldDownLastTime.ToString());
        }

        public float GetColdDownRemainingTime() {
            return m_coldDownRemainingTime;
        }

        public bool IsColdDown() {
            return m_isColdDown;
        }

        /// <summary>
        /// Always zeroes the timer. Key deletion and OnCoolDownEnd happen only when a cold down was
        /// running, so repeated calls fire the event once.
        /// </summary>
        public void ClearColdDown() {
            m_coldDownRemainingTime = 0f;
            m_coldDownLastTime = 0;
            if (m_isColdDown) {
                m_isColdDown = false;
                PlayerPrefs.DeleteKey(CHARACTER_INDEX + m_index + COLD_DOWN_REMAINING);
                PlayerPrefs.DeleteKey(CHARACTER_INDEX + m_index + COLD_DOWN_LAST_TIME);
                if (OnCoolDownEnd != null) {
                    OnCoolDownEnd();
                }
            }
        }

        /// <summary>
        /// Sets the remaining time to the preset minus the absolute gap between the given timestamp
        /// and the stored start time, so a timestamp earlier than the start still counts down.
        /// Example: preset 60, last time 1000,
        /// timestamp 1045 leaves 15 seconds; timestamp 1070 clears the cooldown.
        /// </summary>
        public void SyncColdDown(long timeStamp) {
            long passedTime = timeStamp - m_coldDownLastTime;
            m_coldDownRemainingTime = m_coldDownPresetTime - Mathf.Abs(passedTime);

            if (m_coldDownRemainingTime <= 0f) {
                ClearColdDown();
            }
            else {
                m_isColdDown = true;
            }
        }

        /// <summary>
        /// Listeners get the remaining seconds after each one-second tick, and one call when the
        /// cold down ends.
        /// </summary>
        public event CoolDownDelegate OnCoolDownUpdate;
        public event CoolDownEndDelegate OnCoolDownEnd;

        /// <summary>
        /// Checks before subtracting, so the end is detected on the tick after the time crosses
        /// zero: with 0.5 seconds left, one tick reports -0.5 through OnCoolDownUpdate and the next
        /// tick clears it. For an idle character the first branch just zeroes the timer again.
        /// </summary>
        public void Update(float deltaTime) {
            if (m_coldDownRemainingTime <= 0f) {
                ClearColdDown();
                return;
            }

            m_coldDownRemainingTime -= deltaTime;

            if (OnCoolDownUpdate != null) {
                OnCoolDownUpdate(m_coldDownRemainingTime);
            }
        }

        private int _upgradeBonus() {
            return 0;
        }

        /// <summary>
        /// Unlocks a random locked skin and selects it, which also saves; returns its slot, or 0
        /// when every skin is already open.
        /// </summary>
        private int _upgradeSkin() {
            int _skinIndex = 0;
            ArrayList _lockedSkins = new ArrayList();
            _lockedSkins.Clear();
            for (int i = 0, icnt = _skinUnlocks.Length; i < icnt; ++i) {
                if (!_skinUnlocks[i]) {
                    _lockedSkins.Add(i); // mark locked index
                }
            }

            if (_lockedSkins.Count > 0) { // any of skak is locked??
                int _rndIndex = UnityEngine.Random.Range(0, _lockedSkins.Count);
                _skinIndex = (int)_lockedSkins[_rndIndex];
                _skinUnlocks[_skinIndex] = true;

                SelectSkin(_skinIndex);
            }

            return _skinIndex;
        }

        /// <summary>
        /// Does the same for stories but without saving; returns 0 when every story is already
        /// open.
        /// </summary>
        private int _upgradeStory() {
            int _storyIndex = 0;
            ArrayList _lockedStory = new ArrayList();
            _lockedStory.Clear();
            for (int i = 0, icnt = _stories.Length; i < icnt; ++i) {
                if (!_stories[i]) {
                    _lockedStory.Add(i); // mark locked index
                }
            }

            if (_lockedStory.Count > 0) { // any of skak is locked??
                int _rndIndex = UnityEngine.Random.Range(0, _lockedStory.Count);
                _storyIndex = (int)_lockedStory[_rndIndex];
                _stories[_storyIndex] = true;
            }

            return _storyIndex;
        }

        /// <summary>
        /// Raises the level by one, for a character at levels 1 to MAXCHALEVEL - 1, by granting a
        /// random reward. Candidates are the score bonus while _bonusLevel is below MAXBONUSLEVEL,
        /// and a skin while any skin is locked. With no candidate, the category stays
        /// UPGRADE_INVALID, nothing changes and _isSucceed stays false, but Save still runs. The
        /// character index is set even when the level check fails.
        /// </summary>
        public UpgradeResult Upgrade() {
            UpgradeResult _result = new UpgradeResult();
            _result.Clear();

            if (m_level > 0 && m_level < CharacterManager.MAXCHALEVEL) {
                #region checking candidates
                List<eUpgradeCategory> _candidates = new List<eUpgradeCategory>();
                _candidates.Clear();
                if (_bonusLevel >= 0 && _bonusLevel < MAXBONUSLEVEL) {
                    _candidates.Add(eUpgradeCategory.UPGRADE_SCOREBONUS);
                }
                foreach (bool unlocked in _skinUnlocks) {
                    if (!unlocked) {
                        _candidates.Add(eUpgradeCategory.UPGRADE_SKIN);
                        break;
                    }
                }

                if (_candidates.Count > 0) {
                    // Each candidate has an equal chance; with both present, each has a 50%
                    // chance.
                    int _randomIndex = UnityEngine.Random.Range(0, _candidates.Count);
                    _result._uc = _candidates[_randomIndex];
                }

                #endregion
                switch (_result._uc) {
                    case eUpgradeCategory.UPGRADE_SKILL: {
                            ++m_skillLevel;

                            _result._isSucceed = true;
                            ++m_level;
                        }
                        break;
                    case eUpgradeCategory.UPGRADE_STORY: {
                            _result._storyUpgradeIndex = _upgradeStory();

                            ++m_level;
                            _result._isSucceed = true;
                        }
                        break;
                    case eUpgradeCategory.UPGRADE_SKIN: {
                            _result._upgradedSkinIndex = _upgradeSkin();

                            ++m_level;
                            _result._isSucceed = true;
                        }
                        break;
                    case eUpgradeCategory.UPGRADE_SCOREBONUS: {
                            ++_bonusLevel;
                            _result._isSucceed = true;

                            ++m_level;
                        }
                        break;

                    default: { }
                        break;
                }

                Save();
            }
            _result._chaIndex = m_index;
            return _result;
        }
    }

    /// <summary>
    /// Skill definition from the Skills section, reached from a character through m_skillID.
    /// </summary>
    public class CharacterSkill {
        public int m_index;
        public string m_name;
        public string m_desc;
        public List<SkillLevel> m_skillLevels;

        /// <summary>
        /// One level of a skill, matched by its Index in GetSkillLevelInfo; attributes map each Key
        /// to its float Value.
        /// </summary>
        public class SkillLevel {
            public int m_index;
            public string m_desc;

            public Dictionary<string, float> m_skillAttributes;
        }
    }

    #endregion
}
