/*
 * Loads a CSV text asset of localized strings and serves them by key. Each row holds a key in
 * column 0 and then one column per language, and a Language value doubles as that column index.
 * SetSystemLanguage or SetLanguage picks the language and reloads two tables: one for the current
 * language and one for column 1 as the default. Text reads from these tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


public static class Localization
{
    /// <summary>
    /// LoadTextFile uses the values after INVALID as CSV column indices, so their order must match
    /// the file's columns: En is 1, Cn is 2 and Korean is 3.
    /// </summary>
    public enum Language
    {
        INVALID = 0,
        En,
        Cn,
        Korean,

        Total,
    }

    private const string FILE_NAME_TEXT = "Txt/GameLocalization";

    /// <summary>
    /// Starts as INVALID, so the first SetLanguage call with a real language always triggers a
    /// load.
    /// </summary>
    private static Language m_curLanguage;


    private static Dictionary<string, string> m_default_texts = new Dictionary<string, string>();
    private static Dictionary<string, string> m_texts = new Dictionary<string, string>();

    public static void SetSystemLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
                SetLanguage(Language.Cn);
                break;
            case SystemLanguage.ChineseSimplified:
                SetLanguage(Language.Cn);
                break;
            case SystemLanguage.Korean:
                SetLanguage(Language.Korean);
                break;
            default:
                SetLanguage(Language.En);
                break;
        }
    }

    public static Language GetCurrentLanguage()
    {
        return m_curLanguage;
    }

    public static void SetLanguage(Language language)
    {
        // The file is reloaded only when the language changes, so repeating a call keeps the
        // loaded tables.
        if (m_curLanguage != language)
        {
            m_curLanguage = language;

            LoadTextFile();
        }
    }

    /// <summary>
    /// A null or empty key returns empty. For a missing key, TryGetValue leaves text null, which
    /// becomes a placeholder naming the key.
    /// </summary>
    public static string Text(string key, bool defaultLanguage)
    {
        string text = string.Empty;

        if (string.IsNullOrEmpty(key))
            return text;

        if (defaultLanguage)
            m_default_texts.TryGetValue(key, out text);
        else
            m_texts.TryGetValue(key, out text);

        if (text == null)
            text = "the key \"" + key + "\" no value";

        return text;
    }


    /// <summary>
    /// 读取本地化文本文件内容
    /// </summary>
    public static void LoadTextFile()
    {
        TextAsset textAsset = Resources.Load(FILE_NAME_TEXT) as TextAsset;

        // When the asset is missing, the previously loaded tables stay untouched.
        if (textAsset == null)
        {
            Debug.LogError("not find the file: " + FILE_NAME_TEXT);
            return;
        }

        MemoryStream stream = new MemoryStream(textAsset.bytes);
        StreamReader streamReader = new StreamReader(stream);

        using (CSVReader reader = new global::CSVReader(streamReader))
        {
            m_texts.Clear();
            m_default_texts.Clear();

            while (reader.NextRow())
            {
                string[] tockens = reader.Tokens;

                if (tockens == null)
                    continue;

                if (tockens.Length < 1)
                    continue;

                string key = tockens[0];
                if (string.IsNullOrEmpty(key))
                {
                    Debug.LogError(string.Format("localization {0} file has the null or empty key", FILE_NAME_TEXT));
                }
                else
                {
                    // For a duplicate key, the first row wins and later rows are only logged.
                    if (m_texts.ContainsKey(key))
                    {
                        Debug.LogError(string.Format("localization {0} file has the same key: {1}", FILE_NAME_TEXT, key));
                    }
                    else
                    {
                        string value;
                        // For example, with Korean (3), a row with only key, En and Cn columns has
                        // length 3 and gets an empty value.
                        int index = (int)m_curLanguage;

                        if (tockens.Length > index)
                        {
                            value = tockens[index];
                        }
                        else
                        {
                            value = string.Empty;
                        }

                        // The default text is always column 1, whatever the current language is.
                        m_default_texts.Add(key, tockens.Length > 1 ? tockens[1] : string.Empty);
                        m_texts.Add(key, value);
                    }
                }
            }
        }
    }
}
