// Stands in for I2 Localization's LocalizationManager: terms are read from the CSV resource Txt/GameLocalization (key, then one column per language).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string SourcePath = "Txt/GameLocalization";

        static List<LanguageSource> s_sources;
        static string s_currentLanguage;

        public static List<LanguageSource> Sources
        {
            get
            {
                if (s_sources == null)
                {
                    s_sources = new List<LanguageSource>();
                    TextAsset asset = Resources.Load<TextAsset>(SourcePath);
                    if (asset == null)
                        Debug.LogError("I2 Localization: missing resource " + SourcePath);
                    s_sources.Add(new LanguageSource(asset == null ? string.Empty : asset.text));
                }
                return s_sources;
            }
        }

        /// <summary>The language in use; the first language of the source until one is set.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (s_currentLanguage == null)
                {
                    List<string> languages = Sources[0].GetLanguages();
                    // I2 itself starts from the saved choice or the device's system language
                    // rather than the first column.
                    s_currentLanguage = languages.Count > 0 ? languages[0] : string.Empty;
                }
                return s_currentLanguage;
            }
            set { s_currentLanguage = value; }
        }

        public static void SetLanguageAndCode(string language)
        {
            // Only the name is stored here, whereas I2's version also takes a language code, saves
            // the choice to PlayerPrefs and re-localizes the scene.
            CurrentLanguage = language;
        }

        /// <summary>The term's text in the current language; empty when the term or its text is missing.</summary>
        public static string GetTermTranslation(string term)
        {
            string translation;
            TryGetTermTranslation(term, CurrentLanguage, out translation);
            return translation ?? string.Empty;
        }

        public static bool TryGetTermTranslation(string term, string language, out string translation)
        {
            translation = null;
            foreach (LanguageSource source in Sources)
            {
                if (source.TryGet(term, language, out translation))
                    return true;
            }
            return false;
        }
    }

    /// <summary>One table of terms: a header row (first cell, then the language names) and a row per term.</summary>
    public class LanguageSource
    {
        readonly List<string> m_languages = new List<string>();
        readonly Dictionary<string, string[]> m_terms = new Dictionary<string, string[]>();

        public LanguageSource(string csv)
        {
            using (var reader = new CSVReader(new StringReader(csv)))
            {
                if (reader.NextRow())
                {
                    for (int i = 1; i < reader.Tokens.Length; i++)
                        m_languages.Add(reader.Tokens[i]);
                }
                while (reader.NextRow())
                {
                    string[] row = reader.Tokens;
                    if (row.Length > 0 && !string.IsNullOrEmpty(row[0]) && !m_terms.ContainsKey(row[0]))
                        m_terms.Add(row[0], row);
                }
            }
        }

        public List<string> GetLanguages()
        {
            return new List<string>(m_languages);
        }

        internal bool TryGet(string term, string language, out string translation)
        {
            translation = null;
            string[] row;
            int column = m_languages.IndexOf(language) + 1;
            if (term == null || column == 0 || !m_terms.TryGetValue(term, out row) || column >= row.Length || row[column] == string.Empty)
                return false;
            translation = row[column];
            return true;
        }
    }
}
