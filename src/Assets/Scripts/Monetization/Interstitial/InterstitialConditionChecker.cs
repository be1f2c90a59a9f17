/*
 * Decides whether an interstitial may be shown. CanShowInterstitial applies the per-day and
 * per-session caps, then the onboarding and purchase rules, then one rule per type: a crash count,
 * a race count or minutes since the last ad. AdShown resets the counters and the timer, raises
 * both cap counts and saves the daily count. Limits are read once from RemoteConfig at
 * construction.
 */
using System;
using UnityEngine;

public class InterstitialConditionChecker
{
  int _currentNumberOfCrashes;
  int _currentCompletedRaces;
  /// <summary>
  /// Start of the ReturnMap wait. It is set at construction, so the first ReturnMap ad needs
  /// TimeWithoutAd minutes of play.
  /// </summary>
  private DateTime _timeOfLastAd = DateTime.Now;
  int _adsShownThisSession;
  int _adsShownToday;

  bool _wasInOnBoarding;

  DateTime _pauseTime;

  int _maxDailyAds;
  int _maxSessionAds;
  int _maxDurationBetweenAds;
  int _maxCrashes;
  int _maxCompletedRaces;
  int _pauseMaxDuration;

  int _liftimePurchaseDisableAmount;

  /// <summary>
  /// Needs SpeedwayGameManager.Instance and RemoteConfig ready. The daily count is restored from
  /// prefs, and the day rollover event clears it.
  /// </summary>
  public InterstitialConditionChecker()
  {
    _adsShownToday = StickPlayerPrefs.GetInt("AdsShownToday");
    SpeedwayGameManager.timeTickedOver += resetDailyAds;
    _wasInOnBoarding = SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm;
    setupVariables();
  }

  /// <summary>
  /// A pause longer than PauseMaxTime minutes restarts the ReturnMap wait. For example, with a
  /// limit of 5, a 10 minute pause sets the last-ad time to now, while a 3 minute pause leaves the
  /// wait running. This relies on GamePaused having set _pauseTime first.
  /// </summary>
  public void GameResumes()
  {
    if ((DateTime.Now - _pauseTime).TotalMinutes > _pauseMaxDuration)
      _timeOfLastAd = DateTime.Now;
  }

  public void GamePaused()
  {
    _pauseTime = DateTime.Now;
  }

  private void setupVariables()
  {
    _maxDailyAds = RemoteConfig.InterstitialConfigData.DayMaxAds;
    _maxSessionAds = RemoteConfig.InterstitialConfigData.SessionMaxAds;
    _maxCrashes = RemoteConfig.InterstitialConfigData.Crashes;
    _maxCompletedRaces = RemoteConfig.InterstitialConfigData.CompletedRaces;
    _maxDurationBetweenAds = RemoteConfig.InterstitialConfigData.TimeWithoutAd;
    _pauseMaxDuration = RemoteConfig.InterstitialConfigData.PauseMaxTime;
    _liftimePurchaseDisableAmount = RemoteConfig.InterstitialConfigData.PurchaseDisbaleAdsAmount;
  }

  /// <summary>
  /// Gates run in order and stop at the first refusal, so the crash and race counters only advance
  /// when the caps, onboarding and purchase rules all pass. An unknown type throws.
  /// </summary>
  public bool CanShowInterstitial(InterstitialType type)
  {
    if (canShowMoreAds() == false)
      return false;

    if (canShowOnBoardingConditions(type) == false)
      return false;

    if (purchasesMadeCondtions(type) == false)
      return false;

    switch (type)
    {
      case InterstitialType.CameraCrash:
        return canShowCameraCrash();
      case InterstitialType.PostRace:
        return canShowPostRace();
      case InterstitialType.ReturnMap:
        return canShowReturnMap();
      default:
        throw new ArgumentException("Unexpected Type : " + type);
    }
  }

  /// <summary>
  /// Each passing call counts one crash. With Crashes = 3, the third call returns true, and later
  /// calls keep returning true until ResetConditions runs.
  /// </summary>
  private bool canShowCameraCrash()
  {
    _currentNumberOfCrashes++;
    if (_currentNumberOfCrashes >= _maxCrashes)
      return true;

    return false;
  }

  private bool canShowPostRace()
  {
    _currentCompletedRaces++;
    if (_currentCompletedRaces >= _maxCompletedRaces)
      return true;

    return false;
  }

  /// <summary>
  /// With TimeWithoutAd = 4, a check 3.5 minutes after the last ad returns false and one at 4.0
  /// minutes returns true.
  /// </summary>
  private bool canShowReturnMap()
  {
    if ((DateTime.Now - _timeOfLastAd).TotalMinutes >= _maxDurationBetweenAds)
      return true;

    return false;
  }

  /// <summary>
  /// Nothing is shown while onboarding is active. If the checker was built during onboarding, the
  /// first ReturnMap check after it ends is refused once and restarts the timer, so the wait counts
  /// from the end of onboarding.
  /// </summary>
  private bool canShowOnBoardingConditions(InterstitialType type)
  {
    if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm == true)
      return false;

    if (_wasInOnBoarding == true
        && type == InterstitialType.ReturnMap)
    {
      _wasInOnBoarding = false;
      _timeOfLastAd = DateTime.Now;
      return false;
    }

    return true;
  }

  public void ResetConditions()
  {
    _currentCompletedRaces = 0;
    _currentNumberOfCrashes = 0;
    _timeOfLastAd = DateTime.Now;
  }

  /// <summary>
  /// The daily count is saved so it survives restarts; the session count is not.
  /// </summary>
  public void AdShown()
  {
    ResetConditions();
    _adsShownThisSession++;
    _adsShownToday++;
    StickPlayerPrefs.SetInt("AdsShownToday", _adsShownToday);
  }

  /// <summary>
  /// With DayMaxAds = 5, once five ads have been shown today every type is refused until
  /// resetDailyAds runs.
  /// </summary>
  private bool canShowMoreAds()
  {
    if (_adsShownToday >= _maxDailyAds)
      return false;

    if (_adsShownThisSession >= _maxSessionAds)
      return false;

    return true;
  }

  private void resetDailyAds()
  {
    _adsShownToday = 0;
    StickPlayerPrefs.SetInt("AdsShownToday", 0);
  }

  //while this should be done on the ad handler. It is the only way to make doing this on the fly possible.
  public void ResetAdTimer()
  {
    _timeOfLastAd = DateTime.Now;
  }

  /// <summary>
  /// Lifetime token purchases above the configured amount turn off every interstitial. Otherwise,
  /// the purchase flag leaves only CameraCrash ads allowed.
  /// </summary>
  private bool purchasesMadeCondtions(InterstitialType type)
  {
    if (StickPlayerPrefs.GetInt("TotalTokensPurchased") > _liftimePurchaseDisableAmount)
      return false;

    if (StickPlayerPrefs.GetBool("StickSprintPurchaseMade"))
    {
      if (type != InterstitialType.CameraCrash)
        return false;
    }

    return true;
  }
}
