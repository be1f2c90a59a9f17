/*
 * Tracks one special-event category: its active event, the schedule window in which it is
 * available, and a history of recently completed event IDs, all kept in StickPlayerPrefs under
 * keys built from categoryID. LoadAllSaveData must run first. It reads the category config for
 * categoryFormat, reloads the history and the active event, and works out the waiting, unlocked or
 * instant-unlock state from the saved available time. SetCurrentActiveSprint, CompleteSpecialEvent
 * and CancelSpecialEvent change the active event and rewrite its keys. UpdateSpecialEventSchedule,
 * ActivateSpecialEvent and SpecialEventSpedUp move the window by catExpire minutes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SpecialEventCategory
{
    public RaceFormats categoryFormat;
    public string categoryID;
    /// <summary>
    /// Completed event IDs, oldest first, stored under LastIDs_&lt;categoryID&gt;_&lt;index&gt;;
    /// CompleteSpecialEvent caps the list at backtrackIDCount by dropping the oldest entry.
    /// </summary>
    public List<string> lastIDs = new List<string>();
    [NonSerialized]
    public string categoryName;
    public ResourceSprintData currentActiveSE;
    public int backtrackIDCount;
    public int requiredSprintsWon;
    public bool isInWaitingTime;
    public bool isUnlocked;
    public bool isInstantUnlock;
    public bool isStarted;
    public bool isPending;
    public int failuresForActiveEvent;
    public DateTime seAvailableTime;
    public string seAvailableTimeString;
    public DateTime seExpiresTime;
    public string seExpiresTimeString;
    /// <summary>
    /// Length of one availability window in minutes, taken from catData.ExpireTime; it stays 0 if
    /// no config is found.
    /// </summary>
    private float catExpire;
    public float minutesForAd;
    public SocialChallengeReceive receiveData;

    public ResourceSpecialEventCategoryData catData;
    public CityBaseTileHandler cbthRef; // For removing active SE when completed/failed.

    public SpecialEventCategory()
    {

    }

    public void LoadAllSaveData()
    {
        // Only the flags and catData are reset; lastIDs is not cleared, so each call adds to what
        // the list already holds.
        catData = null;
        isInWaitingTime = false;
        isUnlocked = false;
        isInstantUnlock = false;
        isStarted = false;
        isPending = false;

        // Formats map to config keys se1 to se4; any other format leaves catData null.
        switch(categoryFormat)
        {
            case RaceFormats.Head_to_Head:
                catData = StickJsonData.SECategories.GetData<ResourceSpecialEventCategoryData>("se1");
            break;
            case RaceFormats.Elimination_Race:
                catData = StickJsonData.SECategories.GetData<ResourceSpecialEventCategoryData>("se2");
            break;
            case RaceFormats.Revenge_Race:
                catData = StickJsonData.SECategories.GetData<ResourceSpecialEventCategoryData>("se3");
            break;
            case RaceFormats.Special_Event_4:
             catData = StickJsonData.SECategories.GetData<ResourceSpecialEventCategoryData>("se4");
            break;
        }

        // Without config, catExpire, backtrackIDCount and minutesForAd keep their previous values.
        if (catData != null)
        {
                catExpire = catData.ExpireTime;
                this.backtrackIDCount = catData.LoopCount;
                minutesForAd = catData.TimePerAd;
        }

        // Reads slots 0 to backtrackIDCount-1 and skips missing ones, so the list can be shorter
        // than the slot range.
        for(int i=0; i<backtrackIDCount; i++)
        {
            string key = "LastIDs_" + categoryID + "_" + i;
            if(StickPlayerPrefs.HasKey(key))
            {
                lastIDs.Add(StickPlayerPrefs.GetString(key));
            }
        }

        string activeKey = "ActiveSpecialEvent_" + categoryID;
        
        if(StickPlayerPrefs.HasKey(activeKey))
        {
            string seID = StickPlayerPrefs.GetString(activeKey);
            switch(categoryFormat)
            {
                case RaceFormats.Head_to_Head:
                    currentActiveSE = StickJsonData.GetSpecialEvents(0).GetHead2Head(seID);
                break;
                case RaceFormats.Elimination_Race:
                    currentActiveSE = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(seID);
                    
                break;
                case RaceFormats.Revenge_Race:
                    currentActiveSE = StickJsonData.GetSpecialEvents(0).GetRevengeRace(seID);
                    
                break;
                case RaceFormats.Special_Event_4:
                    currentActiveSE = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(seID);
                    
                 break;
                 default:

                 break;
            }

            // A stored DateTime.MaxValue marks an instant unlock; both times are then reset to
            // MinValue.
            seAvailableTime = StickPlayerPrefs.GetDate(categoryID + "AvailableTime", DateTime.MinValue);
            if(seAvailableTime == DateTime.MaxValue)
            {
                seAvailableTime = DateTime.MinValue;
                seExpiresTime = DateTime.MinValue;
                isInstantUnlock = true;
            }
            else if(seAvailableTime != DateTime.MinValue)
            {
                seExpiresTime = seAvailableTime.AddMinutes(catExpire);

                TimeSpan ts = seExpiresTime - DateTime.Now;

                if(ts.TotalMinutes < 0)
                {
                    // When expiry is more than one full window in the past, it is pulled forward
                    // by the remainder. For example, catExpire 60 and 150 minutes overdue give
                    // -150 % 60 = -30, so expiry becomes 30 minutes ago; 40 minutes overdue is
                    // left as is. seAvailableTime is not changed.
                    if(ts.TotalMinutes < -catExpire)
                    {
                        float mod = (float)ts.TotalMinutes%catExpire;
                        seExpiresTime = DateTime.Now.AddMinutes(mod);
                    }
                }

                // An active event whose window has opened is either expired (instant unlock) or
                // running (unlocked, shard rolled); otherwise the category waits.
                if(currentActiveSE != null && seAvailableTime <= DateTime.Now)
                {
                    if(seExpiresTime <= DateTime.Now)
                    {
                        isInstantUnlock = true;
                    }
                    else
                    {
                        isUnlocked = true;
                        SetupSkinShardReward();
                    }
                }
                else
                {
                    isInWaitingTime = true;
                }

                // With no completed history, the category unlocks instantly regardless of timing.
                if(lastIDs.Count == 0)
                {
                    isInstantUnlock = true;
                }
            }
            else
            {
                // An active event with no saved time unlocks instantly. With catExpire 60, it
                // becomes available 59 minutes from now and expires a minute ago.
                isInstantUnlock = true;
                seAvailableTime = DateTime.Now.AddMinutes(this.catExpire-1f);
                seExpiresTime = DateTime.Now.AddMinutes(-1f);
            }
            
        }
        else
        {
            // MaxValue in both times means no schedule, which UpdateSpecialEventSchedule and
            // ActivateSpecialEvent check for.
            seAvailableTime = DateTime.MaxValue;
            seExpiresTime = DateTime.MaxValue;
            if(lastIDs.Count == 0)
            {
                isInstantUnlock = true;
            }
        }

        ConstantsData dat = null;
        // Name keys are numbered differently from the config keys: Revenge_Race uses _1 and
        // Head_to_Head uses _3.
        switch(categoryFormat)
        {
            case RaceFormats.Revenge_Race:
            dat = StickJsonData.Constants.Get("specialEventName_1");
            break;
            case RaceFormats.Elimination_Race:
            dat = StickJsonData.Constants.Get("specialEventName_2");
            break;
            case RaceFormats.Head_to_Head:
            dat = StickJsonData.Constants.Get("specialEventName_3");
            break;
            case RaceFormats.Special_Event_4:
            dat = StickJsonData.Constants.Get("specialEventName_4");
            break;
            
        }

        if(dat != null)
        {
            categoryName = dat.Value;
        }

        failuresForActiveEvent = StickPlayerPrefs.GetInt("ActiveSEFailures_" + categoryID, 0);
    }

    public void SetCurrentActiveSprint(ResourceSprintData sd, CityBaseTileHandler cityRef)
    {
        currentActiveSE = sd;

        string activeKey = "ActiveSpecialEvent_" + categoryID;
        // sd must not be null, since its SprintEventID is read here and below.
        StickPlayerPrefs.SetString(activeKey, currentActiveSE.SprintEventID);

        cbthRef = cityRef;

        // Removes the new active ID from the history, then rewrites it from slot 0 so there are no
        // gaps. For example, [a,b,c] with b activated becomes [a,c] in slots 0 and 1, and slot 2
        // is deleted.
        lastIDs.RemoveAll(x => x == currentActiveSE.SprintEventID);

        for(int i=0; i<lastIDs.Count; i++)
        {
            string key = "LastIDs_" + categoryID + "_" + i;
            StickPlayerPrefs.SetString(key, lastIDs[i]);
        }
        StickPlayerPrefs.DeleteKey("LastIDs_" + categoryID + "_" + lastIDs.Count);
    }

    public void UpdateSpecialEventSchedule()
    {
        // With a schedule and nothing pending, the window shifts forward by one catExpire;
        // 10:00-11:00 becomes 11:00-12:00 for 60 minutes. Otherwise ActivateSpecialEvent handles
        // it and returns before the flag changes and save below.
        if(seExpiresTime != System.DateTime.MaxValue && !isPending)
        {
            seAvailableTime = seExpiresTime;
            seExpiresTime = seAvailableTime.AddMinutes(catExpire);
        }
        else
        {
            // unlocks the event and saves its time
            ActivateSpecialEvent(true);
            return;
        }
        // isInstantUnlock is read but not cleared here, so it decides every later shift until
        // ActivateSpecialEvent clears it.
        if(isInstantUnlock)
        {
            SetupSkinShardReward();
            isUnlocked = true;
            isInWaitingTime = false;
        }
        else
        {
            isUnlocked = false;
            isInWaitingTime = true;
        }

        // Only the available time is stored; LoadAllSaveData recomputes expiry from it.
        StickPlayerPrefs.SetDate(categoryID + "AvailableTime", seAvailableTime);
        
        StickPlayerPrefs.Save(false, false);

    }

    public void EventStarted()
    {
        if(currentActiveSE != null)
        {
            // isStarted is set only in memory and only while an event is active; it is not
            // persisted here.
            if(!isStarted)
            {
                isStarted = true;
            }
        }
        
    }

    public void CancelSpecialEvent()
    {
        // Cancelling clears the active event and failure count but keeps the history, the HasShard
        // flag and the schedule times. CompleteSpecialEvent resets all of these.
        if(currentActiveSE != null)
        {
            if(!string.IsNullOrEmpty(currentActiveSE.SprintEventID))
            {
                StickPlayerPrefs.DeleteKey("ActiveSpecialEvent_" + categoryID);
                StickPlayerPrefs.DeleteKey("ActiveSEFailures_" + categoryID);

                currentActiveSE = null;
                receiveData = null;
                StickPlayerPrefs.SetString("social_event_data", "FalseData");

                failuresForActiveEvent = 0;

                if(cbthRef != null)
                {
                    cbthRef.activeSpecialEvent = null;
                    cbthRef = null;
                }

                StickPlayerPrefs.Save(false, false);
            }
        }
    }

    public void CompleteSpecialEvent()
    {
         if(currentActiveSE != null)
        {
            if(!string.IsNullOrEmpty(currentActiveSE.SprintEventID))
            {
                // The history works as a queue capped at backtrackIDCount. With a cap of 3,
                // [a,b,c] becomes [b,c,d] when d completes.
                if(lastIDs.Count >= backtrackIDCount)
                {
                    lastIDs.RemoveAt(0);
                }

                lastIDs.Add(currentActiveSE.SprintEventID);

                for(int i=0; i<lastIDs.Count; i++)
                {
                    string key = "LastIDs_" + categoryID + "_" + i;
                    StickPlayerPrefs.SetString(key, lastIDs[i]);
                }

                StickPlayerPrefs.DeleteKey("ActiveSpecialEvent_" + categoryID);
                StickPlayerPrefs.DeleteKey(categoryID + "StartedTime");
                // Clearing HasShard lets the next activation roll a new shard reward.
                StickPlayerPrefs.SetBool(categoryFormat + "HasShard", false);
                StickPlayerPrefs.DeleteKey("ActiveSEFailures_" + categoryID);

                currentActiveSE = null;
                StickPlayerPrefs.SetString("social_event_data", "FalseData");

                // All state flags are cleared, so the category is neither waiting nor unlocked
                // until a schedule method runs.
                isInWaitingTime = false;
                isUnlocked = false;
                isStarted = false;
                isInstantUnlock = false;
                failuresForActiveEvent = 0;

                if(cbthRef != null)
                {
                    cbthRef.activeSpecialEvent = null;
                    cbthRef = null;
                }

                StickPlayerPrefs.Save(false, false);
            }
        }
    }

    public void ActivateSpecialEvent(bool updateTimers)
    {
        // The shard is rolled before the timers change; see SetupSkinShardReward for its
        // precondition.
        SetupSkinShardReward();
        isInWaitingTime = false;
        isUnlocked = true;

        if(updateTimers)
        {
            // A scheduled, non-instant category advances by one window. Otherwise a new window
            // starts now: at 14:00 with catExpire 60, it runs 14:00 to 15:00.
            if(seExpiresTime != System.DateTime.MaxValue && !isInstantUnlock)
            {
                seAvailableTime = seExpiresTime;
                seExpiresTime = seExpiresTime.AddMinutes(catExpire);
                StickPlayerPrefs.SetDate(categoryID + "AvailableTime", seAvailableTime);
            }
            else
            {

                seAvailableTime = DateTime.Now;
                StickPlayerPrefs.SetDate(categoryID + "AvailableTime", seAvailableTime);
                seExpiresTime = seAvailableTime.AddMinutes(catExpire);

            }
        }

        StickPlayerPrefs.Save(false, false);
        // isInstantUnlock is cleared only after saving, so the next UpdateSpecialEventSchedule
        // puts the category into waiting time.
        isInstantUnlock = false;
    }

    public void SetupSkinShardReward()
    {
        // The per-format HasShard flag limits the roll to once until CompleteSpecialEvent clears
        // it. currentActiveSE must be set while the flag is false, because it is dereferenced
        // without a null check.
        if(!StickPlayerPrefs.GetBool(categoryFormat + "HasShard", false))
        {
            if(!String.IsNullOrEmpty(currentActiveSE.SkinOddsReward))
            {
                ResourceSkinOddsData gachaData = SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.GachaPartItemForSkinOdds(currentActiveSE.SkinOddsReward);
                // The result is stored under the event's own RaceFormat key, while the flag uses
                // categoryFormat.
                StickPlayerPrefs.SetString(currentActiveSE.RaceFormat + "SkinShardOdds", gachaData.RewardID);
                StickPlayerPrefs.SetBool(categoryFormat + "HasShard", true);
            }
        }
    }

    /// <summary>
    /// Restarts the window at the current time without touching the state flags and without calling
    /// Save.
    /// </summary>
    public void SpecialEventSpedUp()
    {
        seAvailableTime = DateTime.Now;
        seExpiresTime = seAvailableTime.AddMinutes(catExpire);
        StickPlayerPrefs.SetDate(categoryID + "AvailableTime", seAvailableTime);
    }

    public void AttemptFailed()
    {
        // The count persists across sessions until CancelSpecialEvent or CompleteSpecialEvent
        // deletes it.
        failuresForActiveEvent += 1;
        StickPlayerPrefs.SetInt("ActiveSEFailures_" + categoryID, failuresForActiveEvent);
        StickPlayerPrefs.Save(false, false);
    }

    public bool CanFastTrackWithAd()
    {
        // Falls back to the first reward ID for formats not listed.
        string fastTrackReward = "fast_track_special_event_1";
        switch(this.categoryFormat)
        {
            case RaceFormats.Head_to_Head:
                fastTrackReward = "fast_track_special_event_1";
            break;
            case RaceFormats.Elimination_Race:
                fastTrackReward = "fast_track_special_event_2";
            break;
            case RaceFormats.Revenge_Race:
                fastTrackReward = "fast_track_special_event_3";
            break;
            case RaceFormats.Special_Event_4:
                fastTrackReward = "fast_track_special_event_4";
             break;
        }
        
        // Offered only while waiting and within minutesForAd of opening. With 30 minutes and
        // opening at 12:00, it returns true from 11:30 if a rewarded video can be watched.
        if(isInWaitingTime && DateTime.Now >= (seAvailableTime - TimeSpan.FromMinutes(this.minutesForAd)))
        {
            if(SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo(fastTrackReward))
            {
                return true;
            }
        }

        return false;
    }

}
