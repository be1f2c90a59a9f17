using UnityEngine;

public class ResourceDailyDealData : ScriptableObject
{
    [SerializeField]
    int m_dealID;
    [SerializeField]
    string m_dealType;
    [SerializeField]
    string m_itemID;
    [SerializeField]
    int m_placement;
    [SerializeField]
    int m_currencyPrice;
    [SerializeField]
    RewardType m_currencyType;
    [SerializeField]
    int m_xpLevelMin;
    [SerializeField]
    int m_xpLevelMax;
    [SerializeField]
    int m_available;
    [SerializeField]
    int m_odds;

    public int DealID { get { return m_dealID; } }
    public string DealType { get { return m_dealType; } }
    public string ItemID { get { return m_itemID; } }
    public int Placement { get { return m_placement; } }
    public int CurrencyPrice { get { return m_currencyPrice; } }
    public RewardType CurrencyType { get { return m_currencyType; } }
    public int XPLevelMin { get { return m_xpLevelMin; } }
    public int XPLevelMax { get { return m_xpLevelMax; } }
    public int Available { get { return m_available; } }
    public int Odds { get { return m_odds; } }
}
