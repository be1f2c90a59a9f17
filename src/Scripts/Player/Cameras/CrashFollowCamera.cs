using Cameras;
using UnityEngine;

/// <summary>
/// The camera that follows a crash: it looks at the wreck (or the thrown out driver), moved from behind or in
/// front of it, and shakes on hard hits.
/// </summary>
public class CrashFollowCamera : MonoBehaviour
{
    public CameraSetup thisCamera;
    [System.NonSerialized]
    public CrashCameraManager CrashCamManager;
    [System.NonSerialized]
    public Transform LookTarget;
    [System.NonSerialized]
    public GameObject crashFollowObj;

    [Tooltip("Follow the crash from in front of the vehicle instead of from behind")]
    public bool followFromFront;
    public float shakeTime = 0.3f;
    public float shakeAmount = 0.5f;

    private CrashCameraMovementBase movement;
    private float shakeTimer;

    /// <summary>The camera takes over from the race camera and follows the crashed vehicle.</summary>
    public void StartFollow(CrashCameraManager manager, GameObject followObj)
    {
        CrashCamManager = manager;
        crashFollowObj = followObj;
        LookTarget = followObj.transform;
        transform.position = CameraSetup.MainCamera != null ? CameraSetup.MainCamera.transform.position : LookTarget.position;

        if (followFromFront)
            movement = new FollowFrontCrashCamera(this);
        else
            movement = new FollowBackCrashCamera(this);

        gameObject.SetActive(true);
        thisCamera.Activate();
    }

    public void StopFollow()
    {
        movement = null;
        crashFollowObj = null;
        LookTarget = null;
        shakeTimer = 0f;
    }

    /// <summary>The driver was thrown out: the camera follows the driver.</summary>
    public void OnRagdollEjected(Transform ragdollTarget)
    {
        LookTarget = ragdollTarget;
        if (movement != null)
            movement.OnRagdollEjected();
    }

    public void MattStartShake()
    {
        shakeTimer = shakeTime;
    }

    private void LateUpdate()
    {
        if (movement == null || LookTarget == null)
            return;

        movement.Step();

        if (shakeTimer > 0f)
        {
            shakeTimer -= Time.unscaledDeltaTime;
            transform.position += Random.onUnitSphere * shakeAmount * Mathf.Clamp01(shakeTimer / shakeTime);
        }
    }
}
