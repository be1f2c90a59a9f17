using System;
using UnityEngine;

public class ResourcesDataListString : ResourcesDataList
{
    [SerializeField]
    string[] m_ids;

    public override int DataCount { get { return m_ids.Length; } }

    protected override string KeyAt(int index)
    {
        return m_ids[index];
    }

    public T GetData<T>(string id) where T : ScriptableObject
    {
        return GetData<T>(Array.IndexOf(m_ids, id));
    }
}
