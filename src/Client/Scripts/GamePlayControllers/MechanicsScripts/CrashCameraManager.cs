using UnityEngine;

/// <summary>
/// The crash cameras: when the player crashes, the crash camera follows the wreck within the track's limits.
/// </summary>
public class CrashCameraManager : MonoBehaviour
{
    public CrashFollowCamera currentCamera;

    [Header("Limits")]
    [Tooltip("The far corner of the track (set when the track is laid); the crash cameras stay between it and zero")]
    public Vector3 TrackLimit = new Vector3(400f, 40f, 400f);
    public float maxCameraHeight = 40f;
    public LayerMask CameraRaycastMask;

    private void OnEnable()
    {
        RaceStateManager.raceCrashed += StartCrashCamera;
    }

    private void OnDisable()
    {
        RaceStateManager.raceCrashed -= StartCrashCamera;
    }

    void StartCrashCamera()
    {
        if (SprintGameplayManager.Instance.isPVPMode)
            return;

        VehicleMovement player = SprintGameplayManager.Instance.TrackManager.VehicleMovement;
        currentCamera.StartFollow(this, player.gameObject);

        VehicleCollision playerCollision = player.GetComponent<VehicleCollision>();
        if (playerCollision.DriverRagdoll != null)
            currentCamera.OnRagdollEjected(playerCollision.DriverRagdoll.HipsRigidBody.transform);
    }

    public void StopCrashCamera()
    {
        currentCamera.StopFollow();
    }
}
