/*
 * Wraps PlayerPrefs in one lazily created instance and adds long, bool and per-index storage on
 * top of its int and string entries. Every getter falls back to a default when the key is absent,
 * and every setter writes straight through to PlayerPrefs.
 */
using UnityEngine;

/// <summary>
/// The game's saved values, kept in PlayerPrefs. The "InArray" forms keep one value per index (e.g. per level).
/// </summary>
public class GameData
{
    private static GameData sInstance;

    public static GameData GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new GameData();
        }
        return sInstance;
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public void AddInt(string key, int add)
    {
        // A missing key reads as 0, so the first AddInt stores just the added amount.
        SetInt(key, GetInt(key) + add);
    }

    public long GetLong(string key, long defaultValue = 0)
    {
        long value;
        // Longs are kept as decimal strings because PlayerPrefs has no long slot; an absent or
        // unparsable entry yields defaultValue.
        return long.TryParse(PlayerPrefs.GetString(key, null), out value) ? value : defaultValue;
    }

    public void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        // Bools are stored as 1 or 0, and any nonzero int reads as true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    private static string KeyInArray(string key, int index)
    {
        // Each index gets its own key; for example, key "stars" with index 3 becomes "stars_3".
        return key + "_" + index;
    }

    public int GetIntInArray(string key, int index)
    {
        return GetInt(KeyInArray(key, index));
    }

    public void SetIntInArray(string key, int index, int value)
    {
        SetInt(KeyInArray(key, index), value);
    }

    public bool GetBoolInArray(string key, int index)
    {
        return GetBool(KeyInArray(key, index));
    }

    public void SetBoolInArray(string key, int index, bool value)
    {
        SetBool(KeyInArray(key, index), value);
    }

    public string GetStringInArray(string key, int index)
    {
        // Unlike GetString, an absent entry here returns null, not the empty string.
        return GetString(KeyInArray(key, index), null);
    }

    public void SetStringInArray(string key, int index, string value)
    {
        SetString(KeyInArray(key, index), value);
    }
}
