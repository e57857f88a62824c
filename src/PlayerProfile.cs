using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's records (statistics, achievement progress and bitfields) and achievements, kept in
/// profile.txt in the data folder. Achievements are reported through SocialFacade.
/// </summary>
public class PlayerProfile
{
    [Serializable]
    public class AchievementData
    {
        public string Name;
        public string Header;
        public string Description;
        public string Icon;
        public string PopupName;
    }

    [Serializable]
    private class AchievementList
    {
        public AchievementData[] Achievements;
    }

    private Dictionary<string, double> _records;
    private AchievementData[] _achievements;

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "profile.txt"); } }

    private Dictionary<string, double> Records
    {
        get
        {
            if (_records == null)
            {
                _records = new Dictionary<string, double>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 2)
                            _records[parts[0]] = double.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                }
            }
            return _records;
        }
    }

    public AchievementData[] Achievements
    {
        get
        {
            if (_achievements == null)
            {
                TextAsset list = Resources.Load<TextAsset>("Achievements");
                _achievements = list != null ? JsonUtility.FromJson<AchievementList>(list.text).Achievements : new AchievementData[0];
            }
            return _achievements;
        }
    }

    public T GetRecord<T>(string key)
    {
        double value;
        Records.TryGetValue(key, out value);
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Adds value to the record and keeps it.
    /// </summary>
    public void AddRecord(string key, float value)
    {
        IncrementRecord(key, value, true);
    }

    public void IncrementRecord(string key, float value, bool save)
    {
        double old;
        Records.TryGetValue(key, out old);
        Records[key] = old + value;
        if (save)
            SaveStatistics();
    }

    /// <summary>
    /// Sets a flag of a bitfield record. Its flags are decimal digits: flag 2 is 100.
    /// </summary>
    public void AddRecordBitfield(string key, int index)
    {
        if (TestRecordBitfield(key, index))
            return;
        Records[key] = GetRecord<long>(key) + (long)Math.Pow(10, index);
        SaveStatistics();
    }

    public bool TestRecordBitfield(string key, int index)
    {
        return GetRecord<long>(key) / (long)Math.Pow(10, index) % 10 != 0;
    }

    /// <summary>
    /// True when every flag of value is set in the record: 111 tests the flags 0, 1 and 2.
    /// </summary>
    public bool TestRecordBitfieldValue(string key, int value)
    {
        long record = GetRecord<long>(key);
        for (long flags = value; flags > 0; flags /= 10, record /= 10)
        {
            if (flags % 10 != 0 && record % 10 == 0)
                return false;
        }
        return true;
    }

    public void SaveStatistics()
    {
        File.WriteAllLines(FilePath, Records.Select(kv => kv.Key + "\t" + kv.Value.ToString("R", CultureInfo.InvariantCulture)));
    }

    public bool IsAchievementUnlocked(string name)
    {
        return GetRecord<int>(name) > 0;
    }

    public void UnlockAchievement(string name)
    {
        if (IsAchievementUnlocked(name))
            return;
        Records[name] = 1;
        SaveStatistics();
        SocialFacade.ReportProgress(name, 100.0, null);
    }

    /// <summary>
    /// Adds amount to the statistic statKey and reports the achievement's progress towards target;
    /// at the target the achievement unlocks.
    /// </summary>
    public void ProgressAchievement(string name, string statKey, int amount, int target, bool save, bool report)
    {
        if (IsAchievementUnlocked(name))
            return;
        IncrementRecord(statKey, amount, save);
        int progress = GetRecord<int>(statKey);
        if (progress >= target)
            UnlockAchievement(name);
        else if (report)
            SocialFacade.ReportProgress(name, 100.0 * progress / target, null);
    }

    /// <summary>
    /// The achievement at index id; header and description are localized when localized is set.
    /// </summary>
    public void GetAchievementData(int id, bool localized, out string name, out string header, out string description, out string icon, out string popupName)
    {
        AchievementData data = Achievements[id];
        name = data.Name;
        header = localized ? Settings.Data.LocalizationManager.GetValue(data.Header) : data.Header;
        description = localized ? Settings.Data.LocalizationManager.GetValue(data.Description) : data.Description;
        icon = data.Icon;
        popupName = data.PopupName;
    }

    /// <summary>
    /// Signs in to the social platform.
    /// </summary>
    public void InvokeSocialPlatformLogin()
    {
        SocialFacade.Authenticate(null);
    }
}
