using System;
using UnityEngine;

/// <summary>
/// A reference to a data asset under Resources, loaded when it is first asked for.
/// </summary>
[Serializable]
public class ResourcesData
{
    [SerializeField]
    string m_path;

    [NonSerialized]
    ScriptableObject m_loaded;

    public T Get<T>() where T : ScriptableObject
    {
        if (m_loaded == null)
        {
            m_loaded = Resources.Load<T>(m_path);
        }
        return (T)m_loaded;
    }
}
