using System;
using UnityEngine;

[Serializable]
public class ResourceVehicleArrangement
{
    public VehicleArrangement Get()
    {
        return null;
    }
}
