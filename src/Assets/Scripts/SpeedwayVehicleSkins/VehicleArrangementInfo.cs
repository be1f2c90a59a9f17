/*
 * Serializable entry pairing a locked vehicle type with two arrangement resources, one for the
 * normal vehicle and one for its ghost, each resolved through that resource's Get call.
 */
using System;
using UnityEngine;

[Serializable]
internal class VehicleArrangementInfo
{
    [SerializeField]
    [Lock]
    private VehicleType m_vehicleType;

    [SerializeField]
    private ResourceVehicleArrangement m_resourceVehicleArrangement;

    [SerializeField]
    private ResourceVehicleArrangement m_resourceVehicleArrangementGhost;

    public VehicleType VehicleType { get { return m_vehicleType; } }

    public VehicleArrangement Get()
    {
        return m_resourceVehicleArrangement.Get();
    }

    public VehicleArrangement GetGhost()
    {
        return m_resourceVehicleArrangementGhost.Get();
    }
}
