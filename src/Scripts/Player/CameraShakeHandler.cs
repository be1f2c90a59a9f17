/*
 * Moves the camera by offsetting its local position from where it sat at Start, using a pair of
 * animation curves for sideways (x) and vertical (y) motion. Each shake advances its own timer by
 * frame time and clamps it to its duration. It then samples both curves at the timer's fraction of
 * that duration and scales them by a multiplier. When the timer reaches the duration, it wraps to
 * zero and the camera snaps back to rest, so calling a shake every frame loops it.
 */
using UnityEngine;

public class CameraShakeHandler : MonoBehaviour
{
    public float crashScreenShakeTime = .5f;
    public AnimationCurve leftRightCrashCurve;
    public AnimationCurve upDownCrashCurve;

    private float highSpeedMultiplier = 1;
    public float highSpeedShakeTime = .5f;
    public AnimationCurve leftRightHighSpeedCurve;
    public AnimationCurve upDownHighSpeedCurve;
    private float highSpeedTimer;

    public float drivingAlongMultiplier = 1;
    public float drivingAlongLoopTime = .5f;
    public AnimationCurve leftRightStandarDrivingCurve;
    public AnimationCurve upDownStandardDrivingCurve;
    private float drivingTimer;


    /// <summary>
    /// The rest position every shake offsets from and returns to. It is captured only once, in
    /// Start.
    /// </summary>
    private Vector3 startLocalPos;

    void Start()
    {
        startLocalPos = transform.localPosition;
    }
    public void DoShaking()
    {
    }

    // screen shake for after a crash
    public void DoCrashScreenShake()
    {
    }

    void CrashScreenShake()
    {
    }

    //screen shake for redline
    public void DoHighSpeedScreenShake(int gearVal)
    {
    }

    void HighSpeedShake()
    {
        highSpeedTimer += Time.deltaTime;
        highSpeedTimer = Mathf.Clamp(highSpeedTimer, 0, highSpeedShakeTime);

        Vector3 temp = startLocalPos;
        // Example: with highSpeedShakeTime 0.5 and a timer of 0.2, both curves are sampled at 0.4.
        temp.x += leftRightHighSpeedCurve.Evaluate(highSpeedTimer / highSpeedShakeTime) * highSpeedMultiplier;
        temp.y += upDownHighSpeedCurve.Evaluate(highSpeedTimer / highSpeedShakeTime) * highSpeedMultiplier;

        transform.localPosition = temp;

        if (highSpeedTimer >= highSpeedShakeTime)
        {
            highSpeedTimer = 0;
            transform.localPosition = startLocalPos;
        }
    }

    public void StopHighSpeedShake()
    {
        highSpeedTimer = 0;
        transform.localPosition = startLocalPos;
    }


    //do screen shake for driving in general
    public void DoDrivingShake(int gearVal)
    {
    }

    void DrivingShake()
    {
        drivingTimer += Time.deltaTime;
        drivingTimer = Mathf.Clamp(drivingTimer, 0, drivingAlongLoopTime);

        Vector3 temp = startLocalPos;
        temp.x += leftRightStandarDrivingCurve.Evaluate(drivingTimer / drivingAlongLoopTime) * drivingAlongMultiplier;
        temp.y += upDownStandardDrivingCurve.Evaluate(drivingTimer / drivingAlongLoopTime) * drivingAlongMultiplier;

        transform.localPosition = temp;

        // Exact equality works because the clamp above returns drivingAlongLoopTime itself once
        // the timer passes it.
        if (drivingTimer == drivingAlongLoopTime)
        {
            drivingTimer = 0;
            transform.localPosition = startLocalPos;
        }
    }

    public void StopDrivingShake()
    {

    }
}
