using System;
using UnityEngine;

public class ResourceSprintData : ScriptableObject
{
    [SerializeField]
    int m_sprintID;
    [SerializeField]
    string m_sprintEventID;
    [SerializeField]
    string m_cityID;
    [SerializeField]
    string m_fullCityName;
    [SerializeField]
    string m_stadiumName;
    [SerializeField]
    int m_trackID;
    [SerializeField]
    RacingLevel m_level;
    [SerializeField]
    RaceFormats m_raceFormat;
    [SerializeField]
    bool m_isSpecialEvent;
    [SerializeField]
    string m_vehicle;
    [SerializeField]
    int m_opponentDriver;
    [SerializeField]
    int m_opponentDriver2;
    [SerializeField]
    int m_opponentDriver3;
    [SerializeField]
    float m_times;
    [SerializeField]
    float m_headStartDelay;
    [SerializeField]
    string m_notification;

    //rewards
    [SerializeField]
    string m_boxArrayReward;
    [SerializeField]
    int m_hardReward;
    [SerializeField]
    string m_softRewardArray;
    [SerializeField]
    string m_nutsArray;
    [SerializeField]
    int m_xpReward;
    [SerializeField]
    string m_tileReward;
    [SerializeField]
    string m_skinOddsReward;

    //ghost replays of the opponents
    [SerializeField]
    SimpleReplayDataPoint[] m_replayData1;
    [SerializeField]
    SimpleReplayDataPoint[] m_replayData2;

    public int SprintID { get { return m_sprintID; } }
    public string SprintEventID { get { return m_sprintEventID; } }
    public string CityID { get { return m_cityID; } }
    public string FullCityName { get { return m_fullCityName; } }
    public string StadiumName { get { return m_stadiumName; } }
    public int TrackID { get { return m_trackID; } }
    public RacingLevel Level { get { return m_level; } }
    public RaceFormats RaceFormat { get { return m_raceFormat; } }
    public bool IsSpecialEvent { get { return m_isSpecialEvent; } }
    public string VehicleString { get { return m_vehicle; } }
    public VehicleType Vehicle { get { return (VehicleType)Enum.Parse(typeof(VehicleType), m_vehicle); } }
    public ResourceDriverData OpponentDriver { get { return StickJsonData.Drivers.GetDataID<ResourceDriverData>(m_opponentDriver); } }
    public ResourceDriverData OpponentDriver_2 { get { return StickJsonData.Drivers.GetDataID<ResourceDriverData>(m_opponentDriver2); } }
    public ResourceDriverData OpponentDriver_3 { get { return StickJsonData.Drivers.GetDataID<ResourceDriverData>(m_opponentDriver3); } }
    /// <summary>The time to beat, in seconds.</summary>
    public float Times { get { return m_times; } }
    public float HeadStartDelay { get { return m_headStartDelay; } }
    public string Notification { get { return m_notification; } }
    public string BoxArrayReward { get { return m_boxArrayReward; } }
    public string SoftRewardArray { get { return m_softRewardArray; } }
    public string NutsArray { get { return m_nutsArray; } }
    public int XPReward { get { return m_xpReward; } }
    public string TileReward { get { return m_tileReward; } }
    public string SkinOddsReward { get { return m_skinOddsReward; } }
    public SimpleReplayDataPoint[] ReplayData1 { get { return m_replayData1; } }
    public SimpleReplayDataPoint[] ReplayData2 { get { return m_replayData2; } }

    /// <summary>The best placing the player has finished this sprint in; 0 if never finished.</summary>
    public int BestSprintResult { get { return StickPlayerPrefs.GetInt("BestSprintPlacing_" + m_sprintID); } }
    public bool IsUnlocked { get { return StickPlayerPrefs.GetInt("SprintUnlocked_" + m_sprintID) == 1; } }

    public int GetHardRewardAmount()
    {
        return m_hardReward;
    }
}
