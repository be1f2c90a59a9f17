/*
 * Fakes a drift by yawing this transform away from the vehicle's real travel direction. DriftLeft
 * and DriftRight pick the side, the duration and the curve, and reset the phase timers. Update
 * then moves through three phases driven by timers: easing into the angle, holding it, and
 * righting back. In each phase an AnimationCurve is multiplied by the target angle. Only yaw is
 * kept, and the drift particles play only during the easing phase.
 */
using UnityEngine;

public class VehicleFakeDrift : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Reference to VehicleMovement script")]
    public VehicleMovement vehicleMovement;

    [Tooltip("Length of time it takes to go from straight-on to full angle of drift")] //represents the time taking to reache the max drift angle
    [ShowOnly]
    public float timeToDrift = 0.25f;

    [Header("Drift States")]
    [ShowOnly, Tooltip("Current drifting state. Drifting - begin slide >>> Holding - hold angle >>> Righting - correct slide and straighten.")]
    public DriftState currentDriftState;
    
    public bool isLeftDrift;
    public bool isRightDrift;

    [Tooltip("Length of time for holding the full angle of drift")]
    public float timeToHoldDrift = 0.5f;
    [Tooltip("Length of time it takes to correct angle back to forward direction after hold.")]
    public float timeToRightSelf = 0.5f;

    [Header("Drift Values")]
    [Tooltip("Maximum angle of the drift")]
    public float rotateAmount = 35f;

    Vector3 actualForwardMoveVector; //represents the real moving direction of the vehicle
    Vector3 driftFacingForwardVector;

    public AnimationCurve drift90Curve;
    public AnimationCurve drift180Curve;
    public AnimationCurve drift270Curve;
    public AnimationCurve drift360Curve;
    float driftTimer = 0;
    /// <summary>
    /// The curve used for the easing phase. Start sets the 90-degree curve, and DriftLeft and
    /// DriftRight replace it.
    /// </summary>
    AnimationCurve currentDriftCurve;

    public AnimationCurve holdDriftCurve;
    float holdTimer = 0;

    public AnimationCurve rightDriftCurve;
    float rightSelfTimer = 0;

    /// <summary>
    /// Signed peak angle in degrees: +rotateAmount for right drifts and -rotateAmount for left.
    /// </summary>
    float rotationTarget;
    float currentRotation;

    public FollowAndDriftPFXController pfxController;

    void Start()
    {
        // Starts the righting timer at its end, so a vehicle that is not turning sits at the final
        // value of the righting curve instead of replaying it.
        rightSelfTimer = timeToRightSelf;
        driftTimer = 0;
        currentDriftCurve = drift90Curve;
    }

    void Update()
    {
        if (vehicleMovement.canMove)
        {
            actualForwardMoveVector = vehicleMovement.transform.forward;

            if (vehicleMovement.isTurning)
            {
                if (driftTimer < timeToDrift)
                {

                    pfxController.PlayDriftPFX();
                    currentDriftState = DriftState.Drifting;
                    // The curve output is a fraction of the peak. For example, a curve value of
                    // 0.5 on a left drift of 35 gives -17.5 degrees.
                    currentRotation = currentDriftCurve.Evaluate(driftTimer / timeToDrift) * rotationTarget;
                    driftFacingForwardVector = Quaternion.AngleAxis(currentRotation, Vector3.up) * actualForwardMoveVector;
                    driftTimer += Time.deltaTime;
                    // Clamping makes the timer land exactly on timeToDrift, so the next frame
                    // moves into the hold phase.
                    driftTimer = Mathf.Clamp(driftTimer, 0f, timeToDrift);
                    // Keeps the righting and hold phases at their start while the vehicle eases
                    // in, so each begins from the start of its curve.
                    rightSelfTimer = 0;
                    holdTimer = 0;
                }
                else if (holdTimer < timeToHoldDrift)
                {
                    currentDriftState = DriftState.Holding;
                    currentRotation = holdDriftCurve.Evaluate(holdTimer / timeToHoldDrift) * rotationTarget;
                    driftFacingForwardVector = Quaternion.AngleAxis(currentRotation, Vector3.up) * actualForwardMoveVector;
                    holdTimer += Time.deltaTime;
                    holdTimer = Mathf.Clamp(holdTimer, 0f, timeToHoldDrift);
                }
                else
                {
                    pfxController.StopDriftPFX();
                    currentDriftState = DriftState.Righting;
                    rightSelfTimer += Time.deltaTime;
                    rightSelfTimer = Mathf.Clamp(rightSelfTimer, 0, timeToRightSelf);
                    // Normalized time runs from 0 to 1 over timeToRightSelf and stays at 1 once
                    // the vehicle has righted.
                    currentRotation = rightDriftCurve.Evaluate(rightSelfTimer / timeToRightSelf) * rotationTarget;
                    driftFacingForwardVector = Quaternion.AngleAxis(currentRotation, Vector3.up) * actualForwardMoveVector;
                }
            }
            else
            {
                pfxController.StopDriftPFX();
                currentDriftState = DriftState.Righting;
                rightSelfTimer += Time.deltaTime;
                rightSelfTimer = Mathf.Clamp(rightSelfTimer, 0f, timeToRightSelf);
                currentRotation = rightDriftCurve.Evaluate(rightSelfTimer / timeToRightSelf) * rotationTarget;
                driftFacingForwardVector = Quaternion.AngleAxis(currentRotation, Vector3.up) * actualForwardMoveVector;
            }


            if (!vehicleMovement.isTurning)
            {
                // Any break in turning sends the next turn back to the easing phase, even if the
                // drift did not finish.
                driftTimer = 0;
            }

            // driftFacingForwardVector is the direction in which the vehicle wants to take. It is projected onto the direction the vehicle is moving.
            //this is the vehicle's facing direction
            transform.forward = driftFacingForwardVector;

            //make sure the rotation is maintained on all but the Y axis
            Vector3 lockXZAxisEulerRotation = transform.localEulerAngles;
            lockXZAxisEulerRotation.x = 0;
            lockXZAxisEulerRotation.z = 0;
            // Assigning forward can add pitch or roll on slopes, so the local X and Z angles are
            // zeroed to leave yaw only.
            transform.localEulerAngles = lockXZAxisEulerRotation;

            // GIZMOS ARE BEING USED TO OBSERVE THE BEHAVIOR
            Debug.DrawRay(transform.position, transform.forward, Color.magenta, 5f);
            Debug.DrawRay(transform.position, actualForwardMoveVector, Color.cyan, 5f);
        }
        else
        {
            pfxController.StopDriftPFX();
        }
    }

    public void DriftRight(float turnAmount, float timeOfTurn)
    {
        isRightDrift = true;

        isLeftDrift = false;
        rotationTarget = rotateAmount;
        ResetDriftTimers();
        timeToDrift = timeOfTurn;
        // Only exact values of 90, 180, 270 and 360 switch the curve. Any other amount keeps the
        // curve chosen before.
        if (turnAmount == 90f)
        {
            currentDriftCurve = drift90Curve;
        }
        else if (turnAmount == 180f)
        {
            currentDriftCurve = drift180Curve;
        }
        else if (turnAmount == 270f)
        {
            currentDriftCurve = drift270Curve;
        }
        else if (turnAmount == 360f)
        {
            currentDriftCurve = drift360Curve;
        }
    }

    public void DriftLeft(float turnAmount, float timeOfTurn)
    {
        isRightDrift = false;
        isLeftDrift = true;
        rotationTarget = -rotateAmount;
        ResetDriftTimers();
        timeToDrift = timeOfTurn;
        if (turnAmount == 90f)
        {
            currentDriftCurve = drift90Curve;
        }
        else if (turnAmount == 180f)
        {
            currentDriftCurve = drift180Curve;
        }
        else if (turnAmount == 270f)
        {
            currentDriftCurve = drift270Curve;
        }
        else if (turnAmount == 360f)
        {
            currentDriftCurve = drift360Curve;
        }
    }

    void ResetDriftTimers()
    {
        driftTimer = 0;
        holdTimer = 0;
        rightSelfTimer = 0;
    }
}
