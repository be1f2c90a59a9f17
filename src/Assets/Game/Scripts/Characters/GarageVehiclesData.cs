using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The garage's vehicles and skins: the prefab (and ghost prefab) of each vehicle type, and the skin asset of each
/// skin ID of the Skins data.
/// </summary>
public class GarageVehiclesData : ScriptableObject
{
    [SerializeField]
    List<VehicleArrangementInfo> m_vehicleArrangements = new List<VehicleArrangementInfo>();

    [SerializeField]
    List<VehicleSkinsInfo> m_vehicleSkins = new List<VehicleSkinsInfo>();

    public VehicleSkins GetVehicleSkin(string skinID)
    {
        VehicleSkinsInfo info = m_vehicleSkins.Find(x => x.SkinID == skinID);
        if (info == null)
        {
            return null;
        }
        return info.Get();
    }

    public VehicleArrangement GetVehicleArrangementPrefab(VehicleType vehicleType)
    {
        VehicleArrangementInfo info = m_vehicleArrangements.Find(x => x.VehicleType == vehicleType);
        if (info == null)
        {
            return null;
        }
        return ForVehicleType(info.Get(), vehicleType);
    }

    public VehicleArrangement GetVehicleArrangementGhostPrefab(VehicleType vehicleType)
    {
        VehicleArrangementInfo info = m_vehicleArrangements.Find(x => x.VehicleType == vehicleType);
        if (info == null)
        {
            return null;
        }
        return ForVehicleType(info.GetGhost(), vehicleType);
    }

    //a vehicle prefab is of the vehicle type its entry is listed under
    VehicleArrangement ForVehicleType(VehicleArrangement prefab, VehicleType vehicleType)
    {
        if (prefab != null)
        {
            prefab.currentVehicleType = vehicleType;
        }
        return prefab;
    }
}
