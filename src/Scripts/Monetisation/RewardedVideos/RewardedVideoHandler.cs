/*
 * Decides whether a rewarded-video placement may be shown and carries out its reward once the
 * video closes. Initialise loads one placement record per row of the rewarded-video table, with
 * its saved last watch time, creates the Unity Ads provider and subscribes to its events.
 * ShowRewardedVideoButtonClicked either shows a video through the provider or grants the reward at
 * once. Both routes end in onRewardedVideoClosed, which restores sound and timers, stores the new
 * watch time and runs the placement's reward by its ID.
 */
using System;
using System.Collections.Generic;

public class RewardedVideoHandler : IRewardedVideoHandler
{
	//All Rewarded videos in game
    private List<RewardedVideoPlacementData> allRVids = new List<RewardedVideoPlacementData>();

    //Currently used Handler
    private BaseRewardedVideoHandler _rewardedVideoHandler;

    #region Setup
    /// <summary>
    /// Order matters: the provider must exist before its Initialise is called and its events are
    /// subscribed. OnApplicationPause and the readiness checks need this to have run, since they
    /// call the provider.
    /// </summary>
    public void Initialise()
    {
        setupRewardVideoData();
        createRewardedVideoHandler ();
        _rewardedVideoHandler.Initialise();
        subscribeToRewardedVideoEvents();
    }

    public void OnApplicationPause(bool isPaused)
    {
        _rewardedVideoHandler.OnApplicationPause(isPaused);
    }

