using UnityEngine;

public class GarageVehiclesData : ScriptableObject
{
}
