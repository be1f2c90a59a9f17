/*
 * Defines the contract for one rewarded-video provider. Subclasses implement initialisation,
 * readiness checks and showing, and report progress by calling the protected on* methods, which
 * raise the matching public events. A subscriber such as RewardedVideoHandler reads
 * CurrentPlacementID and HasRewardBeenAchieved when the closed event fires, so a subclass must set
 * both before raising it.
 */
using System;

public abstract class BaseRewardedVideoHandler : IRewardedVideoHandler
{
    /// <summary>
    /// Setters are protected, so only the provider itself records which placement is showing and
    /// whether it earned the reward.
    /// </summary>
    public abstract string CurrentPlacementID { get; protected set; }
    public abstract bool HasRewardBeenAchieved { get; protected set; }


    #region Events that you can attach to

    public event Action OnRewardedVideoOpen;
    public event Action OnRewardedVideoClosed;
    public event Action<bool> OnRewardedVideoAvailabilityChangedEvent;
    public event Action OnRewardedVideoAdStartedEvent;
    public event Action OnRewardedVideoAdEndedEvent;
    public event Action OnRewardedVideoAdRewardedEvent;
    public event Action<string> OnRewardedVideoAdShowFailedEvent;

    /// <summary>
    /// Each raiser checks for null first, so raising an event with no subscribers does nothing;
    /// subclasses can override a raiser to update state before or after calling base.
    /// </summary>
    protected virtual void onRewardedVideoOpen()
    {
        if (OnRewardedVideoOpen != null)
        {
            OnRewardedVideoOpen();
        }
    }

    protected virtual void onRewardedVideoClosed()
    {
        if (OnRewardedVideoClosed != null)
        {
            OnRewardedVideoClosed();
        }
    }

    protected virtual void onRewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        if (OnRewardedVideoAvailabilityChangedEvent != null)
        {
            OnRewardedVideoAvailabilityChangedEvent(canShowAd);
        }
    }

    protected virtual void onRewardedVideoAdStartedEvent()
    {
        if (OnRewardedVideoAdStartedEvent != null)
        {
            OnRewardedVideoAdStartedEvent();
        }
    }

    protected virtual void onRewardedVideoAdEndedEvent()
    {
        if (OnRewardedVideoAdEndedEvent != null)
        {
            OnRewardedVideoAdEndedEvent();
        }
    }

    protected virtual void onRewardedVideoAdRewardedEvent()
    {
        if (OnRewardedVideoAdRewardedEvent != null)
        {
            OnRewardedVideoAdRewardedEvent();
        }
    }

    protected virtual void onRewardedVideoAdShowFailedEvent(string errorMessage)
    {
        if (OnRewardedVideoAdShowFailedEvent != null)
        {
            OnRewardedVideoAdShowFailedEvent(errorMessage);
        }
    }
    #endregion
    public abstract void Initialise();
    public abstract void OnApplicationPause(bool isPaused);

    public abstract bool AreAdsAvailable();
    public abstract bool IsAdPlacementReady(string placementID);

    public abstract void ShowRewardedVideoButtonClicked(string placementID);
}
