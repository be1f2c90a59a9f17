using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's save store: every saved value of the player's progress, kept in the save file
/// (StickSprintSave.stk) that ProgressSyncManager syncs with the server.
/// </summary>
public static class StickPlayerPrefs
{
    const string VersionKey = "StickSprintcurrentVersionNumber";

    static Dictionary<string, string> values;
    static Dictionary<string, string> unsaved = new Dictionary<string, string>();
    static bool unsavedDeleteAll;
    static string loadedPath;

    /// <summary>True when the save that was loaded came from an older version of the game.</summary>
    public static bool migrationOccured;

    static string SavePath
    {
        get { return Application.persistentDataPath + "/StickSprintSave.stk"; }
    }

    static Dictionary<string, string> Values
    {
        get
        {
            if (values == null || loadedPath != SavePath)
            {
                Load();
            }
            return values;
        }
    }

    /// <summary>
    /// Reads the save file. Changes made since the last save are kept over what the file holds.
    /// </summary>
    public static void Load()
    {
        if (loadedPath != SavePath)
        {
            unsaved.Clear();
            unsavedDeleteAll = false;
        }
        loadedPath = SavePath;

        Dictionary<string, string> saved = new Dictionary<string, string>();
        if (File.Exists(loadedPath))
        {
            saved = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(loadedPath)) ?? saved;
        }

        string savedVersion, currentVersion;
        migrationOccured = saved.TryGetValue(VersionKey, out savedVersion) && unsaved.TryGetValue(VersionKey, out currentVersion)
            && ParseFloat(savedVersion, 0f) < ParseFloat(currentVersion, 0f);

        if (unsavedDeleteAll)
        {
            saved.Clear();
        }
        foreach (KeyValuePair<string, string> change in unsaved)
        {
            if (change.Value == null)
                saved.Remove(change.Key);
            else
                saved[change.Key] = change.Value;
        }
        values = saved;
    }

    /// <summary>
    /// Writes the save file; with uploadToServer, hands the saved text on to be uploaded.
    /// </summary>
    public static void Save(bool uploadToServer = false, bool forceUpload = false)
    {
        string json = JsonConvert.SerializeObject(Values, Formatting.Indented);
        string tempPath = SavePath + ".tmp";
        File.WriteAllText(tempPath, json);
        File.Copy(tempPath, SavePath, true);
        File.Delete(tempPath);

        unsaved.Clear();
        unsavedDeleteAll = false;

        if (uploadToServer && ProgressSyncManager.Instance != null)
        {
            ProgressSyncManager.Instance.OnProgressFileSaved(json, forceUpload);
        }
    }

    public static bool HasKey(string key)
    {
        return Values.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        Values.Remove(key);
        unsaved[key] = null;
    }

    public static void DeleteAll()
    {
        Values.Clear();
        unsaved.Clear();
        unsavedDeleteAll = true;
    }

    static void Set(string key, string value)
    {
        Values[key] = value;
        unsaved[key] = value;
    }

    static string Get(string key)
    {
        string value;
        Values.TryGetValue(key, out value);
        return value;
    }

    static float ParseFloat(string text, float defaultValue)
    {
        float result;
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int result;
        return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return ParseFloat(Get(key), defaultValue);
    }

    public static void SetFloat(string key, float value)
    {
        Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Get(key) ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Set(key, value ?? "");
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        bool result;
        return bool.TryParse(Get(key), out result) ? result : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        Set(key, value.ToString());
    }

    public static DateTime GetDate(string key)
    {
        return GetDate(key, DateTime.MinValue);
    }

    public static DateTime GetDate(string key, DateTime defaultValue)
    {
        long binary;
        return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary) ? DateTime.FromBinary(binary) : defaultValue;
    }

    public static void SetDate(string key, DateTime value)
    {
        Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }
}
