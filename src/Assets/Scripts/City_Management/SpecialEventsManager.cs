/*
 * Keeps four timed special-event slots on the city map: head to head, elimination race, revenge
 * race and a fourth category. Each slot is a SpecialEventCategory holding its active sprint, its
 * city tile, its available and expiry times, and a list of past event IDs. LoadSpecialEventData
 * restores the slots from save data and expires stale ones. DetermineActiveSpecialEvents fills
 * empty slots with eligible cities, keeping the slots on different cities, and Update then unlocks
 * or re-picks slots as the clock passes their times. The elimination slot also needs a server
 * reply, which SocialChallengeData fetches and caches; until it arrives the slot is marked
 * pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Every method uses the four category fields without null checks, so all four must be assigned in
/// the inspector. The MetaMapManager.Instance and SpeedwayGameManager.Instance singletons must also
/// exist. Map UI calls are mostly guarded by a MetaMapManager null check, but the
/// SpeedwayGameManager calls are not.
/// </summary>
public class SpecialEventsManager : MonoBehaviour {
	
    /// <summary>
    /// LoadSpecialEventData passes each category's own categoryFormat to CompleteSpecialEvent. That
    /// format must match the slot the category is assigned to, because CompleteSpecialEvent chooses
    /// the category by format and not by reference.
    /// </summary>
    [Header("Head to head")]
    public SpecialEventCategory headToHeadCategory;
    [Header("Elim Race")]
    public SpecialEventCategory elimRaceCategory;
    [Header("Revenge Race")]
    public SpecialEventCategory revengeRaceCategory;
    [Header("Special Event 4")]
    public SpecialEventCategory specialEvent4Category;

    /// <summary>
    /// Set by AttemptSpeedUpAtCity before the rewarded video is requested. SpecialEventSpedUp reads
    /// it and sets it back to null, so each speed-up needs its own AttemptSpeedUpAtCity call first.
    /// </summary>
    private CityInfoUI currentCityUI;

    /// <summary>
    /// Gates all per-frame work in Update. It is cleared at the start of loading and selection so
    /// Update does not act on slots that are only half set up. Only the end of
    /// DetermineActiveSpecialEvents sets it to true.
    /// </summary>
    private bool loadingComplete = false;

    /// <summary>
    /// Restores each slot from save data in a fixed order: head to head, elimination, revenge,
    /// fourth. Each restored sprint whose expiry has passed is completed as Expired. This method
    /// does not set loadingComplete back to true, so Update stays idle until
    /// DetermineActiveSpecialEvents has run.
    /// </summary>
    public void LoadSpecialEventData()
    {
		// Each slot's active sprint is cleared before its LoadAllSaveData call. This way the null
		// checks after each load reflect only what that load restored.
		headToHeadCategory.currentActiveSE = null;

		elimRaceCategory.currentActiveSE = null;

		revengeRaceCategory.currentActiveSE = null;

		specialEvent4Category.currentActiveSE = null;

		// Cleared before any category loads, so a frame that runs during loading skips every slot
		// in Update.
		loadingComplete = false;
		headToHeadCategory.LoadAllSaveData();

		// Only a slot that actually restored a sprint is checked for expiry here. An expiry time
		// at or before now ends the slot as Expired, and CompleteSpecialEvent then sets
		// isInstantUnlock on it.
		if (headToHeadCategory.currentActiveSE != null)
		{
			if (headToHeadCategory.seExpiresTime <= DateTime.Now)
			{
                CompleteSpecialEvent(headToHeadCategory.categoryFormat, SpecialEventCompletionMethod.Expired);
            }
		}

		elimRaceCategory.LoadAllSaveData();

		if (elimRaceCategory.currentActiveSE != null)
		{
			if (elimRaceCategory.seExpiresTime <= DateTime.Now)
			{
                CompleteSpecialEvent(elimRaceCategory.categoryFormat, SpecialEventCompletionMethod.Expired);
            }
			else if (elimRaceCategory.currentActiveSE != null)
			{
				// "FalseData" marks that no server reply is cached; SocialChallengeData also
				// writes it back when its request fails. A cached reply is parsed at once, so no
				// request is needed after a restart.
				string receiveData = StickPlayerPrefs.GetString("social_event_data", "FalseData");
				if (receiveData != "FalseData")
				{
					elimRaceCategory.receiveData = JsonUtility.FromJson<SocialChallengeReceive>(receiveData);
					elimRaceCategory.isPending = false;
				}
				else
				{
					// While isPending is true, GetActiveSpecialEventForCityID hides this sprint
					// and Update skips the slot entirely. The flag is cleared when the coroutine
					// finishes, whether the request succeeds or fails.
					elimRaceCategory.isPending = true;
					StartCoroutine(SocialChallengeData());
				}
			}
		}

		revengeRaceCategory.LoadAllSaveData();

		if (revengeRaceCategory.currentActiveSE != null)
		{
			if (revengeRaceCategory.seExpiresTime <= DateTime.Now)
			{
                CompleteSpecialEvent(revengeRaceCategory.categoryFormat, SpecialEventCompletionMethod.Expired);
            }
		}

		specialEvent4Category.LoadAllSaveData();

		if (specialEvent4Category.currentActiveSE != null)
		{
			if (specialEvent4Category.seExpiresTime <= DateTime.Now)
			{
                CompleteSpecialEvent(specialEvent4Category.categoryFormat, SpecialEventCompletionMethod.Expired);
            }
		}

        // Runs once, after all four slots are loaded, so the single scheduled notification takes
        // every slot's available time into account.
        SetupSpecialEventNotification();
    }

    /// <summary>
    /// Expires overdue slots, then fills each empty slot in the order head to head, elimination,
    /// revenge, fourth. A city ID passed in ignoreCityID is excluded from every candidate list. The
    /// method runs synchronously, and loadingComplete is false for the whole call. When it
    /// finishes, the map tiles and off-screen indicators are refreshed and Update is re-enabled.
    /// </summary>
    public void DetermineActiveSpecialEvents(string ignoreCityID = "")
    {
        loadingComplete = false;

        // This expiry pass checks only the expiry time, so a slot with no active sprint but an old
        // expiry time is also completed as Expired. That is possible because the Expired path in
        // CompleteSpecialEvent does not read currentActiveSE; only the Stick_Challenge path does.
        if (headToHeadCategory.seExpiresTime <= DateTime.Now)
        {
            CompleteSpecialEvent(RaceFormats.Head_to_Head, SpecialEventCompletionMethod.Expired);
        }

        if (elimRaceCategory.seExpiresTime <= DateTime.Now)
        {
            CompleteSpecialEvent(RaceFormats.Elimination_Race, SpecialEventCompletionMethod.Expired);
        }

        if (revengeRaceCategory.seExpiresTime <= DateTime.Now)
        {
            CompleteSpecialEvent(RaceFormats.Revenge_Race, SpecialEventCompletionMethod.Expired);
        }

        if (specialEvent4Category.seExpiresTime <= DateTime.Now)
        {
            CompleteSpecialEvent(RaceFormats.Special_Event_4, SpecialEventCompletionMethod.Expired);
        }

        MetaMapManager mmRef = MetaMapManager.Instance;
        
	    // Slots restored from save may have a sprint but no city tile yet. Looking up the tile by
	    // the sprint's CityID lets its city be excluded when the other slots are filled below.
	    if (headToHeadCategory.currentActiveSE != null && headToHeadCategory.cbthRef == null)
	    {
            headToHeadCategory.cbthRef = mmRef.metaTileBuilder.GetCityWithID(headToHeadCategory.currentActiveSE.CityID);
        }

        if (elimRaceCategory.currentActiveSE != null && elimRaceCategory.cbthRef == null)
        {
            elimRaceCategory.cbthRef = mmRef.metaTileBuilder.GetCityWithID(elimRaceCategory.currentActiveSE.CityID);
        }

        if (revengeRaceCategory.currentActiveSE != null && revengeRaceCategory.cbthRef == null)
        {
            revengeRaceCategory.cbthRef = mmRef.metaTileBuilder.GetCityWithID(revengeRaceCategory.currentActiveSE.CityID);
        }

        if (specialEvent4Category.currentActiveSE != null && specialEvent4Category.cbthRef == null)
        {
            specialEvent4Category.cbthRef = mmRef.metaTileBuilder.GetCityWithID(specialEvent4Category.currentActiveSE.CityID);
        }

		// Selection runs only when at least one slot is empty. Slots that already hold a sprint
		// keep it, and only contribute their city IDs to the exclusions.
		if (headToHeadCategory.currentActiveSE == null || elimRaceCategory.currentActiveSE == null || revengeRaceCategory.currentActiveSE == null || specialEvent4Category.currentActiveSE == null)
		{
			if (MetaMapManager.Instance != null)
			{
				// These four IDs are the cities that the other slots already use. Each slot that
				// gets a new event here records its city, so slots filled later in the same pass
				// avoid it. For example, if head to head picks city A, then the elimination,
				// revenge and fourth searches all skip A.
				string h2hCityID = string.Empty;
				string erCityID = string.Empty;
				string rrCityID = string.Empty;
				string se4CityID = string.Empty;

                if (headToHeadCategory.cbthRef != null)
                {
                    h2hCityID = headToHeadCategory.cbthRef.cityBaseID;
                }
                if (elimRaceCategory.cbthRef != null)
                {
                    erCityID = elimRaceCategory.cbthRef.cityBaseID;
                }
				if (revengeRaceCategory.cbthRef != null)
				{
                    rrCityID = revengeRaceCategory.cbthRef.cityBaseID;
                }
                if (specialEvent4Category.cbthRef != null)
                {
                    se4CityID = specialEvent4Category.cbthRef.cityBaseID;
                }

				// Gate for head to head. Any history in lastIDs counts as already unlocked.
				// Otherwise the code counts the cities whose sprint at PreReq_Level has
				// BestSprintResult 1, and the count must reach PreReq_Count. For example, with
				// PreReq_Count 3 and Pro results of 1, 2, 1, 1 across four cities, the count is 3
				// and the gate passes. The threshold comes from PreReq_Count, not from the
				// variable's name.
				if (headToHeadCategory.currentActiveSE == null)
				{
                    bool hasThreeMedals = false;
                    if (headToHeadCategory.lastIDs.Count > 0)
                    {
                        hasThreeMedals = true;
                    }
                    else
                    {
                        int medalCount = 0;
                        // Sprints at the prerequisite level may be null on some city spawns, so
                        // each one is null-checked before its BestSprintResult is read.
                        for (int c = 0; c < mmRef.metaTileBuilder.allCitySpawns.Length; c++)
                        {
                            switch (headToHeadCategory.catData.PreReq_Level)
                            {
                                case RacingLevel.Rookie:
									if (mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint.BestSprintResult == 1)
									{
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Pro:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].proSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].proSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Elite:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                            }
                        }

                        if (medalCount >= headToHeadCategory.catData.PreReq_Count)
                        {
                            hasThreeMedals = true;
                        }
                    }

                    if (hasThreeMedals)
                    {
						// A candidate must pass every check below to be added. Its event ID must
						// not be in lastIDs. Its city must not be ignored or used by another slot.
						// A personal-best ghost must be saved for its track. Its city tile must
						// exist, be connected to the main base and have no active special event.
						// The city's sprint at PreReq_Level must have BestSprintResult 1.
						List<ResourceSprintData> validCityIDs = new List<ResourceSprintData>();

						for (int h = 0; h < StickJsonData.GetSpecialEvents(0).GetHead2HeadCount; h++)
						{
							ResourceSprintData sprintData = StickJsonData.GetSpecialEvents(0).GetHead2Head(h);

							if (headToHeadCategory.lastIDs.Count > 0)
							{
								if (headToHeadCategory.lastIDs.Exists((string x) => x == sprintData.SprintEventID))
								{
									continue;
								}
							}

							if (sprintData.CityID == ignoreCityID || sprintData.CityID == erCityID || sprintData.CityID == rrCityID || sprintData.CityID == se4CityID)
							{
								continue;
							}


							// Of the four categories, only head to head requires a saved
							// "pb_GhostData_" entry for the track. Without that ghost, the
							// candidate is skipped.
							if (!StickPlayerPrefs.HasKey("pb_GhostData_" + sprintData.TrackID))
							{
								continue;
							}

							CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintData.CityID);
							if (cbth != null)
							{
								if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
								{
                                    switch (headToHeadCategory.catData.PreReq_Level)
                                    {
                                        case RacingLevel.Rookie:
											if (cbth.rookieSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Pro:
                                            if (cbth.proSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Elite:
                                            if (cbth.eliteSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                    }
                                }
							}
						}

                        // This fallback runs when no unused event qualifies but there is history.
                        // It walks lastIDs in stored order and reuses the first past event that
                        // passes the same city and medal checks. The first entry, lastIDs[0], is
                        // always skipped. For example, with lastIDs [E1, E2, E3], E1 is skipped
                        // and E2 is tried; if E2's city is busy or lacks the result, E3 is tried.
                        if (validCityIDs.Count == 0 && headToHeadCategory.lastIDs.Count > 0)
                        {
                            for (int d = 0; d < headToHeadCategory.lastIDs.Count; d++)
                            {
                                // Past IDs are resolved back to sprint data through the
                                // head-to-head table. SetCurrentSpecialEvent is then given a fresh
                                // lookup by SprintEventID.
                                ResourceSprintData sprintCheck = StickJsonData.GetSpecialEvents(0).GetHead2Head(headToHeadCategory.lastIDs[d]);

                                if (sprintCheck.CityID == ignoreCityID || sprintCheck.CityID == erCityID || sprintCheck.CityID == rrCityID || sprintCheck.CityID == se4CityID)
                                {
                                    continue;
                                }

                                if (sprintCheck.SprintEventID == headToHeadCategory.lastIDs[0])
                                {
                                    continue;
                                }

                                if (!StickPlayerPrefs.HasKey("pb_GhostData_" + sprintCheck.TrackID))
								{
									continue;
								}

								CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintCheck.CityID);
                                if (cbth != null)
                                {
                                    if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
                                    {
                                        switch (headToHeadCategory.catData.PreReq_Level)
                                        {
                                            case RacingLevel.Rookie:
                                                if (cbth.rookieSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Head_to_Head, StickJsonData.GetSpecialEvents(0).GetHead2Head(sprintCheck.SprintEventID), cbth);
                                                    h2hCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Pro:
                                                if (cbth.proSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Head_to_Head, StickJsonData.GetSpecialEvents(0).GetHead2Head(sprintCheck.SprintEventID), cbth);
                                                    h2hCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Elite:
                                                if (cbth.eliteSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Head_to_Head, StickJsonData.GetSpecialEvents(0).GetHead2Head(sprintCheck.SprintEventID), cbth);
                                                    h2hCityID = sprintCheck.CityID;
                                                }
                                                break;
                                        }

                                        // The loop stops once h2hCityID becomes non-empty, which
                                        // means at most one past event is reused in a pass.
                                        if (!string.IsNullOrEmpty(h2hCityID))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (validCityIDs.Count > 0)
						{
                        	// Random.Range with integer bounds excludes the upper bound, so the
                        	// index runs from 0 to Count - 1. For example, four candidates give an
                        	// index from 0 to 3. The chosen city is then recorded so that later
                        	// slots avoid it.
                        	int rand = UnityEngine.Random.Range(0, validCityIDs.Count);

                        	CityBaseTileHandler usedCBTH = mmRef.metaTileBuilder.GetCityWithID(validCityIDs[rand].CityID);

                        	SetCurrentSpecialEvent(RaceFormats.Head_to_Head, validCityIDs[rand], usedCBTH);
                        	h2hCityID = validCityIDs[rand].CityID;
                    	}
                    }
				}

				// Same eligibility gate as head to head, but applied to the elimination category's
				// own PreReq_Level, PreReq_Count and lastIDs.
				if (elimRaceCategory.currentActiveSE == null)
				{
					bool hasThreeMedals = false;
                    if (elimRaceCategory.lastIDs.Count > 0)
                    {
                        hasThreeMedals = true;
                    }
                    else
					{
                        int medalCount = 0;
                        for (int c = 0; c < mmRef.metaTileBuilder.allCitySpawns.Length; c++)
                        {
                            switch (elimRaceCategory.catData.PreReq_Level)
                            {
                                case RacingLevel.Rookie:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Pro:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].proSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].proSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Elite:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                            }
                        }

                        if (medalCount >= elimRaceCategory.catData.PreReq_Count)
						{
							hasThreeMedals = true;
						}
					}

					// Candidates come from the social challenge table. They pass the same history,
					// city, tile and medal checks as head to head, except that no saved ghost is
					// required. SocialChallengeData has its own fallback for the personal-best
					// time.
					if (hasThreeMedals)
					{
						List<ResourceSprintData> validCityIDs = new List<ResourceSprintData>();

                        for (int sec = 0; sec < StickJsonData.GetSpecialEvents(0).GetSocialChallengeCount; sec++)
                        {
                            ResourceSprintData sprintData = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(sec);

							if (elimRaceCategory.lastIDs.Count > 0)
							{
								if (elimRaceCategory.lastIDs.Exists((string x) => x == sprintData.SprintEventID))
								{
									continue;
								}
							}

							if (sprintData.CityID == ignoreCityID || h2hCityID == sprintData.CityID || rrCityID == sprintData.CityID || se4CityID == sprintData.CityID)
							{
								continue;
							}

							CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintData.CityID);
							if (cbth != null)
							{
								if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
								{
                                    switch (elimRaceCategory.catData.PreReq_Level)
                                    {
                                        case RacingLevel.Rookie:
                                            if (cbth.rookieSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Pro:
                                            if (cbth.proSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Elite:
                                            if (cbth.eliteSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                    }
                                }
							}
						}

                        // History fallback for the elimination slot. It uses the same rules as
                        // head to head: skip lastIDs[0], reuse the first past event whose city
                        // qualifies, and stop once erCityID is set.
                        if (validCityIDs.Count == 0 && elimRaceCategory.lastIDs.Count > 0)
                        {
                            for (int e = 0; e < elimRaceCategory.lastIDs.Count; e++)
                            {
                                ResourceSprintData sprintCheck = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(elimRaceCategory.lastIDs[e]);

                                if (sprintCheck.CityID == ignoreCityID || h2hCityID == sprintCheck.CityID || rrCityID == sprintCheck.CityID || se4CityID == sprintCheck.CityID)
                                {
                                    continue;
                                }

                                if (sprintCheck.SprintEventID == elimRaceCategory.lastIDs[0])
                                {
                                    continue;
                                }

                                CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintCheck.CityID);
                                if (cbth != null)
                                {
                                    if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
                                    {
                                        switch (elimRaceCategory.catData.PreReq_Level)
                                        {
                                            case RacingLevel.Rookie:
                                                if (cbth.rookieSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Elimination_Race, StickJsonData.GetSpecialEvents(0).GetSocialChallenge(sprintCheck.SprintEventID), cbth);
                                                    erCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Pro:
                                                if (cbth.proSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Elimination_Race, StickJsonData.GetSpecialEvents(0).GetSocialChallenge(sprintCheck.SprintEventID), cbth);
                                                    erCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Elite:
                                                if (cbth.eliteSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Elimination_Race, StickJsonData.GetSpecialEvents(0).GetSocialChallenge(sprintCheck.SprintEventID), cbth);
                                                    erCityID = sprintCheck.CityID;
                                                }
                                                break;
                                        }

                                        if (!string.IsNullOrEmpty(erCityID))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (validCityIDs.Count > 0)
                        {
							// A random pick among the candidates. SetCurrentSpecialEvent may leave
							// this slot pending if no server reply is cached.
							int rand = UnityEngine.Random.Range(0, validCityIDs.Count);

                            CityBaseTileHandler usedCBTH = mmRef.metaTileBuilder.GetCityWithID(validCityIDs[rand].CityID);

                            SetCurrentSpecialEvent(RaceFormats.Elimination_Race, validCityIDs[rand], usedCBTH);
							erCityID = validCityIDs[rand].CityID;
                        }
                    }
				}

				// Same eligibility gate again, using the revenge category's prerequisites and
				// history.
				if (revengeRaceCategory.currentActiveSE == null)
				{
					bool hasThreeMedals = false;
                    if (revengeRaceCategory.lastIDs.Count > 0)
                    {
                        hasThreeMedals = true;
                    }
                    else
                    {
                        int medalCount = 0;
                        for (int c = 0; c < mmRef.metaTileBuilder.allCitySpawns.Length; c++)
                        {
                            switch (revengeRaceCategory.catData.PreReq_Level)
                            {
                                case RacingLevel.Rookie:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Pro:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].proSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].proSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Elite:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                            }
                        }

                        if (medalCount >= revengeRaceCategory.catData.PreReq_Count)
                        {
                            hasThreeMedals = true;
                        }
                    }

					if (hasThreeMedals)
					{
						// lastCityID is the city of the final entry in lastIDs, and it is excluded
						// below as well as in the fallback. This keeps a new revenge race off that
						// city, even when the city's event ID differs.
						string lastCityID = string.Empty;
						if (revengeRaceCategory.lastIDs.Count > 0)
						{
							ResourceSprintData lastData = StickJsonData.GetSpecialEvents(0).GetRevengeRace(revengeRaceCategory.lastIDs[revengeRaceCategory.lastIDs.Count - 1]);
							if (lastData != null)
							{
								lastCityID = lastData.CityID;
							}
						}

						List<ResourceSprintData> validCityIDs = new List<ResourceSprintData>();

                        // Candidates come from the revenge race table. Unlike the other slots,
                        // this one also excludes lastCityID.
                        for (int c = 0; c < StickJsonData.GetSpecialEvents(0).GetRevengeRaceCount; c++)
                        {
                            ResourceSprintData sprintData = StickJsonData.GetSpecialEvents(0).GetRevengeRace(c);

							if (revengeRaceCategory.lastIDs.Count > 0)
							{
								if (revengeRaceCategory.lastIDs.Exists((string x) => x == sprintData.SprintEventID))
								{
									continue;
								}
							}

							if (sprintData.CityID == ignoreCityID || sprintData.CityID == lastCityID || sprintData.CityID == h2hCityID || sprintData.CityID == erCityID || sprintData.CityID == se4CityID)
							{
								continue;
							}

							CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintData.CityID);
							if (cbth != null)
							{
								if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
								{
                                    // This slot checks each sprint's own Level, not the category's
                                    // PreReq_Level. A sprint qualifies when its city has
                                    // BestSprintResult 1 at that sprint's level. For example, a
                                    // Pro revenge sprint qualifies if the city's Pro result is 1,
                                    // whatever the prerequisite level is. The repeated Level test
                                    // inside each case always holds once that case is reached.
                                    switch (sprintData.Level)
                                    {
                                        case RacingLevel.Rookie:
											if (cbth.rookieSprint.BestSprintResult == 1 && sprintData.Level == RacingLevel.Rookie)
											{
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Pro:
                                            if (cbth.proSprint.BestSprintResult == 1 && sprintData.Level == RacingLevel.Pro)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Elite:
                                            if (cbth.eliteSprint.BestSprintResult == 1 && sprintData.Level == RacingLevel.Elite)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                    }
                                }
							}
						}
                        // History fallback for revenge. It skips lastIDs[0], lastCityID and cities
                        // used by other slots, matches by the sprint's own level, and stops once
                        // rrCityID is set.
                        if (validCityIDs.Count == 0 && revengeRaceCategory.lastIDs.Count > 0)
                        {
                            for (int e = 0; e < revengeRaceCategory.lastIDs.Count; e++)
                            {
                                ResourceSprintData sprintCheck = StickJsonData.GetSpecialEvents(0).GetRevengeRace(revengeRaceCategory.lastIDs[e]);

                                if (sprintCheck.CityID == ignoreCityID || sprintCheck.CityID == h2hCityID || sprintCheck.CityID == lastCityID || sprintCheck.CityID == erCityID || sprintCheck.CityID == se4CityID)
                                {
                                    continue;
                                }

                                if (sprintCheck.SprintEventID == revengeRaceCategory.lastIDs[0])
                                {
                                    continue;
                                }

                                CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintCheck.CityID);
                                if (cbth != null)
                                {
                                    if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
                                    {
                                        switch(sprintCheck.Level)
                                        {
                                            case RacingLevel.Rookie:
                                                if (cbth.rookieSprint.BestSprintResult == 1 && sprintCheck.Level == RacingLevel.Rookie)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Revenge_Race, StickJsonData.GetSpecialEvents(0).GetRevengeRace(sprintCheck.SprintEventID), cbth);
                                                    rrCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Pro:
                                                if (cbth.proSprint.BestSprintResult == 1 && sprintCheck.Level == RacingLevel.Pro)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Revenge_Race, StickJsonData.GetSpecialEvents(0).GetRevengeRace(sprintCheck.SprintEventID), cbth);
                                                    rrCityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Elite:
                                                if (cbth.eliteSprint.BestSprintResult == 1 && sprintCheck.Level == RacingLevel.Elite)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Revenge_Race, StickJsonData.GetSpecialEvents(0).GetRevengeRace(sprintCheck.SprintEventID), cbth);
                                                    rrCityID = sprintCheck.CityID;
                                                }
                                                break;
                                        }

                                        if (!string.IsNullOrEmpty(rrCityID))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (validCityIDs.Count > 0)
                        {
							// A random pick among the revenge candidates. The city is recorded so
							// the fourth slot avoids it.
							int rand = UnityEngine.Random.Range(0, validCityIDs.Count);

                            CityBaseTileHandler usedCBTH = mmRef.metaTileBuilder.GetCityWithID(validCityIDs[rand].CityID);

                            SetCurrentSpecialEvent(RaceFormats.Revenge_Race, validCityIDs[rand], usedCBTH);
							rrCityID = validCityIDs[rand].CityID;
                        }
                    }
				}

				// Same eligibility gate, using the fourth category's prerequisites and history.
				if (specialEvent4Category.currentActiveSE == null)
				{
					bool hasThreeMedals = false;
                    if (specialEvent4Category.lastIDs.Count > 0)
                    {
                        hasThreeMedals = true;
                    }
                    else
                    {
                        int medalCount = 0;
                        for (int c = 0; c < mmRef.metaTileBuilder.allCitySpawns.Length; c++)
                        {
                            switch (specialEvent4Category.catData.PreReq_Level)
                            {
                                case RacingLevel.Rookie:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].rookieSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Pro:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].proSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].proSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                                case RacingLevel.Elite:
                                    if (mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint != null && mmRef.metaTileBuilder.allCitySpawns[c].eliteSprint.BestSprintResult == 1)
                                    {
                                        medalCount++;
                                    }
                                    break;
                            }
                        }

                        if (medalCount >= specialEvent4Category.catData.PreReq_Count)
						{
							hasThreeMedals = true;
						}
					}

					if (hasThreeMedals)
					{
						List<ResourceSprintData> validCityIDs = new List<ResourceSprintData>();

                        // Candidates come from the challenge track table. The exclusion list has
                        // only the other three slots' cities, since this slot is filled last.
                        for (int c = 0; c < StickJsonData.GetSpecialEvents(0).GetChallengeTrackCount; c++)
                        {
                            ResourceSprintData sprintData = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(c);

							if (specialEvent4Category.lastIDs.Count > 0)
							{
								if (specialEvent4Category.lastIDs.Exists((string x) => x == sprintData.SprintEventID))
								{
									continue;
								}
							}

							if (sprintData.CityID == ignoreCityID || sprintData.CityID == h2hCityID || sprintData.CityID == erCityID || sprintData.CityID == rrCityID)
							{
								continue;
							}

							CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintData.CityID);
							if (cbth != null)
							{
								if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
								{
                                    switch (specialEvent4Category.catData.PreReq_Level)
                                    {
                                        case RacingLevel.Rookie:
                                            if (cbth.rookieSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Pro:
                                            if (cbth.proSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                        case RacingLevel.Elite:
                                            if (cbth.eliteSprint.BestSprintResult == 1)
                                            {
                                                validCityIDs.Add(sprintData);
                                            }
                                            break;
                                    }
                                }
							}
						}

                        // Fallback for the fourth slot. Unlike the other three, it skips the last
                        // entry of lastIDs rather than the first. For example, with lastIDs [E1,
                        // E2, E3], E3 is skipped and E1 is tried first.
                        if (validCityIDs.Count == 0 && specialEvent4Category.lastIDs.Count > 0)
                        {
                            for (int e = 0; e < specialEvent4Category.lastIDs.Count; e++)
                            {
                                ResourceSprintData sprintCheck = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(specialEvent4Category.lastIDs[e]);

                                if (sprintCheck.CityID == ignoreCityID || sprintCheck.CityID == h2hCityID || sprintCheck.CityID == erCityID || sprintCheck.CityID == rrCityID)
                                {
                                    continue;
                                }

                                if (sprintCheck.SprintEventID == specialEvent4Category.lastIDs[specialEvent4Category.lastIDs.Count - 1])
                                {
                                    continue;
                                }

                                CityBaseTileHandler cbth = mmRef.metaTileBuilder.GetCityWithID(sprintCheck.CityID);
                                if (cbth != null)
                                {
                                    if (cbth.isConnectedToMainBase && cbth.activeSpecialEvent == null)
                                    {
                                        switch (specialEvent4Category.catData.PreReq_Level)
                                        {
                                            case RacingLevel.Rookie:
                                                if (cbth.rookieSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Special_Event_4, StickJsonData.GetSpecialEvents(0).GetChallengeTrack(sprintCheck.SprintEventID), cbth);
                                                    se4CityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Pro:
                                                if (cbth.proSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Special_Event_4, StickJsonData.GetSpecialEvents(0).GetChallengeTrack(sprintCheck.SprintEventID), cbth);
                                                    se4CityID = sprintCheck.CityID;
                                                }
                                                break;
                                            case RacingLevel.Elite:
                                                if (cbth.eliteSprint.BestSprintResult == 1)
                                                {
                                                    SetCurrentSpecialEvent(RaceFormats.Special_Event_4, StickJsonData.GetSpecialEvents(0).GetChallengeTrack(sprintCheck.SprintEventID), cbth);
                                                    se4CityID = sprintCheck.CityID;
                                                }
                                                break;
                                        }

                                        if (!string.IsNullOrEmpty(se4CityID))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (validCityIDs.Count > 0)
                        {
							int rand = UnityEngine.Random.Range(0, validCityIDs.Count);

                            CityBaseTileHandler usedCBTH = mmRef.metaTileBuilder.GetCityWithID(validCityIDs[rand].CityID);

                            // This random pick does not record se4CityID. No later step in this
                            // pass reads that value.
                            SetCurrentSpecialEvent(RaceFormats.Special_Event_4, validCityIDs[rand], usedCBTH);
						}

					}
				}
			}
        }

        // Tile data and off-screen indicators are refreshed once, after all slots are settled,
        // rather than once per slot.
        if (MetaMapManager.Instance != null) {
            MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();
            MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.SetupOffScreenIndicators();
        }

        // Update starts acting again from the next frame, including on any slots that were filled
        // here.
        loadingComplete = true;
    }

    /// <summary>
    /// Stores the sprint and its city tile in the category for the given format, then schedules it.
    /// For elimination, scheduling waits until a server reply exists. With a cached reply, the
    /// event is scheduled at once. Without one, the slot is marked pending and SocialChallengeData
    /// schedules it later. Player prefs are saved after every call.
    /// </summary>
    private void SetCurrentSpecialEvent(RaceFormats format, ResourceSprintData specialEventData, CityBaseTileHandler cbthRef)
    {
        switch (format)
        {
            case RaceFormats.Head_to_Head:
                headToHeadCategory.SetCurrentActiveSprint(specialEventData, cbthRef);
                SpecialEventsScheduler(RaceFormats.Head_to_Head);
                break;
            case RaceFormats.Elimination_Race:
                elimRaceCategory.SetCurrentActiveSprint(specialEventData, cbthRef);
                // Same cache check as in LoadSpecialEventData. "FalseData" means a request must be
                // made first.
                string receiveData = StickPlayerPrefs.GetString("social_event_data", "FalseData");
                if (receiveData == "FalseData")
                {
                    elimRaceCategory.isPending = true;
                    StartCoroutine(SocialChallengeData());
                }
                else
                {
                    // The scheduler runs before isPending is cleared and receiveData is parsed.
                    // Both are set before this method returns, and that happens before Update next
                    // runs.
                    SpecialEventsScheduler(RaceFormats.Elimination_Race);
                    elimRaceCategory.isPending = false;
                    elimRaceCategory.receiveData = JsonUtility.FromJson<SocialChallengeReceive>(receiveData);
                }
                break;
            case RaceFormats.Revenge_Race:
                revengeRaceCategory.SetCurrentActiveSprint(specialEventData, cbthRef);
                SpecialEventsScheduler(RaceFormats.Revenge_Race);
                break;
            case RaceFormats.Special_Event_4:
                specialEvent4Category.SetCurrentActiveSprint(specialEventData, cbthRef);
                SpecialEventsScheduler(RaceFormats.Special_Event_4);
                break;
        }

        // Saving after each assignment persists the chosen event at once. A pass that fills four
        // slots therefore saves four times.
        StickPlayerPrefs.Save(false, false);
    }

    /// <summary>
    /// Forwards the start of a race attempt to the category for that format. Formats other than the
    /// four are ignored.
    /// </summary>
    public void SpecialEventAttemptMade(RaceFormats eventType)
    {
        switch (eventType)
        {
            case RaceFormats.Head_to_Head:
                headToHeadCategory.EventStarted();
                break;
            case RaceFormats.Elimination_Race:
                elimRaceCategory.EventStarted();
                break;
            case RaceFormats.Revenge_Race:
                revengeRaceCategory.EventStarted();
                break;
            case RaceFormats.Special_Event_4:
                specialEvent4Category.EventStarted();
                break;
        }
    }

    /// <summary>
    /// Ends the slot for the given format. Only a Stick_Challenge ending logs analytics and adds
    /// stat progress, and that path reads currentActiveSE, so it needs an active sprint. The
    /// category is then completed, or cancelled in the one Time_Out case. An Expired ending also
    /// sets isInstantUnlock. The city marker is removed if the map exists, and the off-screen
    /// indicators are always rebuilt when the map exists.
    /// </summary>
    public void CompleteSpecialEvent(RaceFormats eventType, SpecialEventCompletionMethod completeMethod)
    {
        switch (eventType)
        {
            case RaceFormats.Head_to_Head:
                if (completeMethod == SpecialEventCompletionMethod.Stick_Challenge)
				{
                    Dictionary<string, string> arguments = new Dictionary<string, string>();
                    arguments.Add("SprintID", headToHeadCategory.currentActiveSE.SprintEventID);
                    arguments.Add("CityID", headToHeadCategory.currentActiveSE.CityID);
                    arguments.Add("EventType", "Ultimate Champion");
                    // EventResult is the enum's name as text, which is "Stick_Challenge" on this
                    // path.
                    arguments.Add("EventResult", completeMethod.ToString());
                    AnalyticsManager.Instance.LogEventWithParameters("Special_Event_Ended", arguments, true);

                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent1_Complete, 1, VehicleType.None, 0);
                }

                headToHeadCategory.CompleteSpecialEvent();

                // Set after CompleteSpecialEvent runs. Only an Expired ending sets it here; other
                // endings leave it untouched in this method.
                if (completeMethod == SpecialEventCompletionMethod.Expired)
                {
                    headToHeadCategory.isInstantUnlock = true;
                }

				if (MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.DeactivateSpecialEventInCity(eventType);
				}

                break;
            case RaceFormats.Elimination_Race:
                if (completeMethod == SpecialEventCompletionMethod.Stick_Challenge)
                {
                    Dictionary<string, string> arguments = new Dictionary<string, string>();
                    arguments.Add("SprintID", elimRaceCategory.currentActiveSE.SprintEventID);
                    arguments.Add("CityID", elimRaceCategory.currentActiveSE.CityID);
                    arguments.Add("EventType", "Global Head to Head");
                    arguments.Add("EventResult", completeMethod.ToString());
                    AnalyticsManager.Instance.LogEventWithParameters("Special_Event_Ended", arguments, true);

                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent2_Complete, 1, VehicleType.None, 0);
                }

                // Time_Out is handled specially only for the elimination slot, where it cancels
                // instead of completing. The other three slots complete normally on Time_Out.
                if (completeMethod == SpecialEventCompletionMethod.Time_Out)
                {
                    elimRaceCategory.CancelSpecialEvent();
                }
                else
                {
                    elimRaceCategory.CompleteSpecialEvent();
                }

                if (completeMethod == SpecialEventCompletionMethod.Expired)
                {
                    elimRaceCategory.isInstantUnlock = true;
                }

				if (MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.DeactivateSpecialEventInCity(eventType);
				}

                break;
            case RaceFormats.Revenge_Race:
                if (completeMethod == SpecialEventCompletionMethod.Stick_Challenge)
                {
                    Dictionary<string, string> arguments = new Dictionary<string, string>();
                    arguments.Add("SprintID", revengeRaceCategory.currentActiveSE.SprintEventID);
                    arguments.Add("CityID", revengeRaceCategory.currentActiveSE.CityID);
                    arguments.Add("EventType", "Revenge Race");
                    arguments.Add("EventResult", completeMethod.ToString());
                    AnalyticsManager.Instance.LogEventWithParameters("Special_Event_Ended", arguments, true);

                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent3_Complete, 1, VehicleType.None, 0);
                }

                revengeRaceCategory.CompleteSpecialEvent();

                if (completeMethod == SpecialEventCompletionMethod.Expired)
                {
                    revengeRaceCategory.isInstantUnlock = true;
                }

				if (MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.DeactivateSpecialEventInCity(eventType);
				}

                break;
            case RaceFormats.Special_Event_4:
                if (completeMethod == SpecialEventCompletionMethod.Stick_Challenge)
                {
                    Dictionary<string, string> arguments = new Dictionary<string, string>();
                    arguments.Add("SprintID", specialEvent4Category.currentActiveSE.SprintEventID);
                    arguments.Add("CityID", specialEvent4Category.currentActiveSE.CityID);
                    arguments.Add("EventType", "Risky Run");
                    arguments.Add("EventResult", completeMethod.ToString());
                    AnalyticsManager.Instance.LogEventWithParameters("Special_Event_Ended", arguments, true);

                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.SpecialEvent4_Complete, 1, VehicleType.None, 0);
                }

                specialEvent4Category.CompleteSpecialEvent();

                if (completeMethod == SpecialEventCompletionMethod.Expired)
                {
                    specialEvent4Category.isInstantUnlock = true;
                }

				if (MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.DeactivateSpecialEventInCity(eventType);
				}

                break;
        }

        if (MetaMapManager.Instance != null)
        {
            MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.SetupOffScreenIndicators();
        }
    }

    /// <summary>
    /// Returns the sprint whose CityID equals cid, or null if none does. Later checks overwrite
    /// earlier ones, so if two slots shared a city the order fourth, revenge, elimination, head to
    /// head decides the winner. Selection keeps slots on different cities, so this normally matches
    /// at most one.
    /// </summary>
    public ResourceSprintData GetActiveSpecialEventForCityID(string cid)
    {
        ResourceSprintData sprintData = null;
        if (headToHeadCategory.currentActiveSE != null && headToHeadCategory.currentActiveSE.CityID == cid)
        {
            sprintData = headToHeadCategory.currentActiveSE;
        }
        // A pending elimination sprint is not reported until its server reply has arrived.
        if (elimRaceCategory.currentActiveSE != null && !elimRaceCategory.isPending && elimRaceCategory.currentActiveSE.CityID == cid)
        {
            sprintData = elimRaceCategory.currentActiveSE;
        }
        if (revengeRaceCategory.currentActiveSE != null && revengeRaceCategory.currentActiveSE.CityID == cid)
        {
            sprintData = revengeRaceCategory.currentActiveSE;
        }
        if (specialEvent4Category.currentActiveSE != null && specialEvent4Category.currentActiveSE.CityID == cid)
        {
            sprintData = specialEvent4Category.currentActiveSE;
        }

        return sprintData;
    }

    /// <summary>
    /// Looks the ID up in the head-to-head, social challenge, revenge and challenge track tables,
    /// in that order, and returns the first hit. A null or empty ID returns null without any
    /// lookup. If no table holds the ID, the result is null.
    /// </summary>
    public ResourceSprintData GetSpecialEventForID(string eventID)
    {
        if (string.IsNullOrEmpty(eventID))
		{
            return null;
        }
        ResourceSprintData sprintData = StickJsonData.GetSpecialEvents(0).GetHead2Head(eventID);
        if (sprintData == null)
        {
            sprintData = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(eventID);
            if (sprintData == null)
            {
                sprintData = StickJsonData.GetSpecialEvents(0).GetRevengeRace(eventID);
                if (sprintData == null)
                {
                    sprintData = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(eventID);
                }
            }
        }
        return sprintData;
    }

    /// <summary>
    /// Updates the category's schedule. If the category is already unlocked, its city marker is
    /// shown now; otherwise Update unlocks it later, once its available time passes. The
    /// notification is rebuilt each time, so it reflects the newest available times.
    /// </summary>
    public void SpecialEventsScheduler(RaceFormats format)
    {
        switch (format)
        {
            case RaceFormats.Head_to_Head:
                headToHeadCategory.UpdateSpecialEventSchedule();

                if (headToHeadCategory.isUnlocked && MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(format);
                }
                SetupSpecialEventNotification();
                break;
            case RaceFormats.Elimination_Race:
				elimRaceCategory.UpdateSpecialEventSchedule();

				if (elimRaceCategory.isUnlocked && MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(format);
                }
                SetupSpecialEventNotification();
                break;
            case RaceFormats.Revenge_Race:
				revengeRaceCategory.UpdateSpecialEventSchedule();

				if (revengeRaceCategory.isUnlocked && MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(format);
                }
                SetupSpecialEventNotification();
                break;
            case RaceFormats.Special_Event_4:
				specialEvent4Category.UpdateSpecialEventSchedule();

				if (specialEvent4Category.isUnlocked && MetaMapManager.Instance != null)
				{
					MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(format);
                }
                SetupSpecialEventNotification();
                break;
        }
    }

    /// <summary>
    /// Runs every frame once loadingComplete is true. For each slot, the time strings are
    /// refreshed. A locked slot with a sprint unlocks once its available time passes. An unlocked
    /// slot whose sprint has expired triggers reselection, unless the player is racing that very
    /// sprint.
    /// </summary>
    private void Update()
    {
        if (loadingComplete)
        {
            // The string copies of both times are rewritten every frame, whether or not anything
            // else changes.
            headToHeadCategory.seAvailableTimeString = headToHeadCategory.seAvailableTime.ToString();
			headToHeadCategory.seExpiresTimeString = headToHeadCategory.seExpiresTime.ToString();

			if (!headToHeadCategory.isUnlocked)
			{
				if (headToHeadCategory.currentActiveSE != null && headToHeadCategory.seAvailableTime <= DateTime.Now)
				{
					SpecialEventUnlocked(headToHeadCategory, false);
				}
			}
			else
			{
				// activeSprintData is compared by reference. isActiveEvent is true when no sprint
				// is running or when a different sprint object is running. For example, if this
				// slot expires mid-race, reselection waits until the race's sprint is no longer
				// activeSprintData.
				bool isActiveEvent = false;
				if (SpeedwayGameManager.Instance.eventsMan.activeSprintData == null)
				{
					isActiveEvent = true;
				}
				else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData != headToHeadCategory.currentActiveSE)
				{
					isActiveEvent = true;
				}

				if (isActiveEvent && headToHeadCategory.currentActiveSE != null && headToHeadCategory.seExpiresTime <= DateTime.Now)
				{
					// This reselection also expires every other overdue slot in the same call.
					// Later checks in this frame then see the refreshed slots.
					DetermineActiveSpecialEvents();
				}
			}

			elimRaceCategory.seAvailableTimeString = elimRaceCategory.seAvailableTime.ToString();
			elimRaceCategory.seExpiresTimeString = elimRaceCategory.seExpiresTime.ToString();

			// While the server reply is outstanding, the elimination slot is neither unlocked nor
			// expired here.
			if (!elimRaceCategory.isPending)
			{
				if (!elimRaceCategory.isUnlocked)
				{
					if (elimRaceCategory.currentActiveSE != null && elimRaceCategory.seAvailableTime <= DateTime.Now)
					{
						SpecialEventUnlocked(elimRaceCategory, false);
					}
				}
				else if (elimRaceCategory.isUnlocked)
				{
					bool isActiveEvent = false;
					if (SpeedwayGameManager.Instance.eventsMan.activeSprintData == null)
					{
						isActiveEvent = true;
					}
					else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData != elimRaceCategory.currentActiveSE)
					{
						isActiveEvent = true;
					}

					if (isActiveEvent && elimRaceCategory.currentActiveSE != null && elimRaceCategory.seExpiresTime <= DateTime.Now)
					{
						DetermineActiveSpecialEvents();
					}
				}
			}

            revengeRaceCategory.seAvailableTimeString = revengeRaceCategory.seAvailableTime.ToString();
			revengeRaceCategory.seExpiresTimeString = revengeRaceCategory.seExpiresTime.ToString();

			if (!revengeRaceCategory.isUnlocked)
			{
				if (revengeRaceCategory.currentActiveSE != null && revengeRaceCategory.seAvailableTime <= DateTime.Now)
				{
					SpecialEventUnlocked(revengeRaceCategory, false);
				}
			}
			else
			{
				bool isActiveEvent = false;
				if (SpeedwayGameManager.Instance.eventsMan.activeSprintData == null)
				{
					isActiveEvent = true;
				}
				else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData != revengeRaceCategory.currentActiveSE)
				{
					isActiveEvent = true;
				}

				if (isActiveEvent && revengeRaceCategory.currentActiveSE != null && revengeRaceCategory.seExpiresTime <= DateTime.Now)
				{
					DetermineActiveSpecialEvents();
				}
			}

            specialEvent4Category.seAvailableTimeString = specialEvent4Category.seAvailableTime.ToString();
            specialEvent4Category.seExpiresTimeString = specialEvent4Category.seExpiresTime.ToString();

            if (!specialEvent4Category.isUnlocked)
			{
				if (specialEvent4Category.currentActiveSE != null && specialEvent4Category.seAvailableTime <= DateTime.Now)
				{
					SpecialEventUnlocked(specialEvent4Category, false);
				}
			}
			else
			{
				bool isActiveEvent = false;
				if (SpeedwayGameManager.Instance.eventsMan.activeSprintData == null)
				{
					isActiveEvent = true;
				}
				else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData != specialEvent4Category.currentActiveSE)
				{
					isActiveEvent = true;
				}

				if (isActiveEvent && specialEvent4Category.currentActiveSE != null && specialEvent4Category.seExpiresTime <= DateTime.Now)
				{
					DetermineActiveSpecialEvents();
				}
			}
        }
    }

	/// <summary>
	/// Activates the category, refreshes the map tiles and shows the city marker. The map steps run
	/// only when MetaMapManager exists. All four cases make the same call; a categoryFormat outside
	/// these four gets no marker.
	/// </summary>
	private void SpecialEventUnlocked(SpecialEventCategory catRef, bool fromLoad)
	{
        catRef.ActivateSpecialEvent(false);

        if (MetaMapManager.Instance != null)
        {
            MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();

            switch (catRef.categoryFormat)
	        {
		        case RaceFormats.Head_to_Head:
		            MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(catRef.categoryFormat);
	                break;
	            case RaceFormats.Elimination_Race:
	                MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(catRef.categoryFormat);
	                break;
	            case RaceFormats.Revenge_Race:
	                MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(catRef.categoryFormat);
	                break;
	            case RaceFormats.Special_Event_4:
	                MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(catRef.categoryFormat);
	                break;
	        }
        }
	}

    /// <summary>
    /// Remembers which city UI asked for a speed-up, then requests a rewarded video. Each format
    /// has its own placement string. SpecialEventSpedUp depends on currentCityUI, so it must follow
    /// this call with the same city UI.
    /// </summary>
    public void AttemptSpeedUpAtCity(CityInfoUI cityUIRef, RaceFormats rf)
    {
        currentCityUI = cityUIRef;

        switch (rf)
        {
            case RaceFormats.Head_to_Head:
                SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("fast_track_special_event_1");
                break;
            case RaceFormats.Elimination_Race:
                SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("fast_track_special_event_2");
                break;
            case RaceFormats.Revenge_Race:
                SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("fast_track_special_event_3");
                break;
            case RaceFormats.Special_Event_4:
                SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("fast_track_special_event_4");
                break;
        }
    }

    /// <summary>
    /// The format is taken from the remembered city's active special event, not from the format
    /// passed to AttemptSpeedUpAtCity. That category is fast-forwarded and unlocked. The city UI is
    /// then refreshed even without a map. The city UI must hold a city with an active special
    /// event, or the format lookups fail.
    /// </summary>
    public void SpecialEventSpedUp()
    {
        if (MetaMapManager.Instance != null)
        {
            switch (currentCityUI.currentCityRef.activeSpecialEvent.RaceFormat)
            {
                case RaceFormats.Head_to_Head:
                    headToHeadCategory.SpecialEventSpedUp();
                    SpecialEventUnlocked(headToHeadCategory, false);
                    break;
                case RaceFormats.Elimination_Race:
                    elimRaceCategory.SpecialEventSpedUp();
                    SpecialEventUnlocked(elimRaceCategory, false);
                    break;
                case RaceFormats.Revenge_Race:
                    revengeRaceCategory.SpecialEventSpedUp();
                    SpecialEventUnlocked(revengeRaceCategory, false);
                    break;
                case RaceFormats.Special_Event_4:
                    specialEvent4Category.SpecialEventSpedUp();
                    SpecialEventUnlocked(specialEvent4Category, false);
                    break;
            }

            MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();
        }

        // Event data is re-read before the marker is activated, so the city UI shows the state
        // that exists after the speed-up.
        currentCityUI.currentCityRef.GetEventData();
        currentCityUI.ActivateSpecialEventInCity(currentCityUI.currentCityRef.activeSpecialEvent.RaceFormat);
        // Cleared so that a later speed-up cannot act on this city without a new request.
        currentCityUI = null;
    }

    /// <summary>
    /// Registers at most one local notification, under a fixed ID. A slot counts only if it has a
    /// sprint, its Notification field is "TRUE", and its available time is neither
    /// DateTime.MaxValue nor already past. The latest such time wins. For example, slots available
    /// in 2 and 5 hours give a notification at 5 hours. If no slot counts, or the message constant
    /// is missing, nothing is registered here.
    /// </summary>
    public void SetupSpecialEventNotification()
    {
        bool isNotifSetup = false;
        // notifTime is only meaningful once isNotifSetup is true. The first qualifying slot sets
        // it, and later ones only push it later.
        DateTime notifTime = new DateTime();

        if (headToHeadCategory.currentActiveSE != null && headToHeadCategory.currentActiveSE.Notification == "TRUE" && headToHeadCategory.seAvailableTime != DateTime.MaxValue && headToHeadCategory.seAvailableTime > DateTime.Now) {
            if (isNotifSetup) {
                if (notifTime < headToHeadCategory.seAvailableTime)
                {
                    notifTime = headToHeadCategory.seAvailableTime;
                }
            } else {
                isNotifSetup = true;
                notifTime = headToHeadCategory.seAvailableTime;
            }
        }

        if (elimRaceCategory.currentActiveSE != null && elimRaceCategory.currentActiveSE.Notification == "TRUE" && elimRaceCategory.seAvailableTime != DateTime.MaxValue && elimRaceCategory.seAvailableTime > DateTime.Now) {
            if (isNotifSetup) {
                if (notifTime < elimRaceCategory.seAvailableTime) {
                    notifTime = elimRaceCategory.seAvailableTime;
                }
            } else {
                isNotifSetup = true;
                notifTime = elimRaceCategory.seAvailableTime;
            }
        }

        if (revengeRaceCategory.currentActiveSE != null && revengeRaceCategory.currentActiveSE.Notification == "TRUE" && revengeRaceCategory.seAvailableTime != DateTime.MaxValue && revengeRaceCategory.seAvailableTime > DateTime.Now) {
            if (isNotifSetup) {
                if (notifTime < revengeRaceCategory.seAvailableTime) {
                    notifTime = revengeRaceCategory.seAvailableTime;
                }
            } else {
                isNotifSetup = true;
                notifTime = revengeRaceCategory.seAvailableTime;
            }
        }
        
        if (specialEvent4Category.currentActiveSE != null && specialEvent4Category.currentActiveSE.Notification == "TRUE" && specialEvent4Category.seAvailableTime != DateTime.MaxValue && specialEvent4Category.seAvailableTime > DateTime.Now) {
            if (isNotifSetup) {
                if (notifTime < specialEvent4Category.seAvailableTime) {
                    notifTime = specialEvent4Category.seAvailableTime;
                }
            } else {
                isNotifSetup = true;
                notifTime = specialEvent4Category.seAvailableTime;
            }
        }

        // The notification text comes from the "local_notif_specialEvents" constant. Without it,
        // no notification is registered, even if a slot qualifies.
        ConstantsData messageData = StickJsonData.Constants.Get("local_notif_specialEvents");
        if (messageData != null && isNotifSetup) {
            SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData{
                ID = "SpecialEvents",
                TriggerDate = notifTime,
                Title = "Stick Sprint",
                Message = messageData.Value
            });
        }
    }

    /// <summary>
    /// Fetches server data for the current elimination sprint. The request carries the track ID,
    /// the device's unique identifier and a personal-best time, sent as a JSON POST. On failure,
    /// the sentinel is cached and the slot is expired. On success, the reply is cached and parsed,
    /// and the slot is scheduled and shown. It needs an active elimination sprint when it starts.
    /// </summary>
    private IEnumerator SocialChallengeData()
    {
        SocialChallengeRequestSend requestData = new SocialChallengeRequestSend();
        requestData.trackId = elimRaceCategory.currentActiveSE.TrackID;
        requestData.userID = SystemInfo.deviceUniqueIdentifier;

		// An empty string means no saved ghost for the track. The parsed ghost is read only when
		// the string is not empty.
		string ghostJson = StickPlayerPrefs.GetString("pb_GhostData_" + elimRaceCategory.currentActiveSE.TrackID, string.Empty);
		GhostData pbGhost = JsonUtility.FromJson<GhostData>(ghostJson);
		if (ghostJson == string.Empty) {
			// Without a ghost, the time comes from the city's Elite sprint if its best result is
			// 1, then from Pro on the same condition. Otherwise it comes from Rookie, with no
			// check on its result.
			ResourceSprintData elite = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(elimRaceCategory.currentActiveSE.CityID, RacingLevel.Elite);
			if (elite.BestSprintResult == 1)
			{
				requestData.pbTime = elite.Times;
			}
			else
			{
				ResourceSprintData pro = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(elimRaceCategory.currentActiveSE.CityID, RacingLevel.Pro);
				if (pro.BestSprintResult == 1)
				{
					requestData.pbTime = pro.Times;
				}
				else
				{
					ResourceSprintData rookie = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(elimRaceCategory.currentActiveSE.CityID, RacingLevel.Rookie);
					requestData.pbTime = rookie.Times;
				}
			}
		} else {
        	requestData.pbTime = pbGhost.finishTime;
		}

        string jsonData = JsonUtility.ToJson(requestData);
        string sendAddy = string.Empty;
        string authCode = string.Empty;
        // Release builds use the production endpoint with an empty Authorization header. Other
        // builds use the development endpoint with a Basic Authorization header built from fixed
        // credentials.
        if (BuildInfo.IsReleaseBuild)
        {
            sendAddy = "https://www.sprint-api.example/api/sprint/social/event";
        }
        else
        {
            sendAddy = "https://dev1.sprint-api.example/api/sprint/social/event";
            authCode = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"));
        }
        
        // Put sends the JSON as it is (Post would form-encode it); the request stays a POST
        using (UnityWebRequest www = UnityWebRequest.Put(sendAddy, jsonData)) {
            www.method = "POST";
            // With the JSON content type, the server reads the raw body set by Put as JSON.
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("Authorization", authCode);
            // The coroutine waits here until the request finishes or fails.
            yield return www.Send();

            // A transport error and a literal "error" body are both treated as failure.
            if (www.isError || www.downloadHandler.text == "error")
            {
                // Writing the sentinel back means the next load or selection makes a new request
                // instead of reusing an old reply.
                StickPlayerPrefs.SetString("social_event_data", "FalseData");
                StickPlayerPrefs.Save(false, false);

                // Pending is cleared before the expiry so Update handles the slot normally again.
                // Completing as Expired then sets isInstantUnlock for its next event.
                elimRaceCategory.isPending = false;
                CompleteSpecialEvent(RaceFormats.Elimination_Race, SpecialEventCompletionMethod.Expired);
            }
            else
            {
                // The raw reply is cached, so LoadSpecialEventData and SetCurrentSpecialEvent can
                // use it without a request. The key is the same for every elimination event.
                StickPlayerPrefs.SetString("social_event_data", www.downloadHandler.text);
                StickPlayerPrefs.Save(false, false);

                elimRaceCategory.receiveData = JsonUtility.FromJson<SocialChallengeReceive>(www.downloadHandler.text);
                elimRaceCategory.isPending = false;

                // This is the scheduling step that SetCurrentSpecialEvent skipped while the slot
                // was pending. If the slot is already unlocked, its schedule is left as it is.
                if (!elimRaceCategory.isUnlocked)
                {
                    SpecialEventsScheduler(RaceFormats.Elimination_Race);
                }

                if (MetaMapManager.Instance != null)
                {
                    MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();
                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.SetupOffScreenIndicators();

                    // The helper check runs only while the main menu panel is visible in the
                    // hierarchy.
                    if (MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeInHierarchy)
                    {
                        MetaMapManager.Instance.mapUIMan.helperPanel.CheckHelperForActivatedScreen("map");
                    }
                }
            }
        }
    }
}
