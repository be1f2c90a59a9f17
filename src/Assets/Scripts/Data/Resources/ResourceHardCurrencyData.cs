/*
 * Serialized hard-currency store entry with an id, name, description, label, amount, store
 * visibility flag and AdjustID string. Each property returns its field unchanged.
 */
using UnityEngine;

public class ResourceHardCurrencyData : ScriptableObject
{
    [SerializeField]
    string m_cID;
    [SerializeField]
    string m_name;
    [SerializeField]
    string m_desc;
    [SerializeField]
    string m_label;
    [SerializeField]
    int m_currency;
    [SerializeField]
    bool m_showInStore;
    [SerializeField]
    string m_adjustID;


    public string CurrencyID { get { return m_cID; } }
    public string Name { get { return m_name; } }
    public string Description { get { return m_desc; } }
    public string Label { get { return m_label; } }
    public int Currency { get { return m_currency; } }
    public bool ShowInStore { get { return m_showInStore; } }
    public string AdjustID { get { return m_adjustID; } }
}
