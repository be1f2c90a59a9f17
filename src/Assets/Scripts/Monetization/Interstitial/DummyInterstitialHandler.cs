/*
 * Ad handler that does nothing: it always reports an interstitial as available, shows nothing and
 * raises no events.
 */
using UnityEngine;

public class DummyInterstitialHandler : BaseInterstitialHandler
{
  public override string CurrentPlacementID { get; protected set; }

  public DummyInterstitialHandler()
  {

  }

  public override void Initialise()
  {
  }

  public override bool IsInterstitialAvailable()
  {
    return true;
  }

  public override void ShowInterstitial(string placementID)
  {
  }
}
