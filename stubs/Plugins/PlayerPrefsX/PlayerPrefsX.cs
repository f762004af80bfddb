// Stands in for the community PlayerPrefsX (ArrayPrefs2) script: bools, longs and arrays kept in UnityEngine.PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>Kept as decimal text, since PlayerPrefs holds only 32-bit ints.</summary>
    public static long GetLong(string key, long defaultValue)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        // ArrayPrefs2 instead splits a long into two int prefs under suffixed keys, so neither
        // reads the other's saves.
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>The stored array, or defaultSize copies of defaultValue when the key is not set.</summary>
    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        int[] values = GetIntArray(key, defaultValue ? 1 : 0, defaultSize);
        return Array.ConvertAll(values, v => v != 0);
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        SetIntArray(key, Array.ConvertAll(values, v => v ? 1 : 0));
    }

    /// <summary>Kept as comma-separated text.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            int[] defaults = new int[defaultSize];
            for (int i = 0; i < defaultSize; i++)
                defaults[i] = defaultValue;
            return defaults;
        }
        string text = PlayerPrefs.GetString(key);
        if (text.Length == 0)
            return new int[0];
        return Array.ConvertAll(text.Split(','), s => int.Parse(s, CultureInfo.InvariantCulture));
    }

    public static void SetIntArray(string key, int[] values)
    {
        // ArrayPrefs2 keeps arrays as encoded binary text, not as a comma list.
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture))));
    }
}
