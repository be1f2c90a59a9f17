using UnityEngine;

/// <summary>
/// The race camera: it follows the player's vehicle from behind and above, swings out on turns and pulls back
/// as the gears go up.
/// </summary>
public class BetterCameraFollow : MonoBehaviour
{
    public VehicleMovement target;
    public CameraSetup thisCamera;

    [Header("Follow")]
    public Vector3 followOffset = new Vector3(0f, 12f, -14f);
    public float followSpeed = 8f;
    public float rotateSpeed = 5f;

    [Header("Moves")]
    [Tooltip("Sideways swing of the camera on a turn")]
    public float turnSwing = 3f;
    [Tooltip("Extra distance behind the vehicle for each gear")]
    public float distancePerGear = 1f;
    [Tooltip("Drop of the camera on landing")]
    public float landingDip = 1.5f;

    private bool following;
    private float swing;
    private float extraDistance;
    private float dip;

    /// <summary>The race starts rolling: this camera takes over, straight behind the vehicle.</summary>
    public void DoCameraRollingStart()
    {
        following = true;
        ResetCamera();
        thisCamera.Activate();
        transform.position = TargetPosition();
        transform.rotation = Quaternion.Euler(target.currentHeading);
    }

    public void DoCameraLanding()
    {
        dip = landingDip;
    }

    /// <summary>The camera swings back in behind the vehicle.</summary>
    public void ResetCamera()
    {
        swing = 0f;
    }

    public void DoCameraLeftTurn()
    {
        swing = turnSwing;
    }

    public void DoCameraRightTurn()
    {
        swing = -turnSwing;
    }

    public void DoCameraGearUp()
    {
        extraDistance = target.currentGearLevel * distancePerGear;
    }

    public void DoCameraGearDown()
    {
        extraDistance = target.currentGearLevel * distancePerGear;
    }

    Vector3 TargetPosition()
    {
        Quaternion heading = Quaternion.Euler(0f, target.transform.eulerAngles.y, 0f);
        Vector3 offset = followOffset + new Vector3(swing, -dip, -extraDistance);
        return target.transform.position + heading * offset;
    }

    private void LateUpdate()
    {
        if (!following || target.vehicleArrangement == null || !target.canMove && !target.onRollingStart)
            return;

        dip = Mathf.MoveTowards(dip, 0f, Time.deltaTime * landingDip * 2f);
        transform.position = Vector3.Lerp(transform.position, TargetPosition(), Time.deltaTime * followSpeed);
        Quaternion look = Quaternion.LookRotation(target.transform.position - transform.position);
        transform.rotation = Quaternion.Lerp(transform.rotation, look, Time.deltaTime * rotateSpeed);
    }
}
