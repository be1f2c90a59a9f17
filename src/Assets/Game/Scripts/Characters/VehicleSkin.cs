using UnityEngine;

/// <summary>
/// How one vehicle type looks in a skin: its body and wheel materials, the ghost materials it may bring for
/// ghost opponents, and the exhaust flames shown behind it.
/// </summary>
[System.Serializable]
public class VehicleSkin
{
    public VehicleType vehicleType;

    public Material SkinMat;
    public Material WheelMat;

    [Tooltip("Used instead of the garage's ghost material when set")]
    public Material CustomGhostSkinMat;
    [Tooltip("Used instead of the garage's ghost wheel material when set")]
    public Material CustomGhostWheelMat;

    [Tooltip("The exhaust flames (particle system object) spawned on the vehicle's flame points")]
    public GameObject ParticleSyst;
}
