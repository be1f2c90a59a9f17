/*
 * Builds one record per achievement in the loaded JSON data, restores which of its three tiers
 * were already collected from saved prefs, and maps its type string to a tracked stat. A progress
 * check reads that stat from the player profile and marks at most one tier as ready to collect,
 * always the lowest uncollected one. Collecting a ready tier saves it, grants currency and XP,
 * logs an analytics event, then checks again so the next tier can become ready.
 * LoadAchievementProgress must run before the other methods, because they all search
 * allAchievements.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsManager : MonoBehaviour
{
	/// <summary>
	/// Filled by LoadAchievementProgress in data order; lookups by stat type use Find, so only the
	/// first entry with a given type is ever updated or collected.
	/// </summary>
	public List<AchievementReference> allAchievements = new List<AchievementReference>();

	public void LoadAchievementProgress()
	{
		// Clearing first means a reload rebuilds the list instead of appending duplicates.
		allAchievements.Clear();
		for (int x = 0; x < StickJsonData.Achievements.DataCount; x++)
		{
			AchievementReference achievementReference = new AchievementReference();
			achievementReference.achieveDataRef = StickJsonData.Achievements.GetData<ResourceAchievementData>(x);
			// Each key joins the tier number and the achievement ID, e.g. tier 2 of ID "x" reads
			// "AchievementCollected_2_x"; a missing key counts as not collected.
			achievementReference.collected1 = StickPlayerPrefs.GetBool("AchievementCollected_1_" + achievementReference.achieveDataRef.AchievementID, false);
			achievementReference.collected2 = StickPlayerPrefs.GetBool("AchievementCollected_2_" + achievementReference.achieveDataRef.AchievementID, false);
			achievementReference.collected3 = StickPlayerPrefs.GetBool("AchievementCollected_3_" + achievementReference.achieveDataRef.AchievementID, false);
			// A type string with no matching case leaves achieveType unassigned by this switch.
			switch (achievementReference.achieveDataRef.Type)
			{
			case "crash":
				achievementReference.achieveType = StatTrackingActionType.Crashed;
				break;
			case "jump":
				achievementReference.achieveType = StatTrackingActionType.Jump;
				break;
			case "turn_left":
				achievementReference.achieveType = StatTrackingActionType.Turn_Left;
				break;
			case "turn_right":
				achievementReference.achieveType = StatTrackingActionType.Turn_Right;
				break;
			case "city":
				achievementReference.achieveType = StatTrackingActionType.City_Unlocked;
				break;
			case "base":
				achievementReference.achieveType = StatTrackingActionType.Base_Unlocked;
				break;
			case "base_connections":
				achievementReference.achieveType = StatTrackingActionType.City_Base_Connection;
				break;
			case "distance":
				achievementReference.achieveType = StatTrackingActionType.Distance;
				break;
			case "rookie":
				achievementReference.achieveType = StatTrackingActionType.Rookie_Complete;
				break;
			case "pro":
				achievementReference.achieveType = StatTrackingActionType.Pro_Complete;
				break;
			case "elite":
				achievementReference.achieveType = StatTrackingActionType.Elite_Complete;
				break;
			case "ultimate":
				achievementReference.achieveType = StatTrackingActionType.SpecialEvent1_Complete;
				break;
			case "head2head":
				achievementReference.achieveType = StatTrackingActionType.SpecialEvent2_Complete;
				break;
			case "revenge":
				achievementReference.achieveType = StatTrackingActionType.SpecialEvent3_Complete;
				break;
			case "risky":
				achievementReference.achieveType = StatTrackingActionType.SpecialEvent4_Complete;
				break;
			}
			// Ready flags are computed against current stats straight away, so a tier reached
			// earlier but never collected shows as ready again after a load.
			CheckCollectStatus(achievementReference);
			allAchievements.Add(achievementReference);
		}
	}

	/// <summary>
	/// Re-evaluates the achievement tied to a stat after that stat changes; a stat with no
	/// achievement is ignored.
	/// </summary>
	public void UpdateAchievementStatus(StatTrackingActionType sType)
	{
		AchievementReference achievementReference = allAchievements.Find((AchievementReference x) => x.achieveType == sType);
		if (achievementReference != null)
		{
			CheckCollectStatus(achievementReference);
		}
	}

	public void CheckCollectStatus(AchievementReference aRef)
	{
		// Reads the stat's overall value, with no vehicle type and 0 as the last argument.
		float trackedStatValue = SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(aRef.achieveType, VehicleType.None, 0);
		collectAchievementStatus(aRef, trackedStatValue);
	}

	private void collectAchievementStatus(AchievementReference aRef, float progress)
	{
		// Only the lowest uncollected tier is compared: with targets 10/50/100, progress 60 and
		// tier 1 uncollected, tier 1 becomes ready even though tier 2's target is also met.
		// Platform progress is reported only while tier 1 is uncollected. Once all three tiers are
		// collected no branch runs and the flags stay as they are.
		if (!aRef.collected1)
		{
			if (progress >= aRef.achieveDataRef.Target1)
			{
				setAchievementReadyToCollect(1, aRef);
			}
			SpeedwayGameManager.Instance.apisdkMan.socialHandler.ReportAchievementProgress(aRef.achieveDataRef.AchievementID, progress, 1);
		}
		else if (!aRef.collected2)
		{
			if (progress >= aRef.achieveDataRef.Target2)
			{
				setAchievementReadyToCollect(2, aRef);
			}
		}
		else if (!aRef.collected3 && progress >= aRef.achieveDataRef.Target3)
		{
			setAchievementReadyToCollect(3, aRef);
		}
	}

	private void setAchievementReadyToCollect(int level, AchievementReference aRef)
	{
		// All three flags are cleared first so that one tier at most is ready at a time; a level
		// outside 1 to 3 leaves none set.
		aRef.readyToCollect1 = false;
		aRef.readyToCollect2 = false;
		aRef.readyToCollect3 = false;
		switch (level)
		{
		case 1:
			aRef.readyToCollect1 = true;
			break;
		case 2:
			aRef.readyToCollect2 = true;
			break;
		case 3:
			aRef.readyToCollect3 = true;
			break;
		}
	}

	/// <summary>
	/// Collects only the one ready tier, checked in the order 1, 2, 3, and writes its prefs key as
	/// true so that LoadAchievementProgress restores it as collected.
	/// </summary>
	public void CollectAchievement(StatTrackingActionType stat)
	{
		AchievementReference achievementReference = allAchievements.Find((AchievementReference x) => x.achieveType == stat);
		if (achievementReference == null)
		{
			return;
		}
		if (achievementReference.readyToCollect1)
		{
			achievementReference.readyToCollect1 = false;
			achievementReference.collected1 = true;
			StickPlayerPrefs.SetBool("AchievementCollected_1_" + achievementReference.achieveDataRef.AchievementID, true);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(achievementReference.achieveDataRef.CurrencyType_1, achievementReference.achieveDataRef.Reward1, "Achievement", achievementReference.achieveDataRef.AchievementID);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, achievementReference.achieveDataRef.XPReward_1, "Achievement", achievementReference.achieveDataRef.AchievementID);
			AnalyticsManager.Instance.LogEventWithParameters("Achievement_Unlocked", new Dictionary<string, string>
			{
				{
					"AchievementID",
					achievementReference.achieveDataRef.AchievementID
				},
				{
					"AchievementLevel",
					"1"
				}
			}, true);
		}
		else if (achievementReference.readyToCollect2)
		{
			achievementReference.readyToCollect2 = false;
			achievementReference.collected2 = true;
			StickPlayerPrefs.SetBool("AchievementCollected_2_" + achievementReference.achieveDataRef.AchievementID, true);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(achievementReference.achieveDataRef.CurrencyType_2, achievementReference.achieveDataRef.Reward2, "Achievement", achievementReference.achieveDataRef.AchievementID);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, achievementReference.achieveDataRef.XPReward_2, "Achievement", achievementReference.achieveDataRef.AchievementID);
			AnalyticsManager.Instance.LogEventWithParameters("Achievement_Unlocked", new Dictionary<string, string>
			{
				{
					"AchievementID",
					achievementReference.achieveDataRef.AchievementID
				},
				{
					"AchievementLevel",
					"2"
				}
			}, true);
		}
		else if (achievementReference.readyToCollect3)
		{
			achievementReference.readyToCollect3 = false;
			achievementReference.collected3 = true;
			StickPlayerPrefs.SetBool("AchievementCollected_3_" + achievementReference.achieveDataRef.AchievementID, true);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(achievementReference.achieveDataRef.CurrencyType_3, achievementReference.achieveDataRef.Reward3, "Achievement", achievementReference.achieveDataRef.AchievementID);
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, achievementReference.achieveDataRef.XPReward_3, "Achievement", achievementReference.achieveDataRef.AchievementID);
			AnalyticsManager.Instance.LogEventWithParameters("Achievement_Unlocked", new Dictionary<string, string>
			{
				{
					"AchievementID",
					achievementReference.achieveDataRef.AchievementID
				},
				{
					"AchievementLevel",
					"3"
				}
			}, true);
		}
		// These steps run even when no tier was ready, so every call that finds the achievement
		// adds 1 to the Achievements stat and saves prefs.
		SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Achievements, 1f, VehicleType.None, 0);
		StickPlayerPrefs.Save(false, false);
		// Checking again after the collected flag is set lets the next tier become ready at once
		// if its target is already met: with progress 60 and targets 10/50, tier 2 becomes ready
		// right after tier 1 is collected.
		CheckCollectStatus(achievementReference);
	}

	/// <summary>
	/// Adds up the ready flags over all achievements; as long as flags are set only through
	/// setAchievementReadyToCollect, each achievement adds at most 1.
	/// </summary>
	public int AchievementsReadyToCollect()
	{
		int readyCount = 0;
		for (int i = 0; i < allAchievements.Count; i++)
		{
			if (allAchievements[i].readyToCollect1)
			{
				readyCount++;
			}
			if (allAchievements[i].readyToCollect2)
			{
				readyCount++;
			}
			if (allAchievements[i].readyToCollect3)
			{
				readyCount++;
			}
		}
		return readyCount;
	}
}
