/// <summary>
/// Shows rewarded video ads.
/// </summary>
public interface IRewardedVideoHandler
{
    void Initialise();
    void OnApplicationPause(bool isPaused);
    bool AreAdsAvailable();
    bool IsAdPlacementReady(string placementID);
    void ShowRewardedVideoButtonClicked(string placementID);
}
