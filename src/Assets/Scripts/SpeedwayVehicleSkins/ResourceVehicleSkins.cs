using System;
using UnityEngine;

[Serializable]
public class ResourceVehicleSkins
{
    public VehicleSkins Get()
    {
        return null;
    }
}