    /// <summary>
    /// Checks run in order: onboarding, network, placement readiness, provider availability, then
    /// the placement's own cooldown. A placement ID missing from the table returns false.
    /// </summary>
    public bool CanWatchRewardedVideo(string placementID)
    {
        //Flow for showing RVids
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            return false;
        }

        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            return false;
        }

        if (!IsAdPlacementReady(placementID))
        {
            return false;
        }

        if (!AreAdsAvailable())
        {
            return false;
        }

        for (int i = 0; i < allRVids.Count; i++)
        {
            if (allRVids[i].resourceRef.RVideoID == placementID)
            {
                // A Timer of -1 disables the placement. Otherwise IsAvailable tests whether the
                // last watch time plus Timer minutes is before now: watched at 10:00 with Timer
                // 30, it becomes available after 10:30. A never-watched placement starts at
                // DateTime.MinValue and is available at once.
                if (allRVids[i].resourceRef.Timer == -1)
                {
                    //Timer is -1 so always return false
                    return false;
                }
                else
                {
                    return allRVids[i].IsAvailable;
                }
            }
        }

        return false;
    }

    public bool AreAdsAvailable()
    {
        return _rewardedVideoHandler.AreAdsAvailable();
    }

    public bool IsAdPlacementReady(string placementID)
    {
        return _rewardedVideoHandler.IsAdPlacementReady(placementID);
    }

    public void ShowRewardedVideoButtonClicked(string placementID)
    {
        // No availability check and no break: every table row with this ID is handled. A row with
        // UseVideo false skips the provider and grants the reward directly as an earned close.
        for (int i = 0; i < allRVids.Count; i++)
        {
            if (allRVids[i].resourceRef.RVideoID == placementID)
            {
                if (!allRVids[i].resourceRef.UseVideo)
                {
                    onRewardedVideoClosed(placementID, true);
                }
                else
                {
                    _rewardedVideoHandler.ShowRewardedVideoButtonClicked(placementID);
                }
            }
        }
    }
	
    public RewardedVideoPlacementData GetRVidPlacementData(string rvid)
    {
        RewardedVideoPlacementData retVal = null;

        for (int i = 0; i < allRVids.Count; i++)
        {
            // No break, so the last matching row wins; an unknown ID returns null.
            if (allRVids[i].resourceRef.RVideoID == rvid)
            {
                retVal = allRVids[i];
            }
        }

        return retVal;
    }

    private void setupRewardVideoData()
    {
        for (int i = 0; i < StickJsonData.RewardedVideos.DataCount; i++)
        {
            RewardedVideoPlacementData rVidData = new RewardedVideoPlacementData();
            rVidData.resourceRef = StickJsonData.RewardedVideos.GetData<ResourceRVideoData>(i);
            // Each placement's last watch time is saved under its own key; a missing key gives
            // DateTime.MinValue, so the cooldown starts expired.
            rVidData.lastWatchTime = StickPlayerPrefs.GetDate("LastRVidWatchTime_" + rVidData.resourceRef.RVideoID, DateTime.MinValue);

            allRVids.Add(rVidData);
        }
    }


    private void createRewardedVideoHandler()
    {
        // The provider is always the Unity Ads one.
        _rewardedVideoHandler = new UnityAdsRewardedVideoHandler();
    }
    #endregion

    #region Events that you can attach to
    private void subscribeToRewardedVideoEvents()
    {
        _rewardedVideoHandler.OnRewardedVideoOpen += onRewardedVideoOpen;
        // A lambda, because the provider's closed event carries no arguments. Placement and reward
        // state are read from the provider when the event fires, before the Unity Ads provider
        // clears them.
        _rewardedVideoHandler.OnRewardedVideoClosed += () => onRewardedVideoClosed(_rewardedVideoHandler.CurrentPlacementID, _rewardedVideoHandler.HasRewardBeenAchieved);
        _rewardedVideoHandler.OnRewardedVideoAvailabilityChangedEvent += onRewardedVideoAvailabilityChangedEvent;
        _rewardedVideoHandler.OnRewardedVideoAdStartedEvent += onRewardedVideoAdStartedEvent;
        _rewardedVideoHandler.OnRewardedVideoAdEndedEvent += onRewardedVideoAdEndedEvent;
        _rewardedVideoHandler.OnRewardedVideoAdRewardedEvent += onRewardedVideoAdRewardedEvent;
        _rewardedVideoHandler.OnRewardedVideoAdShowFailedEvent += onRewardedVideoAdShowFailedEvent;
    }

    private void onRewardedVideoOpen()
    {
        // The foreground timer is saved and sound is paused while the ad plays;
        // onRewardedVideoClosed restores both.
        AnalyticsManager.Instance.SaveForegroundTimer();
        SpeedwayGameManager.Instance.soundMan.Pause();
    }

    private void onRewardedVideoClosed(string placementID, bool hasRewardBeenAchieved)
    {
        // Runs on every close, rewarded or not, so sound and the foreground timer always come
        // back.
        AnalyticsManager.Instance.LoadForegroundTimer();
        SpeedwayGameManager.Instance.soundMan.UnPause();

        if (null != SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler)
        {
            SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ResetAllConditions(); //Reset interstital timers
        }

        // Without an earned reward nothing else happens: no watch time is stored and the cooldown
        // does not start.
        if (hasRewardBeenAchieved == true)
        {
            RewardedVideoPlacementData rVidData = GetRVidPlacementData(placementID);

			if (rVidData != null)
			{
				// Both the in-memory record and the saved date are updated, so the cooldown
				// survives a restart.
				rVidData.lastWatchTime = DateTime.Now;
				StickPlayerPrefs.SetDate("LastRVidWatchTime_" + placementID, DateTime.Now);

				// Placements granted without a video still start their cooldown but are not
				// tracked as video views.
				if (rVidData.resourceRef.UseVideo)
				{
                    //log adjust event for all rewarded video views
					var adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
					com.adjust.sdk.Adjust.trackEvent(adjustEvent);
                    //log GA event for all rv watched
                    AnalyticsManager.Instance.LogEventWithParameters("Rewarded_Video_Viewed", new Dictionary<string, string>()
						{
							{ "PlacementID", placementID}
						}, true);
				}
			}

            // Rewards are chosen by the literal placement ID. An ID with no case here, or a
            // double_rewards_special_event one, still gets its cooldown and tracking but no reward
            // action.
            switch (placementID)
            {
                //Double ups
                case "free_box":
                    {
                        SpeedwayGameManager.Instance.rewardsMan.OpenDailyGacha(false);
                        MetaMapManager.Instance.mapUIMan.storePageV2Panel.m_tileStoreRef.boxElement_Daily.DailyVideoWatched();

                        break;
                    }

                //Special events speed up

                case "fast_track_special_event_1":
                case "fast_track_special_event_2":
                case "fast_track_special_event_3":
                case "fast_track_special_event_4":
                    {
                        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.RV_Unlock_SE, 1, VehicleType.None);
                        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.SpecialEventSpedUp();
                        break;
                    }

                //Special events double rewards
                case "double_rewards_special_event_1":
                case "double_rewards_special_event_2":
                case "double_rewards_special_event_3":
                case "double_rewards_special_event_4":
                    {
                        break;
                    }

                // Auto base refillers
                case "auto_fill_base":
                    {
                        MetaMapManager.Instance.mapUIMan.cityUIPanel.AutoFillSingleBase();
                        break;
                    }

                // Race headstart
                case "race_headstart":
                    {
                        SprintGameplayManager.Instance.gameOverUI.RestartWithHeadstart();
                        break;
                    }

                // Double Rewards
                case "double_rewards":
                    {
                        SprintGameplayManager.Instance.gameOverUI.VictoryPanel.DoubleRewards.RewardVideoComplete();
                        break;
                    }

                //Default action
                default:
                    {
                        break;
                    }
            }
        }
    }

    private void onRewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {

    }

    private void onRewardedVideoAdStartedEvent()
    {

    }

    private void onRewardedVideoAdEndedEvent()
    {

    }

    private void onRewardedVideoAdRewardedEvent()
    {

    }

    private void onRewardedVideoAdShowFailedEvent(string errorMessage)
    {
		// The Unity Ads provider raises this event before it clears CurrentPlacementID, so the
		// placement is still readable here; only these placements get their game-over buttons
		// returned.
		switch (_rewardedVideoHandler.CurrentPlacementID)
		{
		case "extend_timer_special_event_1":
		case "extend_timer_special_event_2":
		case "extend_timer_special_event_3":
		case "double_rewards_special_event_1":
		case "double_rewards_special_event_2":
		case "double_rewards_special_event_3":
		case "race_headstart":
				SprintGameplayManager.Instance.gameOverUI.ReturnButtons ();
				break;
		}
    }
    #endregion
}
