/*
 * Picks which special offer bundle to present and tracks its lifetime in persisted player prefs.
 * GetBundleData keeps an offer that is still running; otherwise, once the stored cooldown date has
 * passed, it scans every bundle, filters each through the eligibility checks and keeps the one
 * with the lowest XP level, then stores its end date, cooldown date and config id. All check
 * methods read the shared _remoteData field, so it must be loaded for a bundle before they run.
 * EndSpecialOffer closes the current offer and is also reached through isShowingOffer.
 */
using System;
using UnityEngine;
public class SpecialOffersConditions
{
    private ResourceBundleData _currentBundle;
    /// <summary>
    /// Lowest-XP eligible bundle found so far; _bestRemoteData holds its remote settings.
    /// </summary>
    private ResourceBundleData _bestBundle;
    private SpecialOffersRemoteData _remoteData;
    private SpecialOffersRemoteData _bestRemoteData;
    public SpecialOffersConditions() { }
    /// <summary>
    /// All five checks must pass; with a fixed start date the current time must also be inside the
    /// window, e.g. TimeLimit 60 allows from startDate up to 60 minutes later, both ends included.
    /// </summary>
    private bool canShowBundle()
    {
        if (!forceEnd() || !xpCheck() || !purchaseCheck() || !repeatPurchaseCheck() || !hasShowsLeft()) { return false; }
        if(_remoteData.startDate != DateTime.MinValue)
        {
            if(DateTime.Now > _remoteData.startDate.AddMinutes(_remoteData.TimeLimit) || DateTime.Now < _remoteData.startDate) { return false; }
        }
        return true;
        
    }
    public ResourceBundleData GetBundleData()
    {
        // A running offer is returned without scanning, unless its remote ForceEnd flag is now
        // set, which ends it and returns null.
        if (isShowingOffer())
        {
            _remoteData = RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData(StickPlayerPrefs.GetString("CurrentSpecialOffer"));
            ResourceBundleData data = RemoteConfig.SpecialOfferConfigData.GetBundleData(_remoteData.configId);
            
            if (RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData(data.GetConfigID).ForceEnd)
            {
                EndSpecialOffer(false);
                return null;
            }
            return data;
        }
        _currentBundle = null;
        _bestBundle = null;
        if (checkCooldownTimers())
        {         
            for (int i = 0; i < StickJsonData.Bundles.DataCount;i++)
            {
                _currentBundle = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
                // Loaded before canShowBundle because every check reads this field.
                _remoteData = RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData(_currentBundle.GetConfigID);
                if (canShowBundle())
                {
                    bestBundle();
                }
            }
        }
        if (_bestBundle != null)
        {
            updateConditions();
        }
        return _bestBundle;
    }
    private bool checkCooldownTimers()
    {
        if (DateTime.Now < StickPlayerPrefs.GetDate("SpecialOfferCoolDowwDate")) { return false; }
        return true;
    }
    private bool xpCheck()
    {
        // The player's level must be strictly higher: with XpLevel 5, level 5 fails and level 6
        // passes.
        if (_remoteData.XpLevel < SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel) { return true; }
        return false;
    }
    private bool purchaseCheck()
    {
        // FirstPurchase limits the offer to players without a first purchase; HasMadeFirstPurchase
        // limits it to players who have one.
        if ((!_remoteData.FirstPurchase) || (_remoteData.FirstPurchase && !SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.firstPurchaseMade))
        {
            if(!_remoteData.HasMadeFirstPurchase || (_remoteData.HasMadeFirstPurchase && SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.firstPurchaseMade)) { return true; }
        }
        return false;
    }
    private bool repeatPurchaseCheck()
    {
        // Non-repeatable offers drop out once EndSpecialOffer has stored their per-config shown
        // key.
        if (_remoteData.RepeatPurchase || (!_remoteData.RepeatPurchase && !StickPlayerPrefs.HasKey("HasShwon"+_remoteData.configId))) { return true; }
        return false;
    }
    private bool hasShowsLeft()
    {
        var numbShows = StickPlayerPrefs.GetInt("SpecialOfferShows");
        // A numbShows of 0 means no limit. At the limit the check fails until both the cooldown
        // and end dates have passed, then it resets the counter and passes.
        if( _remoteData.numbShows > 0 && numbShows >= _remoteData.numbShows )
        {
            
            if (DateTime.Now > StickPlayerPrefs.GetDate("SpecialOfferCoolDowwDate") && DateTime.Now > StickPlayerPrefs.GetDate("SpecialOfferEndDate")){ clear(); return true; }

            return false;
        }
        return true;
    }

    private bool forceEnd()
    {
        if (_remoteData.ForceEnd) { return false; }
        return true;
    }

