/*
 * Builds and refreshes a list of skin quest entries, one for each quest row in the static quest
 * data, and works out how far the player has got on each. SetupSkinQuests builds the list once,
 * and UpdateQuests refreshes the same entries later. Both copy the owned and purchased flags from
 * the player profile. Both then call UpdateQuestProgress before CheckQuestProgress, because the
 * readiness check only reads the achieved flags that the progress step has just written.
 * GetQuestForSkinID and IsAQuestReadyToCollect are read-only queries over the list and return
 * whatever the last refresh left behind.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps all quest state in the single allQuests list. Every value it reads comes through
/// SpeedwayGameManager.Instance: the player profile, the events manager and the progress manager.
/// </summary>
public class SkinQuestsManager : MonoBehaviour
{
    /// <summary>
    /// Holds one entry per quest data row, including rows whose data came back null. Those entries
    /// are skipped by the refresh loops and by GetQuestForSkinID.
    /// </summary>
    public List<SkinQuestReference> allQuests = new List<SkinQuestReference>();
    /// <summary>
    /// Appends a new entry for every quest data row and never clears allQuests first. A second call
    /// would therefore add a second set of entries, so later refreshes go through UpdateQuests,
    /// which reuses the existing entries.
    /// </summary>
    public void SetupSkinQuests()
    {
        for (int s = 0; s < StickJsonData.Quests.DataCount; s++)
        {
            var questRef = new SkinQuestReference();

            // GetData may return null for a row. The entry is still added to the list, but nothing
            // else is filled in for it.
            questRef.questDataRef = StickJsonData.Quests.GetData<ResourceQuestsData>(s);
            // The entry is added before the null check. This keeps allQuests index s matched to
            // data row s, as long as the list was empty when this method started.
            allQuests.Add(questRef);
            if (questRef.questDataRef != null)
            {
                // Owned skins are stored as strings, so the numeric SkinID is turned into text
                // before the exact comparison. For example, SkinID 7 matches only the entry "7".
                if (SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Exists(x => x == questRef.questDataRef.SkinID.ToString()))
                {
                    questRef.questCollected = true;
                }
                else
                {
                    questRef.questCollected = false;
                }

                // Uses the same string match as the owned check, but against the separate
                // purchased list. A skin can therefore be marked owned, purchased, both or
                // neither.
                if (SpeedwayGameManager.Instance.sprintPlayerProfile.purchasedVehicleSkinIDs.Exists(x => x == questRef.questDataRef.SkinID.ToString()))
                {
                    questRef.questPurchased = true;
                }
                else
                {
                    questRef.questPurchased = false;
                }

                // The order matters here: CheckQuestProgress reads the achieved_1..3 flags that
                // UpdateQuestProgress has just set.
                UpdateQuestProgress(questRef);
                CheckQuestProgress(questRef);
            }
        }
    }

    /// <summary>
    /// Re-runs the setup work on the existing entries without adding new ones. This picks up
    /// changes to the profile and stats since the last call.
    /// </summary>
    public void UpdateQuests()
    {
        for (int s = 0; s < allQuests.Count; s++)
        {
            // Entries whose quest data was null during setup stay in the list but are skipped here
            // every time.
            if (allQuests[s].questDataRef != null)
            {
                if (SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Exists(x => x == allQuests[s].questDataRef.SkinID.ToString()))
                {
                    allQuests[s].questCollected = true;
                }
                else
                {
                    allQuests[s].questCollected = false;
                }

                if (SpeedwayGameManager.Instance.sprintPlayerProfile.purchasedVehicleSkinIDs.Exists(x => x == allQuests[s].questDataRef.SkinID.ToString()))
                {
                    allQuests[s].questPurchased = true;
                }
                else
                {
                    allQuests[s].questPurchased = false;
                }

                // Progress must be recomputed first, so that the readiness check works from
                // current achieved flags rather than stale ones.
                UpdateQuestProgress(allQuests[s]);
                CheckQuestProgress(allQuests[s]);
            }

        }

    }

    /// <summary>
    /// Fills the three requirement slots of one quest. Each slot reads its own type string, sprint,
    /// city and target. Every slot uses the same set of case labels, and they differ only in the
    /// _1/_2/_3 suffix. The caller must pass an entry whose questDataRef is not null.
    /// </summary>
    public void UpdateQuestProgress(SkinQuestReference qRef)
    {
        ResourceSprintData rtb;
        // The lookup result is only used by the BEAT and TIME cases. It may be null, and those
        // cases then mark the slot as not achieved.
        rtb = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(qRef.questDataRef.QuestSprint_1);

        // The match is exact and case-sensitive. A type string that matches no label, including an
        // empty one, leaves statType_1, questProgress_1 and achieved_1 as they were before the
        // call.
        switch (qRef.questDataRef.QuestType_1)
        {
            case "BEAT":
                qRef.statType_1 = QuestType.Beat;
                if (rtb != null)
                {
                    // Progress here is the best finishing result recorded for the quest's sprint.
                    // Only a best result of 1 counts as achieved: a best of 1 passes, while a best
                    // of 2 fails.
                    qRef.questProgress_1 = rtb.BestSprintResult;
                    if (rtb.BestSprintResult == 1)
                    {
                        qRef.achieved_1 = true;
                    }
                    else
                    {
                        qRef.achieved_1 = false;
                    }
                }
                else
                {
                    // When the sprint is not found, questProgress_1 keeps whatever value it had
                    // before; only the flag is cleared.
                    qRef.achieved_1 = false;
                }
                break;
            case "TIME":
                qRef.statType_1 = QuestType.Time;
                if (rtb != null)
                {
                    // The non-null sprint lookup only lets this case go ahead. The time itself
                    // comes from a different chain: the quest's city gives its Elite-level sprint,
                    // that sprint gives its resource data, that gives a TrackID, and the progress
                    // manager gives the personal best on that track.
                    var sprintTB = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Elite).SprintID).TrackID;
                    var trackTime = SpeedwayGameManager.Instance.progressMan.GetTrackPB(sprintTB);
                    qRef.questProgress_1 = trackTime;
                    // Lower is better, so the test is inclusive at or below the target. A personal
                    // best of 45 against a target of 50 is achieved; 50 against 50 also passes.
                    if (trackTime <= qRef.questDataRef.QuestTarget_1)
                    {
                        qRef.achieved_1 = true;
                    }
                    else
                    {
                        qRef.achieved_1 = false;
                    }
                }
                else
                {
                    qRef.achieved_1 = false;
                }
                break;
            case "XP":
                qRef.statType_1 = QuestType.XP;
                // Reads a single tracked stat with event id 0 and compares it with the target,
                // inclusive. For example, a value of 12 against a target of 10 is achieved.
                qRef.questProgress_1 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.XP_Level, VehicleType.None, 0);
                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }
                break;
            case "STARS":
                qRef.statType_1 = QuestType.Stars;
                // Progress is reset to zero before summing. Without the reset, each refresh would
                // add onto the total from the previous call.
                qRef.questProgress_1 = 0;

                // Adds up the three completion stats, each read with event id 0. For example,
                // counts of 3, 2 and 1 give 6, which meets a target of 5.
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, 0);
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, 0);
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, 0);

                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }

                break;
            case "CRASH":
                qRef.statType_1 = QuestType.Crash;
                qRef.questProgress_1 = 0;

                // Counts crashes only in the quest's city. It looks up that city's Rookie, Pro and
                // Elite sprints and adds the Crashed stat tracked for each sprint id.
                var eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Rookie).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Pro).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Elite).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                // The test is inclusive, so reaching exactly the target count is enough to achieve
                // the slot.
                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }


                break;
            case "COMPLETE":
                qRef.statType_1 = QuestType.Complete;
                qRef.questProgress_1 = 0;

                // Unlike STARS, each level's completion stat is read for that city's sprint at the
                // same level. Only completions in the quest's city count toward the total.
                var eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Rookie).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Pro).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_1, RacingLevel.Elite).SprintID;
                qRef.questProgress_1 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, eveID);

                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }

                break;
            case "SHARE":
                qRef.statType_1 = QuestType.Share;
                // Compares the tracked GIF sharing count with the target, inclusive.
                qRef.questProgress_1 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Sharing_GIF, VehicleType.None, 0);
                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }
                break;
            case "COLLECT":
                qRef.statType_1 = QuestType.Collect;
                // Compares the tracked daily gacha stat, read with event id 0, against the target,
                // inclusive.
                qRef.questProgress_1 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.RV_DailyGacha, VehicleType.None, 0);
                if (qRef.questProgress_1 >= qRef.questDataRef.QuestTarget_1)
                {
                    qRef.achieved_1 = true;
                }
                else
                {
                    qRef.achieved_1 = false;
                }
                break;
        }

        // The second slot follows the same rules as the first, using the _2 sprint, city, type and
        // target, and it writes only the _2 fields.
        ResourceSprintData rtb2;
        rtb2 = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(qRef.questDataRef.QuestSprint_2);

        // As in the first slot, a type string that matches no label leaves the _2 fields
        // unchanged.
        switch (qRef.questDataRef.QuestType_2)
        {
            case "BEAT":
                qRef.statType_2 = QuestType.Beat;
                if (rtb2 != null)
                {
                    qRef.questProgress_2 = rtb2.BestSprintResult;
                    if (rtb2.BestSprintResult == 1)
                    {
                        qRef.achieved_2 = true;
                    }
                    else
                    {
                        qRef.achieved_2 = false;
                    }
                }
                else
                {
                    qRef.achieved_2 = false;
                }
                break;
            case "TIME":
                qRef.statType_2 = QuestType.Time;
                if (rtb2 != null)
                {
                    // The time again comes from the city's Elite sprint track, not from
                    // QuestSprint_2. The null check above only lets this case go ahead.
                    var sprintTB = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Elite).SprintID).TrackID;
                    var trackTime = SpeedwayGameManager.Instance.progressMan.GetTrackPB(sprintTB);
                    qRef.questProgress_2 = trackTime;
                    if (trackTime <= qRef.questDataRef.QuestTarget_2)
                    {
                        qRef.achieved_2 = true;
                    }
                    else
                    {
                        qRef.achieved_2 = false;
                    }
                }
                else
                {
                    qRef.achieved_2 = false;
                }
                break;
            case "XP":
                qRef.statType_2 = QuestType.XP;
                qRef.questProgress_2 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.XP_Level, VehicleType.None, 0);
                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }
                break;
            case "STARS":
                qRef.statType_2 = QuestType.Stars;
                // Reset before summing, so repeated refreshes do not build on the earlier total.
                qRef.questProgress_2 = 0;

                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, 0);
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, 0);
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, 0);

                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }

                break;
            case "CRASH":
                qRef.statType_2 = QuestType.Crash;
                qRef.questProgress_2 = 0;

                var eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Rookie).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Pro).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Elite).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }


                break;
            case "COMPLETE":
                qRef.statType_2 = QuestType.Complete;
                qRef.questProgress_2 = 0;

                var eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Rookie).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Pro).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_2, RacingLevel.Elite).SprintID;
                qRef.questProgress_2 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, eveID);

                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }

                break;
            case "SHARE":
                qRef.statType_2 = QuestType.Share;
                qRef.questProgress_2 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Sharing_GIF, VehicleType.None, 0);
                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }
                break;
            case "COLLECT":
                qRef.statType_2 = QuestType.Collect;
                qRef.questProgress_2 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.RV_DailyGacha, VehicleType.None, 0);
                if (qRef.questProgress_2 >= qRef.questDataRef.QuestTarget_2)
                {
                    qRef.achieved_2 = true;
                }
                else
                {
                    qRef.achieved_2 = false;
                }
                break;
        }
        // The third slot follows the same rules as the first two, using the _3 sprint, city, type
        // and target, and it writes only the _3 fields.
        ResourceSprintData rtb3;
        rtb3 = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(qRef.questDataRef.QuestSprint_3);

        // As in the other slots, a type string that matches no label leaves the _3 fields
        // unchanged.
        switch (qRef.questDataRef.QuestType_3)
        {
            case "BEAT":
                qRef.statType_3 = QuestType.Beat;
                if (rtb3 != null)
                {
                    qRef.questProgress_3 = rtb3.BestSprintResult;
                    if (rtb3.BestSprintResult == 1)
                    {
                        qRef.achieved_3 = true;
                    }
                    else
                    {
                        qRef.achieved_3 = false;
                    }
                }
                else
                {
                    qRef.achieved_3 = false;
                }
                break;
            case "TIME":
                qRef.statType_3 = QuestType.Time;
                if (rtb3 != null)
                {
                    // The personal best is read from the track of the city's Elite sprint. The
                    // rtb3 null check only lets this case go ahead.
                    var sprintTB = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Elite).SprintID).TrackID;
                    var trackTime = SpeedwayGameManager.Instance.progressMan.GetTrackPB(sprintTB);
                    qRef.questProgress_3 = trackTime;
                    if (trackTime <= qRef.questDataRef.QuestTarget_3)
                    {
                        qRef.achieved_3 = true;
                    }
                    else
                    {
                        qRef.achieved_3 = false;
                    }
                }
                else
                {
                    qRef.achieved_3 = false;
                }
                break;
            case "XP":
                qRef.statType_3 = QuestType.XP;
                qRef.questProgress_3 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.XP_Level, VehicleType.None, 0);
                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }
                break;
            case "STARS":
                qRef.statType_3 = QuestType.Stars;
                // Reset before summing, so repeated refreshes do not build on the earlier total.
                qRef.questProgress_3 = 0;

                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, 0);
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, 0);
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, 0);

                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }

                break;
            case "CRASH":
                qRef.statType_3 = QuestType.Crash;
                qRef.questProgress_3 = 0;

                var eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Rookie).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Pro).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                eventID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Elite).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Crashed, VehicleType.None, eventID);

                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }


                break;
            case "COMPLETE":
                qRef.statType_3 = QuestType.Complete;
                qRef.questProgress_3 = 0;

                var eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Rookie).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Rookie_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Pro).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Pro_Complete, VehicleType.None, eveID);

                eveID = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(qRef.questDataRef.QuestCity_3, RacingLevel.Elite).SprintID;
                qRef.questProgress_3 += SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Elite_Complete, VehicleType.None, eveID);

                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }

                break;
            case "SHARE":
                qRef.statType_3 = QuestType.Share;
                qRef.questProgress_3 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Sharing_GIF, VehicleType.None, 0);
                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }
                break;
            case "COLLECT":
                qRef.statType_3 = QuestType.Collect;
                qRef.questProgress_3 = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.RV_DailyGacha, VehicleType.None, 0);
                if (qRef.questProgress_3 >= qRef.questDataRef.QuestTarget_3)
                {
                    qRef.achieved_3 = true;
                }
                else
                {
                    qRef.achieved_3 = false;
                }
                break;
        }
    }

    /// <summary>
    /// Sets questReadyToCollect from the three achieved flags. Any slot whose description is empty
    /// counts as met. Call this after UpdateQuestProgress so the flags are current.
    /// </summary>
    public void CheckQuestProgress(SkinQuestReference qRef)
    {
        bool req1 = false;
        bool req2 = false;
        bool req3 = false;

        // An empty description marks a slot the quest does not use, so it never blocks readiness.
        if (qRef.questDataRef.QuestDescription_1 != string.Empty)
        {
            if (qRef.achieved_1)
            {
                req1 = true;
            }
            else
            {
                req1 = false;
            }
        }
        else
        {
            req1 = true;
        }

        if (qRef.questDataRef.QuestDescription_2 != string.Empty)
        {
            if (qRef.achieved_2)
            {
                req2 = true;
            }
            else
            {
                req2 = false;
            }
        }
        else
        {
            req2 = true;
        }

        if (qRef.questDataRef.QuestDescription_3 != string.Empty)
        {
            if (qRef.achieved_3)
            {
                req3 = true;
            }
            else
            {
                req3 = false;
            }
        }
        else
        {
            req3 = true;
        }

        // Every slot must pass. For example, with slots 1 and 2 described and slot 3 empty,
        // achieved_1 true and achieved_2 false give false.
        if (req1 && req2 && req3)
        {
            qRef.questReadyToCollect = true;
        }
        else
        {
            qRef.questReadyToCollect = false;
        }

    }

    /// <summary>
    /// Returns the first entry whose skin id matches, or null when none does. Entries with null
    /// quest data are skipped, so they can never match.
    /// </summary>
    public SkinQuestReference GetQuestForSkinID(int sID)
    {
        // The null check comes first, so entries with no quest data are skipped before SkinID is
        // read.
        return allQuests.Find(x => x.questDataRef != null && x.questDataRef.SkinID == sID);
    }

    /// <summary>
    /// Reports whether any entry is currently marked ready to collect, based only on the flags from
    /// the last Setup or Update pass.
    /// </summary>
    public bool IsAQuestReadyToCollect()
    {
        bool toReturn = false;

        // The loop has no early exit: any single ready entry makes the result true. An empty list,
        // or one with no ready entries, returns false.
        for (int s = 0; s < allQuests.Count; s++)
        {
            if (allQuests[s].questReadyToCollect)
            {
                toReturn = true;
            }
        }

        return toReturn;
    }
}
