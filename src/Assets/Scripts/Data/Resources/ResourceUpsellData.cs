using UnityEngine;

public class ResourceUpsellData : ScriptableObject
{
    [SerializeField]
    string m_cID;
    [SerializeField]
    string m_siblingID;
    [SerializeField]
    int m_currency;
    [SerializeField]
    string m_triggerIAP;
    [SerializeField]
    int m_triggerTokens;
    [SerializeField]
    int m_triggerLevel;
    [SerializeField]
    string m_adjustID;

    public string CurrencyID { get { return m_cID; } }
    public string SiblingID { get { return m_siblingID; } }
    public int Currency { get { return m_currency; } }
    public string TriggerIAP { get { return m_triggerIAP; } }
    public int TriggerTokens { get { return m_triggerTokens; } }
    public int TriggerLevel { get { return m_triggerLevel; } }
    public string AdjustID { get { return m_adjustID; } }
}
