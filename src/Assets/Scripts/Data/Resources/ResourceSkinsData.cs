using UnityEngine;

public class ResourceSkinsData : ScriptableObject
{
    [SerializeField]
    string m_skinID;
    [SerializeField]
    string m_name;
    [SerializeField]
    int m_partTotals;
    [SerializeField]
    int m_conversionRate;

    public string SkinID { get { return m_skinID; } }
    public string Name { get { return m_name; } }
    public int PartTotals { get { return m_partTotals; } }
    public int ConversionRate { get { return m_conversionRate; } }
}
