/*
 * Builds Firebase Remote Config defaults from the local bundle table and reads each offer's live
 * settings back from Remote Config. Every bundle contributes nine keys, each a fixed prefix
 * followed by its config id, and GetSpecialOffersRemoteData reads the same prefixed keys, so both
 * methods depend on the shared prefix constants. Bundles are matched by config id through a linear
 * scan in GetBundleData.
 */
using System;
using System.Collections.Generic;
using Firebase.RemoteConfig;

public class SpecialOffersConfigData : IConfigData
{
    /// <summary>
    /// Key prefixes; the bundle's config id is appended to each.
    /// </summary>
    private const string BundleXpLevel = "BundleXpLevel";
    private const string BundleFirstPurchase = "BundleFirstPurchase";
    private const string BundleRepeatPurchase = "BundleRepeatPurchase";
    private const string BundleTimeLimit = "BundleTimeLimit";
    private const string BundleCoolDown = "BundleCoolDown";
    private const string BundleNumbShows = "BundleNumbShows";
    private const string BundleStartDate = "BundleStartDate";
    private const string BundleForceEnd = "BundleForceEnd";
    private const string BundleHasMadeFirstPurchase = "BundleHasMadeFirstPurchase";
    public SpecialOffersConfigData() { }

    public Dictionary<string, object> GetDefaults()
    {
        // Dictionary.Add throws if two bundles share a config id, since their keys would collide.
        Dictionary<string, object> Dict = new Dictionary<string, object>();
        for(int i = 0; i < StickJsonData.Bundles.DataCount; i++)
        {
            ResourceBundleData data = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
            string id = data.GetConfigID;
            Dict.Add(BundleXpLevel + id, data.GetXpLevel);
            Dict.Add(BundleFirstPurchase + id, data.GetFirstPurchaseOnly);
            Dict.Add(BundleRepeatPurchase + id, data.GetRepeatPurchase);
            Dict.Add(BundleTimeLimit + id, data.GetTimeLimit);
            Dict.Add(BundleCoolDown + id, data.GetCoolDown);
            Dict.Add(BundleNumbShows + id, data.GetNumbShows);
            Dict.Add(BundleStartDate + id, data.GetStartDate);
            Dict.Add(BundleForceEnd + id, data.GetForceEnd);
            Dict.Add(BundleHasMadeFirstPurchase + id, data.GetMadePurchaseOnly);
        }
        return Dict;
    }
     /// <summary>
     /// The argument is matched against config ids and the lookup result is used directly, so the
     /// id must belong to a bundle.
     /// </summary>
     public SpecialOffersRemoteData GetSpecialOffersRemoteData(string bundleID)
    {
        SpecialOffersRemoteData _remoteData = new SpecialOffersRemoteData();
        ResourceBundleData data = GetBundleData(bundleID);
        string configID = data.GetConfigID;
        // offerId takes the bundle id and configId the config id; the conditions class stores and
        // looks up configId.
        _remoteData.offerId = data.GetBundleID;
        _remoteData.configId = data.GetConfigID;
        _remoteData.FirstPurchase = RemoteConfig.GetBoolean(BundleFirstPurchase + configID);
        _remoteData.RepeatPurchase = RemoteConfig.GetBoolean(BundleRepeatPurchase + configID);
        _remoteData.XpLevel = RemoteConfig.GetInt(BundleXpLevel + configID);
        _remoteData.Cooldown = RemoteConfig.GetInt(BundleCoolDown + configID);
        _remoteData.TimeLimit = RemoteConfig.GetInt(BundleTimeLimit + configID);
        _remoteData.numbShows = RemoteConfig.GetInt(BundleNumbShows + configID);
        _remoteData.ForceEnd = RemoteConfig.GetBoolean(BundleForceEnd + configID);
        _remoteData.HasMadeFirstPurchase = RemoteConfig.GetBoolean(BundleHasMadeFirstPurchase + configID);


        // The string NONE means no fixed window and maps to DateTime.MinValue, which callers test
        // for.
        if (RemoteConfig.GetString(BundleStartDate + configID) != "NONE")
        {
            // Quoted parts are literal separators: year##month##day, a space, then
            // hour*minute*second; other text makes ParseExact throw a FormatException.
            string format = "yyyy'##'MM'##'dd' 'HH'*'mm'*'ss";
            _remoteData.startDate = DateTime.ParseExact(RemoteConfig.GetString(BundleStartDate + configID), format, null);
        }
        else
        {
            _remoteData.startDate = DateTime.MinValue;
        }
        return _remoteData;

    }
    public ResourceBundleData GetBundleData(string configID)
    {
        // Returns the first bundle whose config id matches, or null when none does.
        for(int i = 0; i < StickJsonData.Bundles.DataCount;i++)
        {
            ResourceBundleData data = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
            if(data.GetConfigID == configID) { return data; }
        }
        return null;
    }
}
