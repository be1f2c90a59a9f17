/*
 * Shows interstitials through Unity Ads and maps each show result onto the base class events.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityInterstitialAdsHandler : BaseInterstitialHandler
{
  private string _appID;

  public override string CurrentPlacementID { get; protected set; }

  public UnityInterstitialAdsHandler()
  {
  }

  public override void Initialise()
  {
    UnityAdsManager.Initialise();
  }

  public override bool IsInterstitialAvailable()
  {
    // An ad is available only when Unity Ads is initialised, supported and not already showing
    // one.
    return Advertisement.isInitialized && !Advertisement.isShowing && Advertisement.isSupported;
  }

  public override void ShowInterstitial(string placementID)
  {
    var options = new ShowOptions();
    options.resultCallback += onInterstitalEnd;
    CurrentPlacementID = placementID;

    // The open event fires before Show, so listeners act before the ad appears.
    onInterstitialOpenEvent();
    Advertisement.Show(placementID, options);
  }

  private void onInterstitalEnd(ShowResult p_result)
  {
    // Skipped and Finished both count as a close, and Failed raises a fail event. The placement ID
    // is cleared after these events, so close listeners can still read it.
    if (p_result == ShowResult.Skipped || p_result == ShowResult.Finished)
    {
      onInterstitialCloseEvent();
    }
    else if (p_result == ShowResult.Failed)
    {
      onInterstitialFailEvent("Failed");
    }

    CurrentPlacementID = string.Empty;
  }
}
