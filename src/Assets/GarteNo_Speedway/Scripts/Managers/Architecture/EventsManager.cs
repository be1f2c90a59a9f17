using System;
using UnityEngine;

/// <summary>
/// Keeps the sprint or special event the player is racing, passed between the map and the race:
/// the active sprint's data, its settings for the race, its completion and its rewards.
/// </summary>
public class EventsManager : MonoBehaviour
{
    public NewSpecialEventsManager specialEventsMan;

    [Header("Race settings")]
    public float currentLaneMoveAmount = 1.5f;

    [NonSerialized]
    public ResourceSprintData activeSprintData;
    [NonSerialized]
    public int currentSprintID;
    [NonSerialized]
    public int currentTrackID;
    [NonSerialized]
    public string currentSpecialEventID = string.Empty;
    [NonSerialized]
    public int currentActiveSprintResult;
    [NonSerialized]
    public VehicleType vType;
    [NonSerialized]
    public string vehicleTypeStr = string.Empty;
    [NonSerialized]
    public GameStartLane startLane;
    [NonSerialized]
    public GhostData m_h2hPBGhost;

    [NonSerialized]
    public bool sprintExited;
    [NonSerialized]
    public bool doHeadStart;
    [NonSerialized]
    public bool doDoubleRewards;
    [NonSerialized]
    public bool sprintInRepeatPlay;

    private void Start()
    {
        SpeedwayGameManager.Instance.LocalNotificationManager.ApplicationPausing += specialEventsMan.SetupSpecialEventNotification;
        SpeedwayGameManager.Instance.LocalNotificationManager.ApplicationQuitting += specialEventsMan.SetupSpecialEventNotification;
    }

    public void SetupEventsManager()
    {
        specialEventsMan.SetupSpecialEventsManager();
    }

    public void SetupCurrentSprint(int sprintID)
    {
        currentSpecialEventID = string.Empty;
        SetupActiveSprint(GetResourceSprintID(sprintID));
    }

    public void SetupCurrentSpecialEvent(string eventID)
    {
        currentSpecialEventID = eventID;

        // the category's own data of its running event, so that completing it finds it
        ResourceSprintData eventData = specialEventsMan.GetSpecialEventForID(eventID);
        SpecialEventCategoryBase category = specialEventsMan.GetSpecialEventCategoryForFormat(eventData.RaceFormat);
        if (category != null && category.CurrentActiveSE != null && category.CurrentActiveSE.SprintEventID == eventID)
        {
            eventData = category.CurrentActiveSE;
        }

        SetupActiveSprint(eventData);

        if (eventData.RaceFormat == RaceFormats.Elimination_Race && category != null && category.ReceiveData != null)
        {
            SetupOpponentGhost(category.ReceiveData.ghostData);
        }

        SpeedwayGameManager.Instance.rewardsMan.HasShard = StickPlayerPrefs.GetBool(eventData.RaceFormat + "HasShard");
    }

    void SetupActiveSprint(ResourceSprintData sprintData)
    {
        activeSprintData = sprintData;
        currentSprintID = sprintData.SprintID;
        currentTrackID = sprintData.TrackID;
        currentActiveSprintResult = 0;
        sprintInRepeatPlay = sprintData.BestSprintResult == 1;

        vType = sprintData.Vehicle;
        switch (vType)
        {
            case VehicleType.Sprint_Car:
                vehicleTypeStr = "sprintCar";
                break;
            case VehicleType.Sprint_Racer:
                vehicleTypeStr = "sprintRacer";
                break;
            case VehicleType.Sprint_Truck:
                vehicleTypeStr = "sprintTruck";
                break;
            case VehicleType.RC_Car:
                vehicleTypeStr = "rcCar";
                break;
        }

        // the time to beat: a sprint's opponent finishes in the sprint's time, a head to head event's opponent is
        // the player's own best run of the track
        m_h2hPBGhost = null;
        startLane = GameStartLane.Left;
        if (!sprintData.IsSpecialEvent)
        {
            m_h2hPBGhost = new GhostData();
            m_h2hPBGhost.uniqueTrackId = sprintData.TrackID;
            m_h2hPBGhost.finishTime = sprintData.Times;
        }
        else if (sprintData.RaceFormat == RaceFormats.Head_to_Head)
        {
            string ghostJson = StickPlayerPrefs.GetString("pb_GhostData_" + sprintData.TrackID, string.Empty);
            if (ghostJson != string.Empty)
            {
                SetupOpponentGhost(JsonUtility.FromJson<GhostData>(ghostJson));
            }
        }
    }

