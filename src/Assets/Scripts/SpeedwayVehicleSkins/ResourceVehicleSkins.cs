using System;
using UnityEngine;

/// <summary>
/// A reference to a skin asset under Resources, loaded when it is first asked for.
/// </summary>
[Serializable]
public class ResourceVehicleSkins
{
    [SerializeField]
    string m_path;

    [NonSerialized]
    VehicleSkins m_loaded;

    public VehicleSkins Get()
    {
        if (m_loaded == null)
        {
            m_loaded = Resources.Load<VehicleSkins>(m_path);
        }
        return m_loaded;
    }
}
