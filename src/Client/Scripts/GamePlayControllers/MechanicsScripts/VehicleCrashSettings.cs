using UnityEngine;

/// <summary>
/// How likely a vehicle's driver is thrown out in a crash.
/// </summary>
[System.Serializable]
public class VehicleCrashSettings
{
    [Range(0f, 1f)]
    public float CarChanceOfRagdollEjected = 0.5f;
    [Range(0f, 1f)]
    public float RacerChanceOfRagdollEjected = 0.5f;
    [Range(0f, 1f)]
    public float TruckChanceOfRagdollEjected = 0.5f;
    [Tooltip("The driver is only thrown out at this gear or above")]
    public int MinGearToEjectDriver = 4;
}