    // the ghost drives the lane it was recorded in, the player the other one
    void SetupOpponentGhost(GhostData ghost)
    {
        m_h2hPBGhost = ghost;
        startLane = ghost.startLane == GameStartLane.Left ? GameStartLane.Right : GameStartLane.Left;
    }

    public ResourceSprintData GetResourceSprintID(int sprintID)
    {
        ResourceSprintData data = StickJsonData.Sprints.GetDataID<ResourceSprintData>(sprintID);
        if (data == null)
        {
            ResourceSpecialEventType specialEvents = StickJsonData.GetSpecialEvents(0);
            data = FindSprint(specialEvents.GetHead2HeadCount, specialEvents.GetHead2Head, sprintID)
                ?? FindSprint(specialEvents.GetSocialChallengeCount, specialEvents.GetSocialChallenge, sprintID)
                ?? FindSprint(specialEvents.GetRevengeRaceCount, specialEvents.GetRevengeRace, sprintID)
                ?? FindSprint(specialEvents.GetChallengeTrackCount, specialEvents.GetChallengeTrack, sprintID);
        }
        return data;
    }

    static ResourceSprintData FindSprint(int count, Func<int, ResourceSprintData> getData, int sprintID)
    {
        for (int i = 0; i < count; i++)
        {
            if (getData(i).SprintID == sprintID)
            {
                return getData(i);
            }
        }
        return null;
    }

    public ResourceSprintData GetSprintForCity(string cityID, RacingLevel level)
    {
        return StickJsonData.Sprints.GetData<ResourceSprintData>((ResourceSprintData x) => x.CityID == cityID && x.Level == level);
    }

    public ResourceSprintData GetSprintTrackID(int trackID)
    {
        return StickJsonData.Sprints.GetData<ResourceSprintData>((ResourceSprintData x) => x.TrackID == trackID);
    }

