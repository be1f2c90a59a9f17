using UnityEngine;

/// <summary>
/// The driver of a vehicle: dressed in the driver suit of the vehicle's skin; in a crash it either stays in the
/// seat or is thrown out as a ragdoll.
/// </summary>
public class CharacterDriver : MonoBehaviour
{
    public SkinnedMeshRenderer driverRenderer;
    public Animator driverAnimator;
    public CharacterRagdoll ragdoll;
    [Tooltip("Upward speed given to a driver thrown out of the vehicle")]
    public float ejectUpSpeed = 8f;

    public void Paint(Material driverSkin)
    {
        driverRenderer.sharedMaterial = driverSkin;
    }

    /// <summary>The driver is thrown out of the crashing vehicle and the crash camera follows the ragdoll.</summary>
    public void SwitchRagdollMode(VehicleCollision vehicleCollision)
    {
        driverAnimator.enabled = false;
        ragdoll.Eject(vehicleCollision.vehicleRB.velocity + Vector3.up * ejectUpSpeed);
        vehicleCollision.DriverRagdoll = ragdoll;

        CrashFollowCamera crashCam = SprintGameplayManager.Instance.CrashCamMan.currentCamera;
        if (crashCam.crashFollowObj != null)
            crashCam.OnRagdollEjected(ragdoll.HipsRigidBody.transform);
    }

    /// <summary>The driver stays in the seat and takes the crash.</summary>
    public void DriverCrash(VehicleCollision vehicleCollision)
    {
        driverAnimator.SetTrigger("Crash");
    }
}
