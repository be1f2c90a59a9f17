/*
 * Keeps one category object for each special-event category in the loaded JSON data and
 * coordinates them: choosing events, completing or fast-tracking them, ticking their timers every
 * frame and scheduling a local notification. Event selection gives each category without an active
 * event an array that holds an ignored city ID and every category's current city ID. When a map
 * manager exists, city tiles and off-screen indicators are refreshed after these changes. A
 * coroutine posts the player's best time for a track to a web service and passes the reply to the
 * elimination-race category. SetupSpecialEventsManager must run first, since every other method
 * iterates its list.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class NewSpecialEventsManager : MonoBehaviour
{
	#region Local Variables

	/// <summary>
	/// Order follows the data index; in DetermineCurrentSpecialEvents, slot i+1 of the exclusion
	/// array belongs to entry i.
	/// </summary>
	private List<SpecialEventCategoryBase> allSpecialEventCategories = new List<SpecialEventCategoryBase>();

	#endregion

	public void SetupSpecialEventsManager()
	{
		Debug.Log("Setup");
		allSpecialEventCategories.Clear();
		for (int i = 0; i < StickJsonData.SECategories.DataCount; i++)
		{
			SpecialEventCategoryBase newSEC = new SpecialEventCategoryBase();
			allSpecialEventCategories.Add(newSEC);
			
			newSEC.LoadSpecialEventData(StickJsonData.SECategories.GetData<ResourceSpecialEventCategoryData>(i));
		}
	}

	public void DetermineCurrentSpecialEvents()
	{
		// Puts an empty string in slot 0 of the exclusion array.
		DetermineCurrentSpecialEvents(string.Empty);
	}
	public void DetermineCurrentSpecialEvents(string ignoreCityID)
	{
		// Slot 0 holds the caller's ignored city, and slot i+1 holds category i's city ID or an
		// empty string; for example, three categories give a four-slot array.
		string[] cityIDExclusion = new string[allSpecialEventCategories.Count + 1];

		cityIDExclusion[0] = ignoreCityID;

		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			// MapUpdateEvent runs on every category before any new event is chosen, so this first
			// pass records each city after that update.
			allSpecialEventCategories[i].MapUpdateEvent();

			if (allSpecialEventCategories[i].CityRef != null)
			{
				cityIDExclusion[i+1] = allSpecialEventCategories[i].CityRef.cityBaseID;
			}
			else
			{
				cityIDExclusion[i + 1] = string.Empty;
			}
		}

		// Only categories with no active event pick one, and each new city then overwrites that
		// category's slot, so categories later in the loop see it in the array; a category still
		// without a city keeps its earlier slot value.
		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			if (allSpecialEventCategories[i].CurrentActiveSE == null)
			{
				allSpecialEventCategories[i].DetermineCurrentSpecialEvent(cityIDExclusion);
				if (allSpecialEventCategories[i].CityRef != null)
				{
					cityIDExclusion[i + 1] = allSpecialEventCategories[i].CityRef.cityBaseID;
				}
			}
		}

		// When there is no map manager instance, the map refresh is skipped.
		if (MetaMapManager.Instance != null)
		{
			MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();

			MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.SetupOffScreenIndicators();
		}
	}

	public void CompleteSpecialEvent(ResourceSprintData sprint, SpecialEventCompletionMethod completeMethod)
	{
		// The comparison is by reference, so only the category whose active event is this same
		// sprint object gets completed.
		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			if (allSpecialEventCategories[i].CurrentActiveSE == sprint)
			{
				allSpecialEventCategories[i].CompleteEvent(completeMethod);
			}
		}
	}

	private void Update()
	{
		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			allSpecialEventCategories[i].UpdateTimers();
		}
	}

	public void AttemptFastTrackSpecialEvent(RaceFormats rf)
	{
		// Each format maps to its own rewarded-video placement ID; any other format shows nothing.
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
	/// Fast-tracks the category whose active event is the one in the open city panel, then
	/// refreshes the tiles and re-reads the city's event data before activating its current event
	/// format; the panel's current city must be set.
	/// </summary>
	public void SpecialEventSpedUp()
	{
		if (MetaMapManager.Instance != null)
		{
			for (int i = 0; i < allSpecialEventCategories.Count; i++)
			{
				if (allSpecialEventCategories[i].CurrentActiveSE == MetaMapManager.Instance.mapUIMan.cityUIPanel.currentCityRef.activeSpecialEvent)
				{
					allSpecialEventCategories[i].FastTrackCurrentEvent();
				}
			}
			MetaMapManager.Instance.metaTileBuilder.UpdateCityDataForEvents();

			MetaMapManager.Instance.mapUIMan.cityUIPanel.currentCityRef.GetEventData();
			MetaMapManager.Instance.mapUIMan.cityUIPanel.ActivateSpecialEventInCity(MetaMapManager.Instance.mapUIMan.cityUIPanel.currentCityRef.activeSpecialEvent.RaceFormat);
		}
	}

	public void SetupSpecialEventNotification()
	{
		// Picks the earliest future availability time among categories whose active event has
		// Notification set to exactly "TRUE", skipping MaxValue; for example, times 2 and 5 hours
		// ahead give the 2-hour one.
		bool foundNotification = false;
		DateTime timeToApply = DateTime.MinValue;

		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			if (allSpecialEventCategories[i].CurrentActiveSE != null && allSpecialEventCategories[i].CurrentActiveSE.Notification == "TRUE" && allSpecialEventCategories[i].SeAvailableTime != DateTime.MaxValue && allSpecialEventCategories[i].SeAvailableTime > System.DateTime.Now)
			{
				if (foundNotification)
				{
					if (timeToApply > allSpecialEventCategories[i].SeAvailableTime)
					{
						timeToApply = allSpecialEventCategories[i].SeAvailableTime;
					}
				}
				else
				{
					foundNotification = true;
					timeToApply = allSpecialEventCategories[i].SeAvailableTime;
				}
			}
		}

		// The message text comes from constants data; if that entry is missing or no time
		// qualified, nothing is registered.
		ConstantsData notificationData = StickJsonData.Constants.Get("local_notif_specialEvents");
		if (notificationData != null)
		{
			if (foundNotification)
			{
				SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData()
				{
					ID = "SpecialEvents", TriggerDate = timeToApply, Title = "Stick Sprint", Message = notificationData.Value
				});
			}
		}
	}

	/// <summary>
	/// Returns the first category with the format, or null if there is none.
	/// </summary>
	public SpecialEventCategoryBase GetSpecialEventCategoryForFormat(RaceFormats format)
	{
		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			if (allSpecialEventCategories[i].SEFormat == format)
			{
				return allSpecialEventCategories[i];
			}
		}
		return null;
	}

	public ResourceSprintData GetActiveSpecialEventForCityID(string cid)
	{
		// The loop continues after a match, so if several categories' events share the city, the
		// last one in list order wins; it returns null when none match.
		ResourceSprintData data = null;

		for (int i = 0; i < allSpecialEventCategories.Count; i++)
		{
			if (allSpecialEventCategories[i].CurrentActiveSE != null &&
			    allSpecialEventCategories[i].CurrentActiveSE.CityID == cid)
			{
				data = allSpecialEventCategories[i].CurrentActiveSE;
			}
		}
		return data;
	}

	public ResourceSprintData GetSpecialEventForID(string eventID)
	{
		// A null or empty ID returns null without searching; otherwise the first lookup that finds
		// data wins, so an ID found in more than one set resolves to the earlier one.
		if (string.IsNullOrEmpty(eventID))
		{
			return null;
		}

		// first look for it in Head 2 Head sets
		ResourceSprintData data = StickJsonData.GetSpecialEvents(0).GetHead2Head(eventID);

		// then try to find it in the social challenge manager
		if (data == null)
		{
			data = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(eventID);
			// then seek in in the revenge race manager
			if (data == null)
			{
				data = StickJsonData.GetSpecialEvents(0).GetRevengeRace(eventID);
				// then see if it a normal track
				if (data == null)
				{
					data = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(eventID);
				}
			}
		}

		return data;
	}

    #region Social Challenge Request Functionality

    public void SocialChallengeRequest(ResourceSprintData sprintData)
	{
		StartCoroutine(SocialChallengeData(sprintData));
	}

	IEnumerator SocialChallengeData(ResourceSprintData sprintData)
	{
		// The request carries the track ID, device identifier and app version; pbTime is filled
		// below.
		SocialChallengeRequestSend requestData = new SocialChallengeRequestSend();

		requestData.trackId = sprintData.TrackID;
		requestData.userID = SystemInfo.deviceUniqueIdentifier;
		requestData.version = Application.version;

		// The saved ghost JSON is parsed before the empty check, but its finish time is used only
		// when the saved string is not empty.
		string ghostJson = StickPlayerPrefs.GetString("pb_GhostData_" + sprintData.TrackID, string.Empty);
		GhostData pbGhost = JsonUtility.FromJson<GhostData>(ghostJson);

		if (ghostJson == string.Empty)
		{
			// Last chance, see if theres another track with a pb already on it
			ResourceSprintData data = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(sprintData.CityID, RacingLevel.Elite);
			// Without a ghost, the time comes from the city's sprint at the highest level whose
			// BestSprintResult equals 1, Elite before Pro; the Rookie time is used without that
			// check.
			if (data.BestSprintResult == 1)
			{
				requestData.pbTime = data.Times;
			}
			else
			{
				data = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(sprintData.CityID, RacingLevel.Pro);
				if (data.BestSprintResult == 1)
				{
					requestData.pbTime = data.Times;
				}
				else
				{
					data = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(sprintData.CityID, RacingLevel.Rookie);
					requestData.pbTime = data.Times;
				}
			}
		}
		else
		{
			requestData.pbTime = pbGhost.finishTime;
		}

		string jsonData = JsonUtility.ToJson(requestData);

		string sendAddy = string.Empty;
		string authCode = string.Empty;
		// Release builds post to one endpoint with an empty Authorization value; other builds use
		// a second endpoint and a Basic header built from the Base64 of ASCII user:password bytes.
		if (BuildInfo.IsReleaseBuild)
		{
			sendAddy = "http://www.game-api.example/api/sprint/social/event";
		}
		else
		{
			sendAddy = "http://dev1.game-api.example/api/sprint/social/event";
			authCode = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"));
		}

		// Put sends the JSON as it is (Post would form-encode it); the request stays a POST
		using (UnityWebRequest www = UnityWebRequest.Put(sendAddy, jsonData))
		{
			www.method = "POST";
			www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("Authorization", authCode);
			
            yield return www.Send();
            // Either way the result goes to the first elimination-race category: the literal
            // "error" on failure, otherwise the response body text.
            if (www.isError)
            {
                allSpecialEventCategories.Find((SpecialEventCategoryBase x) => x.SEFormat == RaceFormats.Elimination_Race)
                    .DataReceived("error");
            }
            else
            {
                allSpecialEventCategories.Find((SpecialEventCategoryBase x) => x.SEFormat == RaceFormats.Elimination_Race)
                    .DataReceived(www.downloadHandler.text);
            }
		}
	}

	#endregion
}
