using UnityEngine;

public class VehicleSkins : ScriptableObject
{
}