    private void bestBundle()
    {
        if (_bestBundle == null)
        {
            _bestBundle = _currentBundle;
            _bestRemoteData = _remoteData;
        }
        else if (_bestBundle.GetXpLevel > _currentBundle.GetXpLevel)
        {
            _bestBundle = _currentBundle;
            _bestRemoteData = _remoteData;
        }
    }
    private void updateConditions()
    {
        // E.g. TimeLimit 120 and Cooldown 1440 without a start date give an end 120 minutes from
        // now and a cooldown date 1440 minutes after that end.
        if (_bestRemoteData.startDate == DateTime.MinValue)
        {
            StickPlayerPrefs.SetDate("SpecialOfferEndDate", DateTime.Now.AddMinutes(_bestRemoteData.TimeLimit)); 
        }
        else
        {
            StickPlayerPrefs.SetDate("SpecialOfferEndDate", _bestRemoteData.startDate.AddMinutes(_bestRemoteData.TimeLimit)); 
        }
        
        StickPlayerPrefs.SetDate("SpecialOfferCoolDowwDate", StickPlayerPrefs.GetDate("SpecialOfferEndDate").AddMinutes(_bestRemoteData.Cooldown));
        StickPlayerPrefs.SetString("CurrentSpecialOffer", _bestRemoteData.configId);
        // Clears any ended flag left by a previous offer so isShowingOffer treats this one as
        // running.
        StickPlayerPrefs.SetBool("HasEndedOffer", false);
    }
    public void EndSpecialOffer(bool fromPurchase)
    {
        _remoteData = RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData(StickPlayerPrefs.GetString("CurrentSpecialOffer"));
        if (!_remoteData.RepeatPurchase)
        {
            StickPlayerPrefs.SetBool("HasShwon" + _remoteData.configId, true);
            StickPlayerPrefs.SetBool("HasEndedOffer", true);
        }
        else if (StickPlayerPrefs.HasKey("HasShwon")) { StickPlayerPrefs.DeleteKey("HasShwon"); }
        // Only purchases count toward numbShows; reaching it marks the offer ended.
        if (_remoteData.numbShows > 0 && fromPurchase)
        {
            StickPlayerPrefs.SetInt("SpecialOfferShows", StickPlayerPrefs.GetInt("SpecialOfferShows") + 1);
            if(_remoteData.numbShows <= StickPlayerPrefs.GetInt("SpecialOfferShows")) { StickPlayerPrefs.SetBool("HasEndedOffer", true); }
        }
        // Shortens but never extends the cooldown: with Cooldown 30 and a stored date three hours
        // away, it becomes 30 minutes from now.
        if(StickPlayerPrefs.GetDate("SpecialOfferCoolDowwDate") > DateTime.Now.AddMinutes(_remoteData.Cooldown)) { StickPlayerPrefs.SetDate("SpecialOfferCoolDowwDate", DateTime.Now.AddMinutes(_remoteData.Cooldown)); }
    }
    private bool isShowingOffer()
    {
        if (String.IsNullOrEmpty(StickPlayerPrefs.GetString("CurrentSpecialOffer"))) { return false; }
        ResourceBundleData data = RemoteConfig.SpecialOfferConfigData.GetBundleData(StickPlayerPrefs.GetString("CurrentSpecialOffer"));

        if (data == null) { return false; }
        SpecialOffersRemoteData offerData = RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData(data.GetConfigID);
        // Refreshes the ended flag before it is read, and may end the offer as a side effect.
        SetHasEnded(offerData);       
        if (StickPlayerPrefs.GetBool("HasEndedOffer")) { return false; }
        return true;
    }

    private void clear()
    {
        StickPlayerPrefs.SetBool("HasEndedOffer", false);
        StickPlayerPrefs.SetInt("SpecialOfferShows", 0);
    }
    private void SetHasEnded(SpecialOffersRemoteData data)
    {
        // With a fixed start date, a passed window or a show count that has reached numbShows ends
        // the offer; otherwise it stays running and its end date is rewritten.
        if (data.startDate != DateTime.MinValue)
        {
            if (DateTime.Now > data.startDate.AddMinutes(data.TimeLimit) || data.numbShows <= StickPlayerPrefs.GetInt("SpecialOfferShows"))
            {
                StickPlayerPrefs.SetBool("HasEndedOffer", true);
                EndSpecialOffer(false);
                return;
            }
            else if (DateTime.Now > data.startDate.AddMinutes(data.TimeLimit))
            {
                clear();
                return;
            }
            StickPlayerPrefs.SetBool("HasEndedOffer", false);
            StickPlayerPrefs.SetDate("SpecialOfferEndDate", data.startDate.AddMinutes(data.TimeLimit));
            return;
        }

        // Without a start date the offer ends if it is non-repeatable and already marked shown, if
        // the stored end date has passed, or if it is repeatable and its show count has reached
        // numbShows.
        if ((StickPlayerPrefs.GetBool("HasShwon" + data.configId) && !data.RepeatPurchase) ||
            (DateTime.Now > StickPlayerPrefs.GetDate("SpecialOfferEndDate")) ||
            (data.numbShows <= StickPlayerPrefs.GetInt("SpecialOfferShows") && data.RepeatPurchase))
        {
            StickPlayerPrefs.SetBool("HasEndedOffer", true);
            EndSpecialOffer(false);
            return;
        }
        if (DateTime.Now > StickPlayerPrefs.GetDate("SpecialOfferEndDate")) { clear(); return; }
        StickPlayerPrefs.SetBool("HasEndedOffer", false);

    }
}
