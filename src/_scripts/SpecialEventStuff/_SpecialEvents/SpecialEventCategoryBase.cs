/*
 * Tracks one category of timed special race event on the meta map, keeping the active event, a
 * short history of recent event IDs and an availability window in StickPlayerPrefs keys built from
 * the category ID. LoadSpecialEventData must run first: it sets the category data every other
 * method reads, moves keys saved under an older per-format ID, restores saved state, then lets
 * CheckEventTimers line the saved window up with the clock. DetermineCurrentSpecialEvent picks a
 * new event that avoids recent history and needs won sprints in a connected city.
 * SetCurrentSpecialEvent stores and schedules it, directly or, for elimination races, once
 * opponent data reaches DataReceived. UpdateTimers moves the status from Waiting to Unlocked and,
 * when the window ends, ExpireCurrentEvent files the event into history, clears its keys and asks
 * the manager for a replacement.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class SpecialEventCategoryBase
{
    // Specific Event Stuff
    [Header("Special Event Details")]

    private RaceFormats _format;                            // determines the format on how you do these events
    /// <summary>
    /// Key prefix that saves used before the category-ID naming; MigrateSaveData fills it from the
    /// format and it keeps its last value between calls.
    /// </summary>
    string old_categoryID;
    private string _displayName;
    private ResourceSprintData _currentActiveSE;    // currently active SocialEvent for display on cityPanel
    private SpecialEventStatus _currentStatus;      // current status of this type of events
    /// <summary>
    /// DateTime.MinValue and DateTime.MaxValue are used as "no schedule yet" markers:
    /// CheckEventTimers and UpdateSchedule test for both before treating this as a real time.
    /// </summary>
    private System.DateTime _seAvailableTime;         // when the socialEvent will be made available
    public string availableTimeString;                  // Dev Use Only
    /// <summary>
    /// Always derived as the available time plus catData.ExpireTime minutes, so the two times are
    /// rewritten together.
    /// </summary>
    private System.DateTime _seExpiresTime;           // when the socialEvent will expire
    public string expiresTimeString;                    // Dev Use Only


    // Recorded Details
    private List<string> lastIDs = new List<string>(); // private list for storing the most recent sprints (to avoid repeats)         

    /// <summary>
    /// Assigned in LoadSpecialEventData; every method that builds a key or reads ExpireTime,
    /// LoopCount or prerequisites needs it set first.
    /// </summary>
    private ResourceSpecialEventCategoryData catData;  // Loaded data

    private SocialChallengeReceive _receiveData;             // received json data of other opponents({"success":true,"Opponent":{"totalTime":5.74},"RacerOne":{"totalTime":5.74},"RacerTwo":{"totalTime":5.81},"RacerThree":{"totalTime":5.99}}

    /// <summary>
    /// Set when an event is assigned and cleared to null by ExpireCurrentEvent; UpdateTimers reads
    /// it without a null check while an event is Waiting or Unlocked.
    /// </summary>
    private CityBaseTileHandler _cityRef;                        // City this event belongs to


    #region Pre Set Values


    public RaceFormats SEFormat
    {
        get
        {
            return _format;
        }

    }

    public string DisplayName
    {
        get
        {
            return _displayName;
        }

    }

    /// <summary>
    /// Hands out the live history list itself, so changes made by a caller change this category's
    /// history too.
    /// </summary>
    public List<string> LastIDs
    {
        get
        {
            return lastIDs;
        }

    }

    #endregion

    #region Current Event

    public ResourceSprintData CurrentActiveSE
    {
        get
        {
            return _currentActiveSE;
        }

    }

    public SpecialEventStatus CurrentStatus
    {
        get
        {
            return _currentStatus;
        }
    }

    public System.DateTime SeAvailableTime
    {
        get
        {
            return _seAvailableTime;
        }
    }

    public System.DateTime SeExpiresTime
    {
        get
        {
            return _seExpiresTime;
        }
    }

    public SocialChallengeReceive ReceiveData
    {
        get
        {
            return _receiveData;
        }

    }

    public CityBaseTileHandler CityRef // REFERENCE to city this spec event is in
    {
        get
        {
            return _cityRef;
        }

    }

    #endregion


    #region SETUP Events

    // LOAD & CHECK FUNCTIONS -------------------------

    public void LoadSpecialEventData(ResourceSpecialEventCategoryData categoryData)
    {
        // Defaults must come before migration, because MigrateSaveData picks the old key prefix
        // from the _format that SetDefaultValues sets.
        catData = categoryData;
        SetDefaultValues();

        MigrateSaveData();

        // Restores the history slot by slot; a missing slot is skipped, so later slots close up
        // the gap in the list.
        for (int i = 0; i < catData.LoopCount; i++)
        {
            string key = "LastIDs_" + catData.CategoryID + "_" + i.ToString();

            if (StickPlayerPrefs.HasKey(key))
                lastIDs.Add(StickPlayerPrefs.GetString(key));

        }

        string activeKey = "ActiveSpecialEvent_" + catData.CategoryID;
        if (StickPlayerPrefs.HasKey(activeKey))
        {
            string sprintID = StickPlayerPrefs.GetString(activeKey);

            // The saved ID alone is resolved against the JSON list that matches this format; an
            // unknown ID leaves the active event null.
            switch (_format)
            {
                case RaceFormats.Head_to_Head:
                    _currentActiveSE = StickJsonData.GetSpecialEvents(0).GetHead2Head(sprintID);

                    break;

                case RaceFormats.Elimination_Race:

                    _currentActiveSE = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(sprintID);

                    if (_currentActiveSE != null)
                    {
                        // "FalseData" is the marker for "no cached opponent data"; without a cache
                        // the opponents are fetched again rather than running the race without
                        // them.
                        string dataString = StickPlayerPrefs.GetString("social_event_data", "FalseData");
                        if (dataString != "FalseData")
                        {
                            _receiveData = JsonUtility.FromJson<SocialChallengeReceive>(dataString);
                        }
                        else
                        {
                            DoDataRequest();
                        }
                    }

                    break;

                case RaceFormats.Revenge_Race:

                    _currentActiveSE = StickJsonData.GetSpecialEvents(0).GetRevengeRace(sprintID);

                    // An empty history means no revenge race has finished yet, so the window is
                    // stamped as starting now and the read below picks up that time instead of an
                    // older one.
                    if (lastIDs.Count == 0)
                    {
                        StickPlayerPrefs.SetDate(catData.CategoryID + "AvailableTime", System.DateTime.Now);
                    }
                    break;

                case RaceFormats.Special_Event_4:

                    _currentActiveSE = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(sprintID);
                    break;
            }
        }

        // With no saved time the MinValue marker is read, which CheckEventTimers turns into "no
        // schedule".
        _seAvailableTime = StickPlayerPrefs.GetDate(catData.CategoryID + "AvailableTime", System.DateTime.MinValue);
        _seExpiresTime = SeAvailableTime.AddMinutes(categoryData.ExpireTime);
        // Handles overdue dates
        CheckEventTimers();
        // Dev Use Only
        availableTimeString = SeAvailableTime.ToString();
        expiresTimeString = SeExpiresTime.ToString();
    }

    /// <summary>
    /// Copies each old-format key to its new name and deletes the old one, covering the history
    /// slots, the active event, the available time and the failure count.
    /// </summary>
    private void MigrateSaveData() // moves old save data to new key naming convention
    {
        switch (_format)
        {
            case RaceFormats.Head_to_Head:
                old_categoryID = "H2H";
                break;
            case RaceFormats.Elimination_Race:
                old_categoryID = "ER";
                break;
            case RaceFormats.Revenge_Race:
                old_categoryID = "RR";
                break;
            case RaceFormats.Special_Event_4:
                old_categoryID = "se4";
                break;
        }

        // When both prefixes match, as with category "se4" and its old prefix "se4", nothing has
        // to move, and going on would delete every key just copied.
        if (old_categoryID == catData.CategoryID)
        {
            return;
        }

        for (int i = 0; i < catData.LoopCount; i++)
        {
            string oldKey = "LastIDs_" + old_categoryID + "_" + i.ToString();

            if (StickPlayerPrefs.HasKey(oldKey))
            {
                string key = "LastIDs_" + catData.CategoryID + "_" + i.ToString();
                StickPlayerPrefs.SetString(key, StickPlayerPrefs.GetString(oldKey));
                StickPlayerPrefs.DeleteKey(oldKey);
            }

        }
        string oldActiveKey = "ActiveSpecialEvent_" + old_categoryID;
        if (StickPlayerPrefs.HasKey(oldActiveKey))
        {
            string key = "ActiveSpecialEvent_" + catData.CategoryID;
            StickPlayerPrefs.SetString(key, StickPlayerPrefs.GetString(oldActiveKey));
            StickPlayerPrefs.DeleteKey(oldActiveKey);
        }
        string oldTimeAvailableKey = old_categoryID + "AvailableTime";

        if (StickPlayerPrefs.HasKey(oldTimeAvailableKey))
        {
            string key = catData.CategoryID + "AvailableTime";
            StickPlayerPrefs.SetDate(key, StickPlayerPrefs.GetDate(oldTimeAvailableKey));
            StickPlayerPrefs.DeleteKey(oldTimeAvailableKey);
        }

        string oldFailuresKey = "ActiveSEFailures_" + old_categoryID;
        if (StickPlayerPrefs.HasKey(oldFailuresKey))
        {
            string key = "ActiveSEFailures_" + catData.CategoryID;
            StickPlayerPrefs.SetString(key, StickPlayerPrefs.GetString(oldFailuresKey));
            StickPlayerPrefs.DeleteKey(oldFailuresKey);
        }

    }

    /// <summary>
    /// Also used by ExpireCurrentEvent to reset the status; an ID outside "se1" to "se4" leaves the
    /// format and display name as they were.
    /// </summary>
    private void SetDefaultValues() // Sets hardcoded default values
    {
        _currentActiveSE = null;
        _currentStatus = SpecialEventStatus.None;

        switch (catData.CategoryID)
        {
            case "se1":
                _format = RaceFormats.Head_to_Head;
                _displayName = "Ultimate Champion";
                break;

            case "se2":
                _format = RaceFormats.Elimination_Race;
                _displayName = "Global Head2Head";
                break;

            case "se3":
                _format = RaceFormats.Revenge_Race;
                _displayName = "Revenge Race";
                break;

            case "se4":
                _format = RaceFormats.Special_Event_4;
                _displayName = "Risky Run";
                break;
        }
    }

    /// <summary>
    /// Brings the saved window in line with the current clock: a missing schedule clears any active
    /// event, and a window that ended long ago is slid forward before the status is set.
    /// </summary>
    public void CheckEventTimers()
    {
        // Either marker means no real schedule, so both times become MaxValue, the status checks
        // below never unlock it, and a leftover active event is expired.
        if (SeAvailableTime == System.DateTime.MaxValue || SeAvailableTime == System.DateTime.MinValue)
        {
            _seAvailableTime = System.DateTime.MaxValue;
            _seExpiresTime = System.DateTime.MaxValue;

            if (_currentActiveSE != null)
            {
                ExpireCurrentEvent();
            }

            return;
        }

        // Negative when the window has already ended, with the size in minutes showing how long
        // ago.
        System.TimeSpan tsCompare = SeExpiresTime - System.DateTime.Now;

        if (tsCompare.TotalMinutes < 0) // If this event has expired, bump it back into place (Expected if old save)
        {
            // Only a window that ended more than one full length ago is moved; one that ended more
            // recently keeps its times and is expired below.
            if (tsCompare.TotalMinutes < -catData.ExpireTime) // Has it been more than the event time?
            {
                // C# % keeps the sign of the left side, so f is zero or negative. With ExpireTime
                // 60 and an end 150 minutes ago, f = -150 % 60 = -30, so the end moves to 30
                // minutes ago and the start to 90 minutes ago.
                float f = (float)tsCompare.TotalMinutes % catData.ExpireTime; // normalise the time to fit back in
                _seExpiresTime = System.DateTime.Now.AddMinutes(f);
                _seAvailableTime = SeExpiresTime.AddMinutes(-catData.ExpireTime);
            }
        }


        // Past the start time the event is playable and its shard reward is rolled; if the end has
        // also passed, as it still does after the shift above, it is expired at once.
        if (SeAvailableTime <= System.DateTime.Now)
        {
            _currentStatus = SpecialEventStatus.Unlocked;
            SetupSkinShardReward();
            if (SeExpiresTime <= System.DateTime.Now)
            {
                ExpireCurrentEvent();
            }
        }
        else
        {
            _currentStatus = SpecialEventStatus.Waiting;
        }
    }

    // GENERATION -------------------------
    public void DetermineCurrentSpecialEvent(string[] cityIDsToIgnore) // Determines next Special Event to use
    {
        // Nothing is picked until the category's first-time unlock rule passes, which
        // CanDoThisSpecialEventCategory checks.
        if (CanDoThisSpecialEventCategory())
        {
            // ----------- Setup pool of SpecialEventsToPickFrom as list
            List<ResourceSprintData> specialEventsForCategory = new List<ResourceSprintData>();
            // Holds only the candidates that pass every filter below; the random pick draws from
            // it.
            List<ResourceSprintData> specialEventToChallengeFrom = new List<ResourceSprintData>();

            switch (_format)
            {
                case RaceFormats.Head_to_Head:
                    for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetHead2HeadCount; i++)
                    {
                        specialEventsForCategory.Add(StickJsonData.GetSpecialEvents(0).GetHead2Head(i));
                    }
                    break;

                case RaceFormats.Elimination_Race:
                    for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetSocialChallengeCount; i++)
                    {
                        specialEventsForCategory.Add(StickJsonData.GetSpecialEvents(0).GetSocialChallenge(i));
                    }
                    break;

                case RaceFormats.Revenge_Race:
                    for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetRevengeRaceCount; i++)
                    {
                        specialEventsForCategory.Add(StickJsonData.GetSpecialEvents(0).GetRevengeRace(i));
                    }
                    break;

                case RaceFormats.Special_Event_4:
                    for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetChallengeTrackCount; i++)
                    {
                        specialEventsForCategory.Add(StickJsonData.GetSpecialEvents(0).GetChallengeTrack(i));
                    }
                    break;
            }

            //--------------Check list of SpecialEventsToPickFrom to see which ones are available
            for (int i = 0; i < specialEventsForCategory.Count; i++)
            {
                // Skip Previous SE History
                if (lastIDs.Count > 0 && lastIDs.Exists(x => x == specialEventsForCategory[i].SprintEventID))
                {
                    // Events still in recent history are skipped so the same event does not come
                    // round again within LoopCount turns.
                    continue;
                }

                // Check cities to ignore (Head-2-Head x2 per day)
                bool ignore = false;
                for (int ignores = 0; ignores < cityIDsToIgnore.Length; ignores++)
                {
                    if (specialEventsForCategory[i].CityID == cityIDsToIgnore[ignores])
                    {
                        ignore = true;
                        break;
                    }
                }

                if (ignore)
                {
                    continue;
                }

                // A head-to-head race needs the player's saved ghost for that track, so tracks
                // without one are left out.
                if (_format == RaceFormats.Head_to_Head)
                {
                    if (!StickPlayerPrefs.HasKey("pb_GhostData_" + specialEventsForCategory[i].TrackID))
                    {
                        continue;
                    }
                }

                // A city must exist, be connected to the main base and have no other special event
                // running to host this one.
                CityBaseTileHandler cityRef = MetaMapManager.Instance.metaTileBuilder.GetCityWithID(specialEventsForCategory[i].CityID);

                // Check cities are unlocked & current city is available for active special event
                if (cityRef != null && cityRef.isConnectedToMainBase && cityRef.activeSpecialEvent == null)
                {
                    // Quick Ignores if we meet a certain previous level required for challenge eg; a pro level challenge
                    if (specialEventsForCategory[i].Level > 0)
                    {
                        // An event tagged with a level needs that level's sprint won (best result
                        // 1) in its city; RacingLevel values other than these three pass without a
                        // check.
                        if (specialEventsForCategory[i].Level == RacingLevel.Rookie && (cityRef.rookieSprint.BestSprintResult != 1))
                        {
                            continue;
                        }
                        else if (specialEventsForCategory[i].Level == RacingLevel.Pro && (cityRef.proSprint.BestSprintResult != 1))
                        {
                            continue;
                        }
                        else if (specialEventsForCategory[i].Level == RacingLevel.Elite && (cityRef.eliteSprint.BestSprintResult != 1))
                        {
                            continue;
                        }
                    }

                    // has player obtained the right amount of the right level races

                    switch (catData.PreReq_Level)
                    {
                        // The category's own prerequisite level must also be won in the city; a
                        // PreReq_Level other than these three adds no candidates at all.
                        case RacingLevel.Rookie:
                            if ((cityRef.rookieSprint.BestSprintResult == 1))
                            {
                                specialEventToChallengeFrom.Add(specialEventsForCategory[i]);
                            }

                            break;

                        case RacingLevel.Pro:
                            if (cityRef.proSprint.BestSprintResult == 1)
                            {
                                specialEventToChallengeFrom.Add(specialEventsForCategory[i]);
                            }

                            break;

                        case RacingLevel.Elite:
                            if (cityRef.eliteSprint.BestSprintResult == 1)
                            {
                                specialEventToChallengeFrom.Add(specialEventsForCategory[i]);
                            }
                            break;
                    }

                }
            }

            //----------------Select whether to pick from available events or re-select the oldest one to try & avoid a stalemate of not having anymore events

            // If we dont have enough options below the required loop amount, select the oldest
            if (specialEventToChallengeFrom.Count == 0 && lastIDs.Count > 0)
            {
                // Index 0 is the oldest entry, so the first history event that passes the same
                // city, ghost and prerequisite checks (but not the level tag check) is re-used.
                for (int i = 0; i < lastIDs.Count; i++) // loop forwards to get the oldest recent
                {
                    ResourceSprintData ogSprint = specialEventsForCategory.Find(x => x.SprintEventID == lastIDs[i]);

                    if (ogSprint == null)
                    {
                        continue;
                    }

                    // Check cities to ignore (Head-2-Head x2 per day)
                    bool ignoreOG = false;
                    for (int ignores = 0; ignores < cityIDsToIgnore.Length; ignores++)
                    {
                        if (ogSprint.CityID == cityIDsToIgnore[ignores])
                        {
                            ignoreOG = true;
                            break;
                        }
                    }

                    if (ignoreOG)
                    {
                        continue;
                    }

                    if (_format == RaceFormats.Head_to_Head)
                    {
                        if (!StickPlayerPrefs.HasKey("pb_GhostData_" + ogSprint.TrackID))
                        {
                            continue;
                        }
                    }

                    CityBaseTileHandler cityRef = MetaMapManager.Instance.metaTileBuilder.GetCityWithID(ogSprint.CityID);
                    if (cityRef != null && cityRef.isConnectedToMainBase && cityRef.activeSpecialEvent == null)
                    {
                        switch (catData.PreReq_Level)
                        {
                            case RacingLevel.Rookie:
                                if (cityRef.rookieSprint.BestSprintResult == 1)
                                {
                                    SetCurrentSpecialEvent(ogSprint, cityRef);
                                }

                                break;

                            case RacingLevel.Pro:
                                if (cityRef.proSprint.BestSprintResult == 1)
                                {
                                    SetCurrentSpecialEvent(ogSprint, cityRef);
                                }
                                break;

                            case RacingLevel.Elite:
                                if (cityRef.eliteSprint.BestSprintResult == 1)
                                {
                                    SetCurrentSpecialEvent(ogSprint, cityRef);
                                }
                                break;
                        }

                        // Stops at the first event that SetCurrentSpecialEvent accepted; otherwise
                        // the search goes on to the next older ID.
                        if (_currentActiveSE != null)
                        {
                            break;
                        }
                    }
                }
            }
            else if (specialEventToChallengeFrom.Count > 0)
            {
                // Unity's integer Random.Range leaves out the upper bound, so the index is always
                // a valid candidate.
                int sprintPoolID = Random.Range(0, specialEventToChallengeFrom.Count);
                if (_format == RaceFormats.Revenge_Race && lastIDs.Count == 0)
                {
                    // A category's very first revenge race always uses the first candidate in JSON
                    // order, not a random one.
                    sprintPoolID = 0;
                }

                CityBaseTileHandler cityRef = MetaMapManager.Instance.metaTileBuilder.GetCityWithID(specialEventToChallengeFrom[sprintPoolID].CityID);
                SetCurrentSpecialEvent(specialEventToChallengeFrom[sprintPoolID], cityRef);

            }

        }
    }

    /// <summary>
    /// True once any history exists; before that, at least PreReq_Count cities must have won their
    /// sprint at PreReq_Level. With PreReq_Count 2 and one such city it stays false, and a
    /// PreReq_Count of zero or less is met with no wins at all.
    /// </summary>
    private bool CanDoThisSpecialEventCategory() // Should we be creating a 'SpecialEventType'
    {
        bool canTry = false;
        // event has been done once before & should continue as normal
        if (lastIDs.Count > 0)
        {
            canTry = true;
        }
        else
        {
            // Count cities that have won a sprint at the required level
            int count = 0;

            for (int c = 0; c < MetaMapManager.Instance.metaTileBuilder.allCitySpawns.Length; c++)
            {
                switch (catData.PreReq_Level)
                {
                    case RacingLevel.Rookie:
                        if (MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].rookieSprint != null && MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].rookieSprint.BestSprintResult == 1)
                        {
                            count++;
                        }
                        break;

                    case RacingLevel.Pro:
                        if (MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].proSprint != null && MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].proSprint.BestSprintResult == 1)
                        {
                            count++;
                        }
                        break;

                    case RacingLevel.Elite:
                        if (MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].eliteSprint != null && MetaMapManager.Instance.metaTileBuilder.allCitySpawns[c].eliteSprint.BestSprintResult == 1)
                        {
                            count++;
                        }
                        break;
                }
            }

            if (count >= catData.PreReq_Count)
            {
                canTry = true;
            }
        }

        return canTry;
    }
    #endregion

    #region Map View



    /// <summary>
    /// Looks the hosting city up again by the active event's city ID so CityRef points at the
    /// current map's city object.
    /// </summary>
    public void MapUpdateEvent()
    {
        if (CurrentActiveSE != null)
        {
            _cityRef = MetaMapManager.Instance.metaTileBuilder.GetCityWithID(CurrentActiveSE.CityID);
        }
    }

    #endregion

    #region Sprint Stuff

    /// <summary>
    /// Makes the event active and saves it; connectedCity must be non-null, since its event data is
    /// refreshed at the end.
    /// </summary>
    public void SetCurrentSpecialEvent(ResourceSprintData sprintData, CityBaseTileHandler connectedCity)
    {
        _currentActiveSE = sprintData;
        _cityRef = connectedCity;
        // Store Values
        string key = "ActiveSpecialEvent_" + catData.CategoryID;
        StickPlayerPrefs.SetString(key, _currentActiveSE.SprintEventID);

        // Takes the chosen ID out of history so a re-used old event is not in the list twice; it
        // is added back when it expires.
        lastIDs.RemoveAll(x => x == _currentActiveSE.SprintEventID);// Fix to remove this current ID if it exists in last lastIDs.
        // Store Last Ids list
        for (int i = 0; i < lastIDs.Count; i++)
        {
            string lastKey = "LastIDs_" + catData.CategoryID + "_" + i;
            StickPlayerPrefs.SetString(lastKey, lastIDs[i]);
        }
        // The list can shrink by one above, so the slot one past the new end is deleted. Picking b
        // from [a, b, c] writes slot 0 = a and slot 1 = c, then deletes slot 2.
        StickPlayerPrefs.DeleteKey("LastIDs_" + catData.CategoryID + "_" + lastIDs.Count);
        if (_format == RaceFormats.Elimination_Race)
        {
            // Elimination races wait for opponent data; their window is scheduled in DataReceived,
            // and the others are scheduled here straight away.
            DoDataRequest();
        }
        else
        {
            UpdateSchedule();
        }

        connectedCity.GetEventData();
    }

    /// <summary>
    /// Needs an active event, since its sprint and city IDs go into the analytics record; the event
    /// is then expired like a timed-out one.
    /// </summary>
    public void CompleteEvent(SpecialEventCompletionMethod completeMethod)
    {
        AnalyticsManager anMan = AnalyticsManager.Instance;

        string eventName = "Special_Event_Ended";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("SprintID", _currentActiveSE.SprintEventID);
        parameters.Add("CityID", _currentActiveSE.CityID);
        parameters.Add("EventType", _displayName);
        parameters.Add("EventResult", completeMethod.ToString());

        anMan.LogEventWithParameters(eventName, parameters, true);

        ExpireCurrentEvent();
    }

    /// <summary>
    /// Files the active event into history, removes its saved keys, resets in-memory state and
    /// refreshes the hosting city and its UI. The available and expiry times are kept so
    /// UpdateSchedule can start the next window where this one ended.
    /// </summary>
    public void ExpireCurrentEvent() // this is called cause its been failed or ended
    {
        // Update Last Ids list and store (Remove the oldest, and add the new one at the end)
        if (lastIDs.Count >= catData.LoopCount && _currentActiveSE != null)
        {
            // History is first in, first out at LoopCount entries: with LoopCount 3 and [a, b, c],
            // expiring d gives [b, c, d].
            lastIDs.RemoveAt(0);
        }

        if (_currentActiveSE != null)
        {
            lastIDs.Add(_currentActiveSE.SprintEventID);
        }

        for (int i = 0; i < lastIDs.Count; i++)
        {
            string key = "LastIDs_" + catData.CategoryID + "_" + i;
            StickPlayerPrefs.SetString(key, lastIDs[i]);
        }

        // Delete Active Key to show no current event
        StickPlayerPrefs.DeleteKey("ActiveSpecialEvent_" + catData.CategoryID);
        StickPlayerPrefs.DeleteKey(catData.CategoryID + "StartedTime");
        // The shard flag is keyed by the format name, so clearing it lets SetupSkinShardReward
        // roll a new reward for the next event of this format.
        StickPlayerPrefs.SetBool(_format + "HasShard", false);
        StickPlayerPrefs.DeleteKey("ActiveSEFailures_" + catData.CategoryID);

        if (_format == RaceFormats.Elimination_Race)
        {
            // Putting back the "no data" marker makes the next load fetch fresh opponents instead
            // of reusing this event's times.
            StickPlayerPrefs.SetString("social_event_data", "FalseData");
        }

        _currentActiveSE = null;
        // Puts the status back to None and the format and display name back to their values for
        // this category ID.
        SetDefaultValues();

        if (CityRef != null)
        {
            CityRef.activeSpecialEvent = null;
            // update social panel
            if (MetaMapManager.Instance != null)
            {
                MetaMapManager.Instance.mapUIMan.cityUIPanel.DeactivateSpecialEventInCity(_format);
            }

            CityRef.GetEventData();
            // Cleared after the city has been told, because GetEventData above runs while the city
            // still holds the reference.
            _cityRef = null;
        }

        StickPlayerPrefs.Save();
        
        _currentStatus = SpecialEventStatus.None;
    }
    #endregion

    /// <summary>
    /// Chains windows back to back: with a real schedule the new window starts where the last one
    /// ended. A window that ended 10 minutes ago therefore opens the new one 10 minutes in the
    /// past, with ExpireTime 60 leaving 50 minutes to play.
    /// </summary>
    private void UpdateSchedule()
    {
        if (SeAvailableTime != System.DateTime.MinValue && SeAvailableTime != System.DateTime.MaxValue)
        {
            _seAvailableTime = SeExpiresTime;
        }
        else
        {
            // With no schedule yet the first window starts now, and onboarding is told a special
            // event has been activated.
            _seAvailableTime = System.DateTime.Now;

            if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            {
                SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckStepToProgressOBSection(OBSectionCheckActions_Map.SE_Activated);
            }
        }

        _seExpiresTime = SeAvailableTime.AddMinutes(catData.ExpireTime);

        StickPlayerPrefs.SetDate(catData.CategoryID + "AvailableTime", SeAvailableTime);
        StickPlayerPrefs.Save();

        // Do we need to sea SeAvailableTimer
        if (SeAvailableTime <= System.DateTime.Now)
        {
            _currentStatus = SpecialEventStatus.Unlocked;
            SetupSkinShardReward();
        }
        else
        {
            _currentStatus = SpecialEventStatus.Waiting;
        }

        // Dev Use Only
        availableTimeString = SeAvailableTime.ToString();
        expiresTimeString = SeExpiresTime.ToString();
    }

    public void SetTimersToNow() // for fast tracking
    {
        // Cuts the current time down to the whole second so the saved start carries no
        // milliseconds.
        _seAvailableTime = System.DateTime.Now.AddMilliseconds(-System.DateTime.Now.Millisecond);
        _seExpiresTime = SeAvailableTime.AddMinutes(catData.ExpireTime);
        StickPlayerPrefs.SetDate(catData.CategoryID + "AvailableTime", SeAvailableTime);
        _currentStatus = SpecialEventStatus.Unlocked;
    }

    public void FastTrackCurrentEvent()
    {
        SetTimersToNow();
        SetupSkinShardReward();
    }

    /// <summary>
    /// A rewarded video can skip the wait only while Waiting and within TimePerAd minutes of the
    /// start. With TimePerAd 30 and a start 20 minutes away it is allowed if a video for this
    /// format's placement key can be shown.
    /// </summary>
    public bool CanFastTrackWithAd()
    {
        string raceKey = "fast_track_special_event_1";
        switch (_format)
        {
            case RaceFormats.Head_to_Head:
                raceKey = "fast_track_special_event_1";
                break;

            case RaceFormats.Elimination_Race:
                raceKey = "fast_track_special_event_2";
                break;

            case RaceFormats.Revenge_Race:
                raceKey = "fast_track_special_event_3";
                break;

            case RaceFormats.Special_Event_4:
                raceKey = "fast_track_special_event_4";
                break;
        }

        if (CurrentStatus == SpecialEventStatus.Waiting)
        {
            if (System.DateTime.Now >= SeAvailableTime.AddMinutes(-catData.TimePerAd)) // ad available
            {
                if (SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo(raceKey))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Polled to move the status forward: Waiting becomes Unlocked at the start time, and Unlocked
    /// ends the event at the expiry time.
    /// </summary>
    public void UpdateTimers()
    {
        switch (CurrentStatus)
        {
            case SpecialEventStatus.Waiting:
                if (SeAvailableTime <= System.DateTime.Now)
                {
                    _currentStatus = SpecialEventStatus.Unlocked;

                    if (MetaMapManager.Instance != null)
                    {
                        CityRef.GetEventData(); // toggle white windiscs flag to true
                        MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(_format);
                    }
                }
                break;

            case SpecialEventStatus.Unlocked:
                if (SeExpiresTime <= System.DateTime.Now)
                {
                    // The city ID is read first because ExpireCurrentEvent clears CityRef, and the
                    // manager needs it to choose the next events.
                    string cityID = CityRef.cityBaseID;
                    ExpireCurrentEvent();
                    SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents(cityID); // will cause issues if this hasmt been setup before
                }
                break;


        }
    }

    #region Social Challenge

    /// <summary>
    /// Passes the active event to the special events manager to fetch opponent times; DataReceived
    /// is the method here that accepts a response string.
    /// </summary>
    private void DoDataRequest() // request other opponents data
    {
        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.SocialChallengeRequest(_currentActiveSE);
    }

    /// <summary>
    /// An "error" or empty response, or one JsonUtility rejects, marks the cache as empty and drops
    /// the active event in memory only, since its saved key stays in place.
    /// </summary>
    public void DataReceived(string receivedDataString)
    {
        if (receivedDataString == "error" || string.IsNullOrEmpty(receivedDataString))
        {
            StickPlayerPrefs.SetString("social_event_data", "FalseData");
            StickPlayerPrefs.Save();
            _currentActiveSE = null;
        }
        else
        {
            try
            {
                _receiveData = JsonUtility.FromJson<SocialChallengeReceive>(receivedDataString);
            }
            catch (System.ArgumentException)
            {
                _receiveData = null;

                StickPlayerPrefs.SetString("social_event_data", "FalseData");
                StickPlayerPrefs.Save();
                _currentActiveSE = null;
            }

            // A parsed result is cached raw for the next load, and the window is scheduled now,
            // the step SetCurrentSpecialEvent held back for elimination races.
            if (_receiveData != null)
            {
                StickPlayerPrefs.SetString("social_event_data", receivedDataString);
                StickPlayerPrefs.Save();
                UpdateSchedule();

                // MetaMapManager may not be active so leave this check in
                if (MetaMapManager.Instance != null)
                {
                    MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();

                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.SetupOffScreenIndicators();

                    if (MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeInHierarchy)
                    {
                        MetaMapManager.Instance.mapUIMan.helperPanel.CheckHelperForActivatedScreen("map");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls the skin shard reward once per active event: the per-format flag blocks a second roll
    /// until ExpireCurrentEvent clears it, and events with no odds entry roll nothing.
    /// </summary>
    private void SetupSkinShardReward()
    {
        if (CurrentActiveSE != null)
        {
            if (!StickPlayerPrefs.GetBool(_format + "HasShard"))
            {
                if (!string.IsNullOrEmpty(CurrentActiveSE.SkinOddsReward))
                {
                    ResourceSkinOddsData odd = SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.GachaPartItemForSkinOdds(CurrentActiveSE.SkinOddsReward);					
                    // The chosen reward ID is saved under the event's own RaceFormat, while the
                    // flag on the next line is keyed by this category's format.
                    StickPlayerPrefs.SetString(_currentActiveSE.RaceFormat+"SkinShardOdds", odd.RewardID);
                    StickPlayerPrefs.SetBool(_format + "HasShard", true);
                }
            }
        }
    }

    #endregion

}
