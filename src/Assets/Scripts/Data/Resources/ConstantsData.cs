using System;
using UnityEngine;

[Serializable]
public class ConstantsData
{
    [SerializeField]
    string m_id;
    [SerializeField]
    string m_value;

    public string ID { get { return m_id; } }
    public string Value { get { return m_value; } }
}
