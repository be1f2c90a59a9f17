using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: name, race number and country, experience level, tracked stats and vehicle skins, all kept in the save.
/// </summary>
public class SprintPlayerProfile : MonoBehaviour
{
    [Header("Player")]
    public string playerName;
    public string playerNum;
    public string playerCountryCode;
    public FlagData flagDataRef;

    [Header("Level")]
    public int currentLevel = 1;
    public int currentExperience;

    [Header("Vehicle skins")]
    public string currentVehicleSkinID;
    public List<string> ownedVehicleSkinIDs = new List<string>();
    public List<string> purchasedVehicleSkinIDs = new List<string>();

    // the experience needed for each level, from level 1
    private const string XPLevelArrayID = "xpLevelArray";

    public void LoadPlayerProfileData()
    {
        ResourceDriverData playerDriver = StickJsonData.Drivers.GetData<ResourceDriverData>(0);

        playerName = StickPlayerPrefs.GetString("StickPlayerName", playerDriver.DriverNickname);
        playerNum = StickPlayerPrefs.GetString("StickPlayerNum", playerDriver.RaceNumber);
        playerCountryCode = StickPlayerPrefs.GetString("StickPlayerCountry", flagDataRef.allFlags[0].countryCode);

        currentExperience = StickPlayerPrefs.GetInt("PlayerExperience");
        UpdateLevel();

        ownedVehicleSkinIDs.Clear();
        for (int i = 0; StickPlayerPrefs.HasKey("OwnedVehicleSkin_" + i); i++)
        {
            ownedVehicleSkinIDs.Add(StickPlayerPrefs.GetString("OwnedVehicleSkin_" + i));
        }
        if (ownedVehicleSkinIDs.Count == 0)
        {
            ReceiveNewVehicleSkin(playerDriver.VehicleSkinID);
        }
        currentVehicleSkinID = StickPlayerPrefs.GetString("CurrentVehicleSkinID", ownedVehicleSkinIDs[0]);
    }

    public void UpdatePlayerProfile(string newName, string newNum, string newCountryCode)
    {
        playerName = newName;
        playerNum = newNum;
        playerCountryCode = newCountryCode;

        StickPlayerPrefs.SetString("StickPlayerName", playerName);
        StickPlayerPrefs.SetString("StickPlayerNum", playerNum);
        StickPlayerPrefs.SetString("StickPlayerCountry", playerCountryCode);
        StickPlayerPrefs.Save();
    }

    #region Level

    public void CalculateExperience(int experienceGained)
    {
        currentExperience += experienceGained;
        StickPlayerPrefs.SetInt("PlayerExperience", currentExperience);
        StickPlayerPrefs.Save();

        UpdateLevel();
    }

    public void UpdateLevel()
    {
        ResourceBoxArrayData levels = StickJsonData.BoxArrays.GetData<ResourceBoxArrayData>(XPLevelArrayID);

        currentLevel = 1;
        for (int i = 1; i < levels.BoxArray.Length; i++)
        {
            if (currentExperience >= int.Parse(levels.BoxArray[i]))
            {
                currentLevel = i + 1;
            }
        }
    }

    public int GetSoftRewardForArrayID(string arrayID)
    {
        return GetRewardForLevel(arrayID);
    }

    public int GetNutsRewardForArrayID(string arrayID)
    {
        return GetRewardForLevel(arrayID);
    }

    // a reward array holds the amount for each level; past its end the last amount stays
    int GetRewardForLevel(string arrayID)
    {
        ResourceBoxArrayData rewards = StickJsonData.BoxArrays.GetData<ResourceBoxArrayData>(arrayID);
        return int.Parse(rewards.BoxArray[Mathf.Clamp(currentLevel - 1, 0, rewards.BoxArray.Length - 1)]);
    }

    #endregion

    #region Stats

    public float GetTrackedStatValue(StatTrackingActionType stat, VehicleType vehicle, int eventID)
    {
        return StickPlayerPrefs.GetFloat(StatKey(stat, vehicle, eventID));
    }

    /// <summary>
    /// Adds to a stat: its total, and its count for the vehicle and for the sprint when given.
    /// </summary>
    public void UpdateStatProgress(StatTrackingActionType stat, float amount, VehicleType vehicle = VehicleType.None, int eventID = 0)
    {
        foreach (string key in StatKeys(stat, vehicle, eventID))
        {
            StickPlayerPrefs.SetFloat(key, StickPlayerPrefs.GetFloat(key) + amount);
        }

        SpeedwayGameManager.Instance.achievementsManager.UpdateAchievementStatus(stat);
    }

    /// <summary>
    /// Raises a stat that holds a best value to the given value, if that is greater.
    /// </summary>
    public void UpdateStatProgress_IfGreater(StatTrackingActionType stat, float value, VehicleType vehicle = VehicleType.None, int eventID = 0)
    {
        foreach (string key in StatKeys(stat, vehicle, eventID))
        {
            if (value > StickPlayerPrefs.GetFloat(key))
            {
                StickPlayerPrefs.SetFloat(key, value);
            }
        }

        SpeedwayGameManager.Instance.achievementsManager.UpdateAchievementStatus(stat);
    }

    IEnumerable<string> StatKeys(StatTrackingActionType stat, VehicleType vehicle, int eventID)
    {
        yield return StatKey(stat, VehicleType.None, 0);
        if (vehicle != VehicleType.None)
        {
            yield return StatKey(stat, vehicle, 0);
        }
        if (eventID != 0)
        {
            yield return StatKey(stat, VehicleType.None, eventID);
        }
        if (vehicle != VehicleType.None && eventID != 0)
        {
            yield return StatKey(stat, vehicle, eventID);
        }
    }

    string StatKey(StatTrackingActionType stat, VehicleType vehicle, int eventID)
    {
        string key = "TrackedStat_" + stat;
        if (vehicle != VehicleType.None)
        {
            key += "_" + vehicle;
        }
        if (eventID != 0)
        {
            key += "_" + eventID;
        }
        return key;
    }

    #endregion

    #region Vehicle Skins

    public void ReceiveNewVehicleSkin(string skinID)
    {
        if (!ownedVehicleSkinIDs.Contains(skinID))
        {
            ownedVehicleSkinIDs.Add(skinID);
            StickPlayerPrefs.SetString("OwnedVehicleSkin_" + (ownedVehicleSkinIDs.Count - 1), skinID);

            // an owned skin has all of its parts: a part found after that turns into soft currency
            ResourceSkinsData skinData = StickJsonData.Skins.GetData<ResourceSkinsData>(skinID);
            if (skinData != null && StickPlayerPrefs.GetInt("VehicleParts_" + skinID) < skinData.PartTotals)
            {
                StickPlayerPrefs.SetInt("VehicleParts_" + skinID, skinData.PartTotals);
                SkinPartDisplayData parts = SpeedwayGameManager.Instance.rewardsMan.GetSkinDisplayData(skinID);
                if (parts != null)
                {
                    parts.currentNumber = skinData.PartTotals;
                }
            }
            StickPlayerPrefs.Save();
        }
    }

    public void EquipVehicleSkin(string skinID)
    {
        currentVehicleSkinID = skinID;
        StickPlayerPrefs.SetString("CurrentVehicleSkinID", skinID);
        StickPlayerPrefs.Save();
    }

    #endregion
}
