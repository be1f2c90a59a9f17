using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of data assets: each entry is its own asset in the table's folder under Resources,
/// named by its key, and is loaded when it is first asked for.
/// </summary>
public abstract class ResourcesDataList : ScriptableObject
{
    [SerializeField]
    string m_folder;

    [NonSerialized]
    Dictionary<int, ScriptableObject> m_loaded = new Dictionary<int, ScriptableObject>();

    public abstract int DataCount { get; }

    protected abstract string KeyAt(int index);

    public T GetData<T>(int index) where T : ScriptableObject
    {
        if (index < 0 || index >= DataCount)
        {
            return null;
        }

        ScriptableObject data;
        if (!m_loaded.TryGetValue(index, out data))
        {
            data = Resources.Load<T>(m_folder + "/" + KeyAt(index));
            m_loaded[index] = data;
        }
        return (T)data;
    }

    public T GetData<T>(Func<T, bool> predicate) where T : ScriptableObject
    {
        for (int i = 0; i < DataCount; i++)
        {
            T data = GetData<T>(i);
            if (data != null && predicate(data))
            {
                return data;
            }
        }
        return null;
    }

    public void UnloadAll()
    {
        foreach (ScriptableObject data in m_loaded.Values)
        {
            Resources.UnloadAsset(data);
        }
        m_loaded.Clear();
    }
}
