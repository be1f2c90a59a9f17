using UnityEngine;

namespace Track
{
    /// <summary>
    /// On a crash collider: hitting it makes its own crash, a launch in the collider's direction, instead of the
    /// vehicle's usual one.
    /// </summary>
    public class CrashOverride : MonoBehaviour
    {
        [Tooltip("Only vehicles at this gear or above crash this way")]
        public int minGearToOverride = 1;
        [Tooltip("Velocity given to the vehicle, in the collider's space")]
        public Vector3 launchVelocity = new Vector3(0f, 10f, 10f);

        public bool IsCrashOverrided(VehicleCollision vehicleCollision)
        {
            return enabled && vehicleCollision.vehicleMovement.currentGearLevel >= minGearToOverride;
        }

        public void DoCrash(VehicleCollision vehicleCollision)
        {
            vehicleCollision.vehicleRB.velocity = transform.TransformDirection(launchVelocity);
            SprintGameplayManager.Instance.TimeManager.PrepCrashSlowMo();
            vehicleCollision.vehicleArrangement.DriverCharacter.DriverCrash(vehicleCollision);
        }
    }
}