    /// <summary>
    /// The active sprint has been won: its stats, the next level of its city, or the end of its special event.
    /// </summary>
    public void SprintComplete()
    {
        if (activeSprintData.IsSpecialEvent)
        {
            switch (activeSprintData.RaceFormat)
            {
                case RaceFormats.Head_to_Head:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent1_Complete, 1, VehicleType.None, 0);
                    break;
                case RaceFormats.Elimination_Race:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent2_Complete, 1, VehicleType.None, 0);
                    break;
                case RaceFormats.Revenge_Race:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent3_Complete, 1, VehicleType.None, 0);
                    break;
                case RaceFormats.Special_Event_4:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent4_Complete, 1, VehicleType.None, 0);
                    break;
            }

            specialEventsMan.CompleteSpecialEvent(activeSprintData, SpecialEventCompletionMethod.Stick_Challenge);
        }
        else
        {
            switch (activeSprintData.Level)
            {
                case RacingLevel.Rookie:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Rookie_Complete, 1, vType, activeSprintData.SprintID);
                    break;
                case RacingLevel.Pro:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Pro_Complete, 1, vType, activeSprintData.SprintID);
                    break;
                case RacingLevel.Elite:
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Elite_Complete, 1, vType, activeSprintData.SprintID);
                    break;
            }

            ResourceSprintData nextSprint = GetSprintForCity(activeSprintData.CityID, activeSprintData.Level + 1);
            if (nextSprint != null && !nextSprint.IsUnlocked)
            {
                SpeedwayGameManager.Instance.progressMan.UnlockSprint(nextSprint.SprintID);
            }
        }
    }

    /// <summary>
    /// Gives the rewards of the active sprint: a box from its box array, hard currency, soft currency and nuts by
    /// the player's level, experience, its tile and its skin parts.
    /// </summary>
    public void AddRewardsForActiveEvent()
    {
        RewardManager rewardsMan = SpeedwayGameManager.Instance.rewardsMan;
        SprintPlayerProfile profile = SpeedwayGameManager.Instance.sprintPlayerProfile;
        string sprintID = activeSprintData.SprintID.ToString();

        if (!string.IsNullOrEmpty(activeSprintData.BoxArrayReward))
        {
            rewardsMan.AddReward_BoxSlot(activeSprintData.BoxArrayReward);
        }

        if (activeSprintData.GetHardRewardAmount() > 0)
        {
            rewardsMan.AddReward(RewardType.Hard_Currency, activeSprintData.GetHardRewardAmount(), "Sprint", sprintID);
        }

        if (!string.IsNullOrEmpty(activeSprintData.SoftRewardArray))
        {
            rewardsMan.AddReward(RewardType.Soft_Currency, profile.GetSoftRewardForArrayID(activeSprintData.SoftRewardArray), "Sprint", sprintID);
        }

        if (!string.IsNullOrEmpty(activeSprintData.NutsArray))
        {
            int nutsAmount = profile.GetNutsRewardForArrayID(activeSprintData.NutsArray);
            if (doDoubleRewards)
            {
                nutsAmount *= 2;
            }
            rewardsMan.AddReward(RewardType.Nuts, nutsAmount, "Sprint", sprintID);
        }

        if (activeSprintData.XPReward > 0)
        {
            rewardsMan.AddReward(RewardType.ExperiencePoints, activeSprintData.XPReward, "Sprint", sprintID);
        }

        if (!string.IsNullOrEmpty(activeSprintData.TileReward))
        {
            SpeedwayGameManager.Instance.roadTileMan.AddNewTile(activeSprintData.TileReward);
        }

        if (activeSprintData.IsSpecialEvent)
        {
            if (rewardsMan.HasShard)
            {
                ResourceSkinOddsData shardOdds = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(StickPlayerPrefs.GetString(activeSprintData.RaceFormat + "SkinShardOdds"));
                rewardsMan.AddSkinPart(shardOdds.SkinID, shardOdds.Amount);
            }
        }
        else if (!string.IsNullOrEmpty(activeSprintData.SkinOddsReward))
        {
            ResourceSkinOddsData partOdds = SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.GachaPartItemForSkinOdds(activeSprintData.SkinOddsReward);
            rewardsMan.AddSkinPart(partOdds.SkinID, partOdds.Amount);
        }
    }

    /// <summary>
    /// Forgets the sprint that was passed between the map and the race.
    /// </summary>
    public void ClearPassedData()
    {
        activeSprintData = null;
        currentSprintID = 0;
        currentTrackID = 0;
        currentSpecialEventID = string.Empty;
        currentActiveSprintResult = 0;
        m_h2hPBGhost = null;
        sprintExited = false;
        doHeadStart = false;
        doDoubleRewards = false;
        sprintInRepeatPlay = false;
        SpeedwayGameManager.Instance.rewardsMan.HasShard = false;
    }

    /// <summary>
    /// Back on the map: a head start bought for the race is used up.
    /// </summary>
    public void PassDataFromGameToMap()
    {
        doHeadStart = false;
    }

    /// <summary>
    /// Into the race: the sprint or special event chosen on the map becomes the active one.
    /// </summary>
    public void PassDataFromMapToGame()
    {
        switch (SpeedwayGameManager.Instance.sceneMan.currentGameMode)
        {
            case SprintGameMode.Special_Event:
                SetupCurrentSpecialEvent(currentSpecialEventID);
                break;
            case SprintGameMode.PVP:
                SetupActiveSprint(GetSprintTrackID(currentTrackID));
                break;
            default:
                SetupCurrentSprint(currentSprintID);
                break;
        }
    }
}
