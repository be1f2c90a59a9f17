using UnityEngine;

public class ResourceTilePackData : ScriptableObject
{
    [SerializeField]
    string m_packID;
    [SerializeField]
    int m_groupID;
    [SerializeField]
    string m_packName;
    [SerializeField]
    int m_currencyPrice;
    [SerializeField]
    RewardType m_currencyType;
    [SerializeField]
    string[] m_tileIDs;

    public string PackID { get { return m_packID; } }
    public int GroupID { get { return m_groupID; } }
    public string PackName { get { return m_packName; } }
    public int CurrencyPrice { get { return m_currencyPrice; } }
    public RewardType CurrencyType { get { return m_currencyType; } }
    public string[] TileIDs { get { return m_tileIDs; } }
}
