using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The victory panel's offer to double the race's rewards by watching a rewarded video.
/// </summary>
public class DoubleRewards : MonoBehaviour
{
    private const string PlacementID = "double_rewards";

    public Button doubleRewardsButton;
    [Tooltip("Shown once the rewards are doubled")]
    public GameObject rewardsDoubledObj;

    private void Start()
    {
        doubleRewardsButton.onClick.AddListener(WatchRewardVideo);
    }

    /// <summary>The results are shown: the offer is there if a video can be watched.</summary>
    public void Setup()
    {
        SpeedwayGameManager.Instance.eventsMan.doDoubleRewards = false;
        rewardsDoubledObj.SetActive(false);
        doubleRewardsButton.gameObject.SetActive(SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo(PlacementID));
        doubleRewardsButton.interactable = true;
    }

    void WatchRewardVideo()
    {
        doubleRewardsButton.interactable = false;
        SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked(PlacementID);
    }

    /// <summary>The video was watched: the race's nuts are doubled (the win already gave them once), and the map shows
    /// the doubled amount.</summary>
    public void RewardVideoComplete()
    {
        EventsManager eventsMan = SpeedwayGameManager.Instance.eventsMan;
        eventsMan.doDoubleRewards = true;
        if (!string.IsNullOrEmpty(eventsMan.activeSprintData.NutsArray))
        {
            int nuts = SpeedwayGameManager.Instance.sprintPlayerProfile.GetNutsRewardForArrayID(eventsMan.activeSprintData.NutsArray);
            SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Nuts, nuts, "DoubleRewards", eventsMan.activeSprintData.SprintID.ToString());
        }
        doubleRewardsButton.gameObject.SetActive(false);
        rewardsDoubledObj.SetActive(true);
    }
}
