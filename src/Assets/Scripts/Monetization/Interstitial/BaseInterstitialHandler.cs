/*
 * Base for interstitial ad providers. Subclasses implement setup, availability checks and showing,
 * and call the protected on… methods to raise the open, close and fail events that
 * InterstitialHandler subscribes to.
 */
using System;
using UnityEngine;

public abstract class BaseInterstitialHandler : IInterstitialHandler
{
  public event Action OnInterstitialOpenEvent;
  public event Action OnInterstitialCloseEvent;
  public event Action<string> OnInterstitialFailEvent;

  public abstract string CurrentPlacementID { get; protected set; }

  public abstract void Initialise();
  public abstract bool IsInterstitialAvailable();
  public abstract void ShowInterstitial(string placementID);

  protected BaseInterstitialHandler()
  {

  }

  protected virtual void onInterstitialOpenEvent()
  {
    // The null check means an event with no subscribers is skipped instead of throwing a
    // NullReferenceException.
    if (OnInterstitialOpenEvent != null)
      OnInterstitialOpenEvent();
  }

  protected virtual void onInterstitialCloseEvent()
  {
    if (OnInterstitialCloseEvent != null)
      OnInterstitialCloseEvent();
  }

  protected virtual void onInterstitialFailEvent(string errorMessage)
  {
    if (OnInterstitialFailEvent != null)
      OnInterstitialFailEvent(errorMessage);
  }
}
