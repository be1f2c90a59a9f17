using UnityEngine;

/// <summary>
/// The root of a vehicle's prefab: its body, wheels, driver, animator, paint and crash settings.
/// </summary>
public class VehicleArrangement : MonoBehaviour
{
    [Header("Vehicle")]
    public VehicleType currentVehicleType = VehicleType.Sprint_Car;
    public Animator vehicleAnimator;
    public VehiclePaintHandler vehiclePaintHandler;
    [Tooltip("The vehicle's body box, that the track's barriers hit")]
    public BoxCollider bodyCollider;

    [Header("Driver")]
    public CharacterDriver DriverCharacter;

    [Header("Points")]
    public Transform CenterPoint;
    public Transform middleBasePointForJumps;
    public Transform FireEnginePosition;

    [Header("Wheels")]
    public Transform[] wheels;
    [Tooltip("Wheel spin in degrees per second for each gear")]
    public float wheelSpinPerGear = 360f;

    [Header("Suspension")]
    [Tooltip("The part of the vehicle that dips on landing")]
    public Transform suspensionBody;
    public float suspensionDip = 0.3f;
    public float suspensionTime = 0.4f;
    private float suspensionTimer;

    [Header("Animation")]
    public float TurnDuration = 0.3f;
    public float StraightDurationMin = 0.3f;
    public float StraightDurationMax = 0.9f;
    public float DelayBeforeTurn = 0.05f;

    [Header("Crash")]
    public VehicleCrashSettings vehicleCrashSettings;
    [Tooltip("Parts that break off when the wreck hits something")]
    public Transform[] detachableParts;
    [Tooltip("Speed at which a hit breaks a part off")]
    public float detachSpeed = 5f;
    private int detachedCount;

    /// <summary>
    /// Readies a newly spawned vehicle: the player's body is tagged as the player's.
    /// </summary>
    public void Setup(bool isPlayer)
    {
        detachedCount = 0;
        if (isPlayer)
            bodyCollider.gameObject.tag = "PlayerBody";
    }

    public void SetupDriver(Material driverSkin)
    {
        DriverCharacter.Paint(driverSkin);
    }

    /// <summary>The paint is done: the vehicle's meshes can be batched (a renderer task, nothing to do here).</summary>
    public void BatchMesh()
    {
    }

    public void RotateWheels(int gearLevel)
    {
        for (int i = 0; i < wheels.Length; i++)
            wheels[i].Rotate(Vector3.right, wheelSpinPerGear * gearLevel * Time.deltaTime, Space.Self);
    }

    /// <summary>The vehicle lands: its body dips and springs back.</summary>
    public void ApplySuspensionForce()
    {
        suspensionTimer = suspensionTime;
    }

    private void Update()
    {
        if (suspensionTimer > 0f)
        {
            suspensionTimer = Mathf.Max(0f, suspensionTimer - Time.deltaTime);
            float t = 1f - suspensionTimer / suspensionTime;
            suspensionBody.localPosition = Vector3.down * suspensionDip * Mathf.Sin(t * Mathf.PI);
        }
    }

    /// <summary>The vehicle crashes: the animation stops so the wreck is left to physics.</summary>
    public void PrepCrash()
    {
        suspensionTimer = 0f;
        vehicleAnimator.enabled = false;
    }

    /// <summary>A hard hit on the wreck breaks the next part off, leaving it where it was.</summary>
    public void DetachParts(Collision collision)
    {
        if (detachedCount >= detachableParts.Length || collision.relativeVelocity.magnitude < detachSpeed)
            return;

        Transform part = detachableParts[detachedCount];
        detachedCount++;
        part.SetParent(SprintGameplayManager.Instance.spawnCleanerTransform, true);
    }
}
