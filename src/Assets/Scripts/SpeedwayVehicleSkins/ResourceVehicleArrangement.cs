using System;
using UnityEngine;

/// <summary>
/// A reference to a vehicle prefab (its VehicleArrangement root), instantiated by the garage when a vehicle spawns.
/// </summary>
[Serializable]
public class ResourceVehicleArrangement
{
    [SerializeField]
    VehicleArrangement m_vehiclePrefab;

    public VehicleArrangement Get()
    {
        return m_vehiclePrefab;
    }
}
