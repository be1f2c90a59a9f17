using UnityEngine;
using System;

/// <summary>
/// Read-only bundle definition authored as an asset. Values are stored by field name, so fields
/// such as m_firstPuchaseOnly must keep their exact names or existing assets lose them.
/// </summary>
public class ResourceBundleData : ScriptableObject {
    [SerializeField]
    string m_bundleID;
    [SerializeField]
    string m_configID;
    [SerializeField]
    string m_name;
    [SerializeField]
    string m_description;
    [SerializeField]
    string m_label;
    //rewards
    [SerializeField]
    int m_hardCurrency;
    [SerializeField]
    int m_softCurrency;
    /// <summary>
    /// m_box, m_tile and m_skinOdds are returned as stored strings. Splitting them into IDs or odds
    /// is left to callers.
    /// </summary>
    [SerializeField]
    string m_box;
    [SerializeField]
    string m_tile;
    [SerializeField]
    string m_skinOdds;
    //timer
    [SerializeField]
    string m_startDate;
    //constrains
    [SerializeField]
    bool m_firstPuchaseOnly;
    [SerializeField]
    bool m_repeatPurchase;
    [SerializeField]
    int m_xpLevel;
    [SerializeField]
    int m_timeLimit;
    [SerializeField]
    int m_coolDown;
    [SerializeField]
    int m_numbShows;
    [SerializeField]
    string m_adjustID;

    /// <summary>
    /// The false initializer only applies to new instances; an existing asset keeps its stored
    /// value. It is read through GetMadePurchaseOnly.
    /// </summary>
    [SerializeField]
    bool m_madeFirstPurchase = false;
    [SerializeField]
    bool m_forceEnd;

    /// <summary>
    /// The bundle ins-app product ID
    /// </summary>
    public string GetBundleID
    {
        get
        {
            return m_bundleID;
        }
    }
    /// <summary>
    /// The bundle config ID
    /// </summary>
    public string GetConfigID
    {
        get
        {
            return m_configID;
        }
    }
    /// <summary>
    /// the bundle name for the analytics
    /// </summary>
    public string GetName
    {
        get
        {
            return m_name;
        }
    }
    /// <summary>
    /// the bundle descroption for the analytics
    /// </summary>
    public string GetDescription
    {
        get
        {
            return m_description;
        }
    }
    /// <summary>
    /// Label text in store title
    /// </summary>
    public string GetLabel
    {
        get
        {
            return m_label;
        }
    }

    public int GetHardCurrency
    {
        get
        {
            return m_hardCurrency;
        }
    }

    public int GetSoftCurrency
    {
        get
        {
            return m_softCurrency;
        }
    }
    /// <summary>
    /// A string of boxIDs
    /// </summary>
    public string GetBox
    {
        get
        {
            return m_box;
        }
    }
    /// <summary>
    /// A string containing of tiles.
    /// </summary>
    public string GetTile
    {
        get
        {
            return m_tile;
        }
    }
    /// <summary>
    /// Array of string of skin IDs and their odds.
    /// </summary>
    public string GetSkinOdds
    {
        get
        {
            return m_skinOdds;
        }
    }

    public bool GetFirstPurchaseOnly
    {
        get
        {
            return m_firstPuchaseOnly;
        }
    }

    public bool GetRepeatPurchase
    {
        get
        {
            return m_repeatPurchase;
        }
    }
    /// <summary>
    /// timer for the bundle
    /// </summary>
    public string GetStartDate
    {
        get
        {
            return m_startDate;
        }
    }

    public int GetXpLevel
    {
        get
        {
            return m_xpLevel;
        }
    }

    public int GetTimeLimit
    {
        get
        {
            return m_timeLimit;
        }
    }

    public int GetCoolDown
    {
        get
        {
            return m_coolDown;
        }
    }

    public int GetNumbShows
    {
        get
        {
            return m_numbShows;
        }
    }

    public string GetAdjustId
    {
        get
        {
            return m_adjustID;
        }
    }

    public bool GetForceEnd
    {
        get
        {
            return m_forceEnd;
        }
    }

    public bool GetMadePurchaseOnly
    {
        get
        {
            return m_madeFirstPurchase;
        }
    }
}
