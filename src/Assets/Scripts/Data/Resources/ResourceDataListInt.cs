using System;
using System.Globalization;
using UnityEngine;

public class ResourceDataListInt : ResourcesDataList
{
    [SerializeField]
    int[] m_ids;

    public override int DataCount { get { return m_ids.Length; } }

    protected override string KeyAt(int index)
    {
        return m_ids[index].ToString(CultureInfo.InvariantCulture);
    }

    public T GetDataID<T>(int id) where T : ScriptableObject
    {
        return GetData<T>(Array.IndexOf(m_ids, id));
    }
}
