// Stands in for UnityEngine.PlayerPrefs: int/float/string values kept in playerprefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (s_store == null)
                {
                    string f = FilePath;
                    s_store = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) ?? new Store() : new Store();
                }
                return s_store;
            }
        }

        // Forgets the values in memory; the next use reads the file again (a restart).
        internal static void Forget() { s_store = null; }

        /// <summary>
        /// Values are kept in playerprefs.json under Application.persistentDataPath, written
        /// through a temporary file and a move, rather than in the registry or preference files
        /// Unity uses; when nothing was read or set since start or Forget, this writes nothing.
        /// </summary>
        public static void Save()
        {
            if (s_store == null) return;
            string f = FilePath, tmp = f + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s_store, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, f, true);
        }

        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); }
    }
}
