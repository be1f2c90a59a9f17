using UnityEngine;

public class PlayerFollowCamera2 : MonoBehaviour {
    [Header("Camera Follow Parameters")]
    public VehicleMovement carController;
    public CameraShakeHandler cameraShakeHandler;
    [Header("Camera Zoom")]
    public float zoomAmountFromYOffset;
    public float fromXOffset;
    public float fromZOffset;
    [Tooltip("Camera zoom curve from 1 to -1")]
    public AnimationCurve cameraZoomInCurve;
    [Tooltip("Camera zoom curve from -1 to 1")]
    public AnimationCurve cameraZoomOutCurve;
    [ShowOnly]
    public Vector3 lastRotation;
    [ShowOnly]
    public Vector3 newRotation;
    public CameraSetup thisCamera;
    [Header("New Accel/Decel")]
    public AnimationCurve accelCurve;
    public float timeToAccel = 0.5f;
    private float newAccelTimer = 0;
    private float backupAccelTimer = 0;
    private bool isAccel = false;
    public AnimationCurve decelCurve;
    public float timeToDecel = 0.5f;
    private float newDecelTimer = 0;
    private float backupDecelTimer = 0;
    private bool isDecel = false;
    [ShowOnly]
    public bool doExtra = false;
    public CrashFollowCamera crashTakeOverFollowCam;

    private void Awake()
    {
        doExtra = false;
        lastRotation = this.transform.eulerAngles;
    }

    public void ActivateCamera()
    {
        gameObject.SetActive(true);
        thisCamera.Activate();
    }

    public void DeactivateCamera()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A press while already accelerating sets doExtra, which runs a second timer added onto the
    /// curve. A first press restarts the main timer.
    /// </summary>
    public void DoAcceleration()
    {
        if (isAccel)
        {
            doExtra = true;
        }
        else
        {
            //if this is the first time we are starting an acceleration
            doExtra = false;
            newAccelTimer = 0;
        }
        isAccel = true;
        isDecel = false;
    }

    private float EvaluateAcceleration()
    {
        float result = 0;

        newAccelTimer += Time.deltaTime;
        // The clamp makes the timer land exactly on timeToAccel, so the epsilon test below is
        // reached.
        newAccelTimer = Mathf.Clamp(newAccelTimer, 0, timeToAccel);
        if (doExtra)
        {
            backupAccelTimer += Time.deltaTime;
        }

        float percentOfTime = newAccelTimer / timeToAccel;
        // backupAccelTimer is raw seconds and is not divided by timeToAccel.
        float rotVal = accelCurve.Evaluate(percentOfTime) + accelCurve.Evaluate(backupAccelTimer);

        result = rotVal;

        // At the end of the span, a pending extra press hands its elapsed time to the main timer,
        // so the curve continues from there. Otherwise acceleration ends and the timer resets.
        if (Mathf.Abs(newAccelTimer - timeToAccel) <= Mathf.Epsilon)
        {
            // if doExtra is true, that means we've pressed and are pressing the accel button again during Accel
            if (doExtra)
            {
                newAccelTimer = backupAccelTimer;
                backupAccelTimer = 0;
                doExtra = false;
            }
            //If isAccel is true, but doExtra is false, then we had a first press, but because the timer is done, we can stop Accel
            else
            {
                newAccelTimer = 0;
                isAccel = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Mirrors DoAcceleration. Starting either one clears the other's flag.
    /// </summary>
    public void DoDeceleration()
    {

        if (isDecel)
        {
            doExtra = true;
        }
        else
        {
            //if this is the first time we are starting an deceleration
            doExtra = false;
            newDecelTimer = 0;
        }
        isAccel = false;
        isDecel = true;
    }

    private float EvaluateDeceleration()
    {
        float result = 0;


        newDecelTimer += Time.deltaTime;
        newDecelTimer = Mathf.Clamp(newDecelTimer, 0, timeToDecel);
        if (doExtra)
        {
            backupDecelTimer += Time.deltaTime;
        }

        float percentOfTime = newDecelTimer / timeToDecel;
        // Deceleration subtracts the extra term, where acceleration adds it. backupDecelTimer is
        // also raw seconds.
        float rotVal = decelCurve.Evaluate(percentOfTime) - decelCurve.Evaluate(backupDecelTimer);

        result = rotVal;

        // Same handover as acceleration: the extra press carries over, or deceleration ends.
        if (Mathf.Abs(newDecelTimer - timeToDecel) <= Mathf.Epsilon)
        {
            // if doExtra is true, that means we've pressed and are pressing the decel button again during Decel
            if (doExtra)
            {
                newDecelTimer = backupDecelTimer;
                backupDecelTimer = 0;
                doExtra = false;
            }
            //If isDecel is true, but doExtra is false, then we had a first press, but because the timer is done, we can stop Decel
            else
            {
                newDecelTimer = 0;
                isDecel = false;
            }
        }

        return result;
    }
}
