/*
 * Exposes a minimum app version and four prompt flags by reading each key from RemoteConfig on
 * every property access, and supplies fallback values through GetDefaults. The key constants tie
 * each property to its default entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateGameRemoteConfig : IConfigData
{
    private const string _minimumVersion = "MinimumVersion";
    private const string _showUpdate = "ShowUpdate";
    private const string _showUpsell = "ShowUpsell";
    private const string _showCrossPromo = "ShowCrossPromo";
    private const string _showFeature = "ShowFeature";

    public double MinimumVersion { get { return RemoteConfig.GetDouble(_minimumVersion); } }
    public bool ShowUpdate { get { return RemoteConfig.GetBoolean(_showUpdate); } }
    public bool ShowUpsell { get { return RemoteConfig.GetBoolean(_showUpsell); } }
    public bool ShowCrossPromo { get { return RemoteConfig.GetBoolean(_showCrossPromo); } }
    public bool ShowFeature { get { return RemoteConfig.GetBoolean(_showFeature); } }

    public Dictionary<string, object> GetDefaults()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();

        // A minimum version of 0 means no requirement, because the compulsory-update check
        // compares versions only when the value is above 0.
        defaults.Add(_minimumVersion, 0);
        defaults.Add(_showUpdate, false);
        defaults.Add(_showUpsell, false);
        defaults.Add(_showCrossPromo, false);
        defaults.Add(_showFeature, false);

        return defaults;
    }
}
