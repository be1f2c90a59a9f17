/*
 * Front end for interstitials. It wraps a UnityInterstitialAdsHandler for showing and an
 * InterstitialConditionChecker for deciding, and turns provider events into analytics and limit
 * bookkeeping. Initialise must run before any other call, because both fields are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

public class InterstitialHandler : IInterstitialHandler
{
  private BaseInterstitialHandler _interstitialHandler;
  private InterstitialConditionChecker _conditionChecker;

  public InterstitialHandler()
  {
  }

  /// <summary>
  /// The checker is created last, after the provider is set up and its events are hooked.
  /// </summary>
  public void Initialise()
  {
    createInterstitialHandler();
    _interstitialHandler.Initialise();
    subscribeInterstitialEvents();
    _conditionChecker = new InterstitialConditionChecker();
  }

  public bool IsInterstitialAvailable()
  {
    return _interstitialHandler.IsInterstitialAvailable();
  }

  public bool CanShowInterstitial(InterstitialType type)
  {
    return _conditionChecker.CanShowInterstitial(type);
  }

  public void ShowInterstitial(string placementID)
  {
    _interstitialHandler.ShowInterstitial(placementID);
  }

  private void createInterstitialHandler()
  {
    _interstitialHandler = new UnityInterstitialAdsHandler();
  }


  private void subscribeInterstitialEvents()
  {
    _interstitialHandler.OnInterstitialOpenEvent += onInterstitialOpen;
    _interstitialHandler.OnInterstitialCloseEvent += onInterstitialClose;
    _interstitialHandler.OnInterstitialFailEvent += onInterstitialFail;
  }

  private void onInterstitialOpen()
  {
    AnalyticsManager.Instance.SaveForegroundTimer();
  }

  /// <summary>
  /// Runs on a skipped or finished ad. CurrentPlacementID is still set here because the provider
  /// clears it only after raising this event. AdShown then restarts the counters and the timer.
  /// </summary>
  private void onInterstitialClose()
  {
    AdjustEvent adjustEvent = new AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
    Adjust.trackEvent(adjustEvent);

    AnalyticsManager.Instance.LoadForegroundTimer();
    AnalyticsManager.Instance.LogEventWithParameters("Interstitial_Viewed",
      new Dictionary<string, string> { { "InterstitialPlacementID", _interstitialHandler.CurrentPlacementID } }, true);
      
    _conditionChecker.AdShown();
  }

  /// <summary>
  /// Failures are ignored, so a failed show neither counts toward the caps nor resets the counters.
  /// </summary>
  private void onInterstitialFail(string errorMessage)
  {
  }

  public void ResetInterstialTimer()
  {
    _conditionChecker.ResetAdTimer();
  }

  public void ResetAllConditions()
  {
    _conditionChecker.ResetConditions();
  }

  /// <summary>
  /// Pausing records the time; resuming compares against it.
  /// </summary>
  public void GamePaused(bool isPaused)
  {
    if (isPaused)
      _conditionChecker.GamePaused();
    else
      _conditionChecker.GameResumes();
  }
}
