/*
 * Shows rewarded videos through Unity Ads and turns the single show result into the base class's
 * events. ShowRewardedVideoButtonClicked records the placement, raises the open event and starts
 * the ad. onRewardedVideoFinished then raises the rewarded or show-failed event as needed, raises
 * closed while the placement and reward state are still set, and clears both.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsRewardedVideoHandler : BaseRewardedVideoHandler
{
    public override string CurrentPlacementID { get; protected set; }
    public override bool HasRewardBeenAchieved { get; protected set; }
    
    public override void Initialise()
    {
        UnityAdsManager.Initialise();
    }
    
    public override void OnApplicationPause(bool isPaused)
    {
    }
    
    public override bool AreAdsAvailable()
    {
        return Advertisement.isInitialized && !Advertisement.isShowing && Advertisement.isSupported;
    }
    
    public override bool IsAdPlacementReady(string placementID)
    {
        return Advertisement.IsReady(placementID);
    }
   
    public override void ShowRewardedVideoButtonClicked(string placementID)
    {
        ShowOptions showOptions = new ShowOptions();
        // A new ShowOptions is made for each call, so each show has its own result callback.
        showOptions.resultCallback += onRewardedVideoFinished;
        CurrentPlacementID = placementID;

        // Open is raised before Show, so sound and timers are paused before the ad starts.
        onRewardedVideoOpen();

        Advertisement.Show(placementID, showOptions);
    }
	
#region UnityEvents
    protected override void onRewardedVideoAdRewardedEvent()
    {
        HasRewardBeenAchieved = true;
        base.onRewardedVideoAdRewardedEvent();
    }

    protected override void onRewardedVideoAdShowFailedEvent(string errorMessage)
    {
        base.onRewardedVideoAdShowFailedEvent(errorMessage);
        CurrentPlacementID = string.Empty;
        HasRewardBeenAchieved = false;
    }

    /// <summary>
    /// Skipped leaves the reward false and keeps the placement. Failed also clears the placement in
    /// onRewardedVideoAdShowFailedEvent, so the closed subscriber sees an empty ID with no reward.
    /// </summary>
    private void onRewardedVideoFinished(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            onRewardedVideoAdRewardedEvent();
        }
        else
        {
            HasRewardBeenAchieved = false;
            
            if (result == ShowResult.Failed)
            {
                onRewardedVideoAdShowFailedEvent("Failed");
            }
        }

        // Closed is raised before the reset, so subscribers can still read the placement and
        // reward state.
        onRewardedVideoClosed();
        CurrentPlacementID = string.Empty;
        HasRewardBeenAchieved = false;
    }

#endregion
}
