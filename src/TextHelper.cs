/*
 * Static facade over the I2 localization manager: term key constants, translation lookups for the
 * current or a named language, and getting or setting the active language. The language property
 * and both CurrentLanguage methods read and write the same manager state, and SetDefaultLanguage
 * picks the first language listed by the first source.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TextHelper
{
    /// <summary>
    /// Term names passed to Text; several constant names differ from the term they hold, such as
    /// KEY_TUTORIAL_FREE_REVIVE mapping to TXT_TUTORIAL_PASSED_3_ROOMS.
    /// </summary>
    public const string KEY_1 = "TXT_UNTIL_NEXT_ROOM";
    public const string KEY_BOXING_EASY = "TXT_BOXING_EASY";
    public const string KEY_BOXING_MEDI = "TXT_BOXING_MID";
    public const string KEY_BOXING_HARD = "TXT_BOXING_HARD";
    public const string KEY_COINS = "TXT_COINS";
    public const string KEY_CHAR_LOCKED = "TXT_CHAR_LOCKED";
    public const string KEY_TAP_START = "TXT_TAP_ANYWHERE";
    public const string KEY_ROOM_TUTORIAL_MESSAGE = "TXT_ROOM_MESSAGE";
    public const string KEY_MINION_SKILL_INTRO = "TXT_MINION_SKILL_INTRO";
    public const string KEY_ROOM_INTRO = "TXT_ROOM_INTRO";
    public const string KEY_TUTORIAL_WAKE_UP = "TXT_COOLDOWN_INTRO";
    public const string KEY_TUTORIAL_BUBBLE_WAKE_UP = "TXT_TUTORIAL_SCIENTIST_WAKE_UP";
    public const string KEY_TUTORIAL_TEACH_SKILL = "TXT_TURBIT_SKILL_INTRO";
    public const string KEY_TUTORIAL_TEACH_TRANSITION_ROOM = "TXT_TUTORIAL_TRANSITION_INTRO";
    public const string KEY_TUTORIAL_TEACH_RANDOM_CHARACTER = "TXT_TUTORIAL_RANDOM_CHARACTER";
    public const string KEY_TUTORIAL_TEACH_MISSION_INFO = "TXT_TUTORIAL_TEACH_MISSION_INFO";
    public const string KEY_TUTORIAL_MISSION_RUN = "TXT_TUTORIAL_MISSION_RUN";
    public const string KEY_TUTORIAL_MISSION_MORE = "TXT_TUTORIAL_MISSION_MORE";
    public const string KEY_TUTORIAL_MISSION_TOGGLE = "TXT_TUTORIAL_MISSION_TOGGLE";
    public const string KEY_REMINDER_COOLDOWN = "TXT_REMINDER_COOLDOWN";
    public const string KEY_TUTORIAL_FREE_REVIVE = "TXT_TUTORIAL_PASSED_3_ROOMS";
    public const string KEY_WAKEUP_FREE = "TXT_WAKEUP_FREE";
    public const string KEY_WAKEUP_ADS = "TXT_WAKEUP_ADS";
    public const string KEY_AMOUNT_LEFT = "TXT_AMOUNT_LEFT";
    public const string KEY_TRANSITION_DOOR_WAITING = "TXT_TRANSITION_DOOR_WAITING";
    public const string KEY_TRANSITION_DOOR_TEXT = "TXT_TRANSITION_DOOR_TEXT";
    public const string KEY_POPUP_COOLDOWN_TITLE = "TXT_POPUP_COOLDOWN_TITLE";
    public const string KEY_POPUP_COOLDOWN_FREE = "TXT_POPUP_COOLDOWN_FREE";
    public const string KEY_POPUP_COOLDOWN_ADS = "TXT_POPUP_COOLDOWN_ADS";
    public const string KEY_POPUP_COOLDOWN_NOADS = "TXT_POPUP_COOLDOWN_NOADS";
    public const string KEY_MISSION_ALL_COMPLETE = "TXT_MISSION_ALL_COMPLETE";
    public const string KEY_GET_REWARDS_COINS = "TXT_GET_REWARDS_COINS";

    /// <summary>
    /// Property form of the two CurrentLanguage overloads; setting it changes the manager's active
    /// language.
    /// </summary>
    public static string language
    {
        get
        {
            return CurrentLanguage();
        }
        set
        {
            CurrentLanguage(value);
        }
    }

    public static string Text(string key)
    {
        string temp = I2.Loc.LocalizationManager.GetTermTranslation(key);
        // An empty translation is replaced by the visible placeholder "XXXXXX"; any other result,
        // including null, is returned unchanged.
        return temp == string.Empty ? "XXXXXX" : temp;
    }

    public static string Text(string key, string language)
    {
        string temp;
        // The success flag is ignored, so the caller gets whatever the out parameter holds,
        // without the placeholder substitution done by the one-argument overload.
        I2.Loc.LocalizationManager.TryGetTermTranslation(key, language, out temp);

        return temp;
    }
    
    public static string CurrentLanguage()
    {
        return I2.Loc.LocalizationManager.CurrentLanguage;
    }

    public static void CurrentLanguage(string language)
    {
        I2.Loc.LocalizationManager.CurrentLanguage = language;
    }

    public static List<string> LanguageList()
    {
        // Only languages of the first loaded source are listed; other sources are not merged in.
        return I2.Loc.LocalizationManager.Sources[0].GetLanguages();
    }

    public static void SetDefaultLanguage()
    {
        // Sets the first entry of LanguageList as the language; an empty list makes the indexer
        // throw ArgumentOutOfRangeException.
        I2.Loc.LocalizationManager.SetLanguageAndCode(LanguageList()[0]);
    }
}
