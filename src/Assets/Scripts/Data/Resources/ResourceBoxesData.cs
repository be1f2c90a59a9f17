/*
 * Serialized asset describing one box. It holds ids and names, an unlock value, a fast-track flag,
 * currency amount arrays, chance values, probability and preset-tile string lists, a price with
 * its currency type, a box type and a tile price list. Each property returns its field unchanged,
 * so the arrays are handed out by reference and edits by callers change the loaded asset's data.
 * Nothing here checks array lengths or value ranges.
 */
using UnityEngine;

public class ResourceBoxesData : ScriptableObject
{
    [SerializeField]
    string m_boxID;
    [SerializeField]
    string m_name;
    [SerializeField]
    string m_notifName;
    [SerializeField]
    float m_unlock;
    [SerializeField]
    bool m_allowFastTrack;

    /// <summary>
    /// Stored as a string rather than a number and exposed unchanged by SoftCurrencyLevel.
    /// </summary>
    [SerializeField]
    string m_softCurrency_level;
    [SerializeField]
    int[] m_softCurrency;
    [SerializeField]
    int[] m_hardCurrency;
    [SerializeField]
    int m_hardChance;
    [SerializeField]
    string[] m_skinProb;

    [SerializeField]
    int m_partChance;
    [SerializeField]
    string[] m_gProb;

    [SerializeField]
    string[] m_presetTiles;

    [SerializeField]
    int m_price;
    [SerializeField]
    RewardType m_priceCurrencyType;
    [SerializeField]
    string m_desc;

    [SerializeField]
    RewardType m_boxType;
    [SerializeField]
    GrabTileSurfaceTypes[] m_tilePrice;
    [SerializeField]
    string m_spineID;


    public string BoxID { get { return m_boxID; } }
    public string BoxName { get { return m_name; } }
    public string NotifName { get { return m_notifName; } }
    public float UnlockTimer { get { return m_unlock; } }
    public bool AllowFastTrack { get { return m_allowFastTrack; } }
    public string SoftCurrencyLevel { get { return m_softCurrency_level; } }
    public int[] SoftCurrency { get { return m_softCurrency; } }
    public int[] HardCurrency { get { return m_hardCurrency; } }
    public int HardChance { get { return m_hardChance; } }
    public string[] SkinProb { get { return m_skinProb; } }
    public int PartChance { get { return m_partChance; } }
    public string[] GachaProb { get { return m_gProb; } }
    public string[] PresetTiles { get { return m_presetTiles; } }
    public int CurrencyPrice { get { return m_price; } }
    public RewardType PriceCurrencyType { get { return m_priceCurrencyType; } }
    public string StoreDescription { get { return m_desc; } }
    public RewardType BoxType { get { return m_boxType; } }
    public GrabTileSurfaceTypes[] TilePrice { get { return m_tilePrice; } }
    public string SpineID { get { return m_spineID; } }
}
