/*
 * Serialized soft-currency store entry with an id, texts and a visibility flag. Each property
 * returns its field unchanged.
 */
using UnityEngine;

public class ResourceSoftCurrencyData : ScriptableObject
{
    [SerializeField]
    string m_cID;
    [SerializeField]
    string m_name;
    [SerializeField]
    string m_desc;
    [SerializeField]
    string m_label;
    /// <summary>
    /// Exposed as HardCurrencyCost, while m_softCurrency is exposed as SoftCurrencyReceived.
    /// </summary>
    [SerializeField]
    int m_hardCurrency;
    [SerializeField]
    int m_softCurrency;
    [SerializeField]
    bool m_showInStore;


    public string SoftCurrencyId { get { return m_cID; } }
    public string SoftCurrencyName { get { return m_name; } }
    public string SoftCurrencyDesc { get { return m_desc; } }
    public string SoftCurrencyLabel { get { return m_label; } }
    public int HardCurrencyCost { get { return m_hardCurrency; } }
    public int SoftCurrencyReceived { get { return m_softCurrency; } }
    public bool SoftCurrencyShowInStore { get { return m_showInStore; } }
}
