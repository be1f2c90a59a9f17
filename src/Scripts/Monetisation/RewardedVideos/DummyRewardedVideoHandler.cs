/// <summary>
/// Reports ads as always available and every placement as ready. A show request records the
/// placement, marks the reward as earned and raises the closed event at once, so the reward path
/// runs without any video.
/// </summary>
public class DummyRewardedVideoHandler : BaseRewardedVideoHandler
{
    public override string CurrentPlacementID { get; protected set; }
    public override bool HasRewardBeenAchieved { get; protected set; }

    public override void Initialise()
    {

    }

    public override void OnApplicationPause(bool isPaused)
    {

    }
    public override bool AreAdsAvailable() { return true; }

    public override bool IsAdPlacementReady(string placementID) { return true; }
   
    public override void ShowRewardedVideoButtonClicked(string placementID)
    {
        CurrentPlacementID = placementID;

        HasRewardBeenAchieved = true;

        onRewardedVideoClosed();
         
    }  
}
