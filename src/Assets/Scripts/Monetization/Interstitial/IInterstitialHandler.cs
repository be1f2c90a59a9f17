/// <summary>
/// Shows interstitial ads.
/// </summary>
public interface IInterstitialHandler
{
  void Initialise();
  bool IsInterstitialAvailable();
  void ShowInterstitial(string placementID);
}
