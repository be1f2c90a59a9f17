/*
 * Reads and writes sprint and track progress in StickPlayerPrefs. Keys are formed by joining a
 * prefix with IDs through FormatString, which reuses a single StringBuilder. The stored data
 * covers personal-best times with the date they were earned, unlock and record-beaten flags set to
 * 1, and best placings, along with methods that clear all save data or only the per-sprint keys.
 */
using System;
using System.Text;
using UnityEngine;

public class SprintProgressManager : MonoBehaviour
{
    /// <summary>
    /// Cleared and refilled on every FormatString call, so each key is built from an empty buffer.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();

    public SprintProgressManager()
    {
    }

    /// <summary>
    /// Returns 99 when no time is stored for this ID; for example, ID 7 reads PersonalBest_7.
    /// </summary>
    public float GetTrackPB(int uniqueID)
    {
        string _key = FormatString("PersonalBest_", uniqueID);

        return StickPlayerPrefs.GetFloat(_key, 99f);
    }

    /// <summary>
    /// Returns DateTime.MinValue when no date is stored. The value is kept as the string form of
    /// DateTime.ToBinary and decoded back with Convert.ToInt64 and DateTime.FromBinary.
    /// </summary>
    public DateTime GetTrackPBEarnDateTime(int uniqueID)
    {
        DateTime _dateTime = DateTime.MinValue;
        string _key = FormatString("PersonalBestEarnDateTime_", uniqueID);

        if (StickPlayerPrefs.HasKey(_key))
        {
            string _dateTimeText = StickPlayerPrefs.GetString(_key);
            long _dateTimeInt = Convert.ToInt64(_dateTimeText);
            _dateTime = DateTime.FromBinary(_dateTimeInt);
        }
        
        return _dateTime;
    }

    /// <summary>
    /// Overwrites the stored time without comparing it to the previous best. The leaderboard report
    /// uses the active sprint's CityID, not uniqueID.
    /// </summary>
    public void SaveTrackPB(int uniqueID, float currentTime)
    {
        StickPlayerPrefs.SetFloat(FormatString("PersonalBest_", uniqueID), currentTime);

        // save date time
        string dateTimeText = DateTime.Now.ToBinary().ToString();
        StickPlayerPrefs.SetString(FormatString("PersonalBestEarnDateTime_", uniqueID), dateTimeText);

        // save
        StickPlayerPrefs.Save(false);

        SpeedwayGameManager.Instance.apisdkMan.socialHandler.ReportScoreToLeaderboard(SpeedwayGameManager.Instance.eventsMan.activeSprintData.CityID, currentTime);
    }

    /// <summary>
    /// True only when the key exists and holds 1; event 2 and sprint 5 give the key Unlocked_2_5.
    /// </summary>
    public bool IsTrackUnlocked(int eventID, int sprintID)
    {
        string _key = FormatString("Unlocked_", eventID, "_", sprintID);
        if (PlayerPrefs.HasKey(_key) && PlayerPrefs.GetInt(_key) == 1)
        {
            // data exists, return the data
            return true;
        }
        return false;
    }

    public void SaveTrackUnlock(int eventID, int sprintID)
    {
        string _key = FormatString("Unlocked_", eventID, "_", sprintID);
        StickPlayerPrefs.SetInt(_key, 1);
        StickPlayerPrefs.Save(false);
    }

    public bool IsTrackRecordBeaten(int uniqueID)
    {
        string _key = FormatString("TrackRecordBeaten_", uniqueID);
        if (PlayerPrefs.HasKey(_key) && PlayerPrefs.GetInt(_key) == 1)
        {
            // data exists, return the data
            return true;
        }
        return false;
    }

    public void SaveTrackRecordBeaten(int uniqueID)
    {
        string _key = FormatString("TrackRecordBeaten_", uniqueID);
        StickPlayerPrefs.SetInt(_key, 1);
        StickPlayerPrefs.Save(false);
    }

    public bool IsEventUnlocked(int eventID)
    {
        string _key = FormatString("EventUnlockStatus_", eventID);
        if (PlayerPrefs.HasKey(_key))
        {
            int unlockStatus = StickPlayerPrefs.GetInt(_key);
            if (unlockStatus == 1)
            {
                return true;
            }
        }

        return false;
    }

    public void UnlockAllSprints()
    {
    }

    public void UnlockSprint(int sprintID)
    {
        StickPlayerPrefs.SetInt(FormatString("SprintUnlocked_", sprintID), 1);
        StickPlayerPrefs.Save(false);
    }

    /// <summary>
    /// A lower placing is better and 0 means no result yet. With a best of 3, placing 2 is saved
    /// and placing 4 is not. The comparison uses sd.BestSprintResult, not the stored key.
    /// </summary>
    public void SaveSprintCompletionResult(ResourceSprintData sd, int placing)
    {
        if (sd.BestSprintResult == 0 || sd.BestSprintResult > placing)
        {
            StickPlayerPrefs.SetInt(FormatString("BestSprintPlacing_", sd.SprintID), placing);
            StickPlayerPrefs.Save(true);
        }
    }

    /// <summary>
    /// Overwrites the stored placing without any comparison.
    /// </summary>
    public void SaveSprintCompletionResult(int sdID, int placing)
    {
        StickPlayerPrefs.SetInt(FormatString("BestSprintPlacing_", sdID), placing);
        StickPlayerPrefs.Save(true);
    }
    
    [Obsolete]
    public int GetBestSprintCompletionResult(int sprintID)
    {
        int result = 0;
        string key = FormatString("BestSprintPlacing_", sprintID);
        if (StickPlayerPrefs.HasKey(key))
        {
            result = StickPlayerPrefs.GetInt(key);
        }
        return result;
    }

    public void ResetAllSaveData()
    {
        StickPlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// For each sprint row it deletes the unlock and placing keys by SprintID and the personal-best
    /// keys by TrackID; Unlocked_, TrackRecordBeaten_ and EventUnlockStatus_ keys are left in
    /// place.
    /// </summary>
    public void ResetAllTrackData()
    {
        for (int i = 0; i < StickJsonData.Sprints.DataCount; i++)
        {
            ResourceSprintData sprintData = StickJsonData.Sprints.GetData<ResourceSprintData>(i);
            int sprintID = sprintData.SprintID;

            StickPlayerPrefs.DeleteKey(FormatString("SprintUnlocked_", sprintID));
            StickPlayerPrefs.DeleteKey(FormatString("BestSprintPlacing_", sprintID));
            StickPlayerPrefs.DeleteKey(FormatString("PersonalBest_", sprintData.TrackID));
            StickPlayerPrefs.DeleteKey(FormatString("PersonalBestEarnDateTime_", sprintData.TrackID));
        }
        StickPlayerPrefs.Save(false);
    }

    /// <summary>
    /// Appends each argument's string form with no separator, so ("Unlocked_", 2, "_", 5) returns
    /// Unlocked_2_5.
    /// </summary>
    string FormatString(params object[] args)
    {
        stringBuilder.Length = 0;
        for (int i = 0; i < args.Length; ++i)
        {
            stringBuilder.Append(args[i]);
        }
        return stringBuilder.ToString();
    }
}
