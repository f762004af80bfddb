/*
 * Persists tutorial progress in PlayerPrefs: each eEventSequence step and each tag is an int key
 * built from a prefix, the enum member's name and a suffix, holding 1 for finished and 0
 * otherwise. Static Is* properties and helpers reach the singleton instance and fall back to a
 * default when it is missing. The enum-typed setters also raise onTutorialFinished or onSetTag
 * after writing. Init must run before the popup lookup returns anything: on first launch it resets
 * every step and marks the internal init and active tags, and on every call it parses per-room
 * popup settings from an XML resource and attaches a TutorialChecker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : SingletonBehaviour<TutorialManager>
{
    public enum eTag
    {
        START = 0,
        END,
    }
    
    /// <summary>
    /// Popup settings for one room, filled from one Info element of the XML resource and keyed by
    /// m_roomIndex.
    /// </summary>
    public class ToturialControlPopupInfo
    {
        public int m_roomIndex;
        public float m_delayTime;
        public string m_title;
        public string m_animationName;
    }

    public TutorialChecker m_checker;
    
    /// <summary>
    /// With no TutorialManager instance these properties report the step as finished, so callers
    /// skip tutorial behaviour instead of waiting on it.
    /// </summary>
    public static bool IsTapToStart { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TAP_TO_START) : true; } }
    public static bool IsUnlockNewRoom { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.UNLOCK_NEW_ROOM) : true; } }
    public static bool IsMakeMinion { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.MAKE_A_MINION) : true; } }
    public static bool IsIntroduceScientist { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.INTRODUCE_SCIENTIST) : true; } }

    public static bool IsTeachWakeUpCharacter { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_WAKEUP_CHARACTER) : true; } }
    public static bool IsWakeUpCharacter { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.WAKEUP_CHARACTER) : true; } }
    
    public static bool IsSelectCharacter { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.SELECT_CHARACTER) : true; } }

    public static bool IsGetFreeGift { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.GETTING_FREE_GIFT) : true; } }
    public static bool IsGachaAfterGift { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.GACHA_AFTER_GIFT) : true; } }

    public static bool IsTeachSkill { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_SKILL) : true; } }
    
    public static bool IsTeachTransitionRoom { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_TRANSITION_ROOM) : true; } }
    public static bool IsTeachRoomGallery { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_ROOM_GALLERY) : true; } }
    public static bool IsSelectNewRoom { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.SELECT_NEW_ROOM) : true; } }

    public static bool IsTeachRandomCharacter { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_RANDOM_CHARACTER) : true; } }
    public static bool IsUseRandomCharacter { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.USE_RANDOM_CHARACTER) : true; } }

    public static bool IsRegularStepEnd { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.REGULAR_STEP_END) : true; } }

    public static bool IsTeachMissionInfo { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.TEACH_MISSION_INFO) : true; } }
    public static bool IsSwitchMissionIcon { get { return SingletonBehaviour<TutorialManager>.Instance() != null ? SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(eEventSequence.SWITCH_MISSION_ICON) : true; } }

    /// <summary>
    /// Returns false and writes nothing when no instance exists; otherwise it persists the step and
    /// raises onTutorialFinished.
    /// </summary>
    public static bool SetTutorial(eEventSequence evt, bool isFinished = true)
    {
        if (SingletonBehaviour<TutorialManager>.Instance() != null)
        {
            SingletonBehaviour<TutorialManager>.Instance().SetTutorialFinished(evt, isFinished);
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Unlike the Is* properties, a missing instance reads as not set here.
    /// </summary>
    public static bool IsTag(eTag tag)
    {
        if (SingletonBehaviour<TutorialManager>.Instance() != null)
        {
            return SingletonBehaviour<TutorialManager>.Instance().GetTutorialTag(tag);
        }
        
        return false;
    }
    
    public static void SetTag(eTag tag, bool isFinished = true)
    {
        if (SingletonBehaviour<TutorialManager>.Instance() != null)
        {
            SingletonBehaviour<TutorialManager>.Instance().SetTutorialTag(tag, isFinished);
        }
    }

    /// <summary>
    /// Reset walks every member from COMIC_STRIP up to but not including END, so a step added
    /// before END is covered; because keys use the member names, renaming a member loses its saved
    /// progress.
    /// </summary>
    public enum eEventSequence
    {
        START = 0,
        
        COMIC_STRIP,
        TAP_TO_START,

        INTRODUCE_SCIENTIST,

        SELECT_CHARACTER,

        TEACH_TRANSITION_ROOM,

        MAKE_A_MINION,
        
        TEACH_SKILL,

        UNLOCK_NEW_ROOM,
        
        TEACH_ROOM_GALLERY,

        SELECT_NEW_ROOM,
        
        TEACH_WAKEUP_CHARACTER,
        WAKEUP_CHARACTER,
        
        GETTING_FREE_GIFT,
        GACHA_AFTER_GIFT,

        TEACH_RANDOM_CHARACTER,
        USE_RANDOM_CHARACTER,

        TEACH_MISSION_INFO,
        SWITCH_MISSION_ICON,

        INIT_ROOMS_PAUSED,

        UPGRADE_CHARACTER,
        UPGRADE_ROOM,

        REGULAR_STEP_END,
        
        END
    }
    
    public const int TUTORIAL_FIRST_UNLOCK_CHAR = 127;
    
    /// <summary>
    /// Raised by the enum overload of SetTutorialFinished after the value is written; the string
    /// overload never raises it.
    /// </summary>
    public Action<eEventSequence, bool> onTutorialFinished;
    public Action<eTag, bool> onSetTag;
    
    public const string kStrTutorialEvent = "_TutorialEvent_";
    public const string kStrTutorialTag = "_TutorialTag_";
    public const string kStrFinished = "_Finished_";
    
    private const string kStrInit = "_Init_";
    private const string kStrActive = "_Active_";
    /// <summary>
    /// Popup settings by room index; empty until LoadTutorialControlPopupInfo runs.
    /// </summary>
    Dictionary<int, ToturialControlPopupInfo> m_toturialControlPopupInfos = new Dictionary<int, ToturialControlPopupInfo>();

    public bool Init()
    {
        // The init tag is absent on a fresh install, so progress is reset only once and later
        // launches keep saved steps.
        if (GetTutorialTag(kStrInit) == false)
        {
            // Marks every step unfinished, then START finished, so a new player begins right after
            // START.
            Reset(false);
            // The string overloads are used for these internal tags, so onSetTag is not raised for
            // them.
            SetTutorialTag(kStrInit, true);
            SetActive(true);
        }

        LoadTutorialControlPopupInfo();
        // Every call attaches a new TutorialChecker component to this object.
        m_checker = gameObject.AddComponent<TutorialChecker>();
        
        return true;
    }
    
    public void SetActive(bool isActive)
    {
        SetTutorialTag(kStrActive, isActive);
    }
    
    public bool IsActive()
    {
        return GetTutorialTag(kStrActive);
    }

    public void Reset(bool isFinished)
    {
        for (eEventSequence evt = eEventSequence.COMIC_STRIP; evt < eEventSequence.END; ++evt)
        {
            SetTutorialFinished(evt, isFinished);
        }
        
        // START is forced to finished after the loop, whatever isFinished is.
        SetTutorialFinished(eEventSequence.START, true);
        
        for (eTag tag = eTag.END; tag < eTag.END; ++tag)
        {
            SetTutorialTag(tag, isFinished);
        }
    }

    public bool IsTutorialFinished(eEventSequence eventSequence)
    {
        // The enum name becomes part of the key, so TAP_TO_START reads
        // "_TutorialEvent_TAP_TO_START_Finished_".
        return IsTutorialFinished(eventSequence.ToString());
    }
    
    public bool IsTutorialFinished(string eventName)
    {
        // A missing key defaults to 0, so an unknown or never-written step reads as unfinished.
        return (PlayerPrefs.GetInt(kStrTutorialEvent + eventName + kStrFinished, 0) == 1);
    }
    
    public void SetTutorialFinished(eEventSequence eventSequence, bool isFinished = true)
    {
        SetTutorialFinished(eventSequence.ToString(), isFinished);
        
        if (onTutorialFinished != null)
        {
            onTutorialFinished(eventSequence, isFinished);
        }
    }
    
    /// <summary>
    /// Writes only; no callback is raised, unlike the enum overload.
    /// </summary>
    public void SetTutorialFinished(string eventName, bool isFinished = true)
    {
        PlayerPrefs.SetInt(kStrTutorialEvent + eventName + kStrFinished, isFinished ? 1 : 0);
    }
    
    public bool GetTutorialTag(eTag tag)
    {
        return GetTutorialTag(tag.ToString());
    }
    
    public bool GetTutorialTag(string tagName)
    {
        // Tags use kStrTutorialTag as prefix, so a tag and a step with the same name keep separate
        // keys.
        return (PlayerPrefs.GetInt(kStrTutorialTag + tagName + kStrFinished, 0) == 1);
    }
    
    public void SetTutorialTag(eTag tag, bool isFinished = true)
    {
        SetTutorialTag(tag.ToString(), isFinished);
        
        if (onSetTag != null)
        {
            onSetTag(tag, isFinished);
        }
    }
    
    public void SetTutorialTag(string tagName, bool isFinished = true)
    {
        PlayerPrefs.SetInt(kStrTutorialTag + tagName + kStrFinished, isFinished ? 1 : 0);
    }

    /// <summary>
    /// Returns null when nothing is loaded or the room has no entry.
    /// </summary>
    public ToturialControlPopupInfo GetToturialControlPopupInfo(int roomIndex)
    {
        if (m_toturialControlPopupInfos.Count <= 0 )
        {
            return null;
        }
        if (m_toturialControlPopupInfos.ContainsKey(roomIndex) == false)
        {
            return null;
        }
        return m_toturialControlPopupInfos[roomIndex];
    }

    void LoadTutorialControlPopupInfo()
    {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // A null resolver keeps the parser from fetching any external resources the XML refers to.
        doc.XmlResolver = null;
        string strDir = "Xml/TutorialControlPopupInfo";
        // Loads the TextAsset whose text is the XML; if the resource is missing, Resources.Load
        // gives null and ToString throws.
        string strDataInfo = Resources.Load (strDir).ToString();

        doc.LoadXml(strDataInfo);
        System.Xml.XmlNodeList teachNodeList = doc.SelectNodes("TutorialControlPopup/Info");

        foreach (System.Xml.XmlNode node in teachNodeList)
        {
            System.Xml.XmlElement element = node as System.Xml.XmlElement;
            if (element == null)
            {
                continue;
            }

            ToturialControlPopupInfo toturialControlPopupInfo = new ToturialControlPopupInfo ();
            // GetAttribute returns an empty string for a missing attribute, which makes int.Parse
            // or float.Parse throw and stops the whole load.
            toturialControlPopupInfo.m_roomIndex = int.Parse (element.GetAttribute ("RoomIndex"));
            // Invariant culture makes "1.5" parse as 1.5 even on devices whose locale uses a comma
            // as decimal separator.
            toturialControlPopupInfo.m_delayTime = float.Parse (element.GetAttribute ("DelayTime"), System.Globalization.CultureInfo.InvariantCulture);
            toturialControlPopupInfo.m_title = element.GetAttribute ("PopupTitle");
            toturialControlPopupInfo.m_animationName = element.GetAttribute ("AnimationName");
            // Indexer assignment lets a later Info with the same RoomIndex replace an earlier one
            // instead of throwing.
            m_toturialControlPopupInfos [toturialControlPopupInfo.m_roomIndex] = toturialControlPopupInfo;
        }
    }
}
