/*
 * Serializable entry pairing a locked skin ID with a skins resource; Get resolves the VehicleSkins
 * through that resource's own Get call.
 */
using System;
using UnityEngine;

[Serializable]
internal class VehicleSkinsInfo
{
    [SerializeField]
    [Lock]
    private string m_skinID;

    [SerializeField]
    private ResourceVehicleSkins m_resourceVehicleSkins;

    public string SkinID { get { return m_skinID; } }

    public VehicleSkins Get()
    {
        return m_resourceVehicleSkins.Get();
    }
}
