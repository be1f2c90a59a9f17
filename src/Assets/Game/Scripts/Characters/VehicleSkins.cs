using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skin: how each vehicle type looks in it, and the driver's suit that goes with it.
/// </summary>
public class VehicleSkins : ScriptableObject
{
    public string skinID;

    [SerializeField]
    List<VehicleSkin> m_vehicleSkins = new List<VehicleSkin>();

    [SerializeField]
    Material m_driverSkin;

    public VehicleSkin GetSkin(VehicleType vehicleType)
    {
        for (int i = 0; i < m_vehicleSkins.Count; i++)
        {
            if (m_vehicleSkins[i].vehicleType == vehicleType)
            {
                return m_vehicleSkins[i];
            }
        }
        return null;
    }

    public Material GetDriverSkin()
    {
        return m_driverSkin;
    }
}
