using UnityEngine;

/// <summary>
/// The feel of speed for the player's vehicle: the camera's field of view widens with each gear up, narrows on
/// gear down and corners, and kicks on jumps and landings.
/// </summary>
public class JuicySpeed : MonoBehaviour
{
    [System.NonSerialized]
    public VehicleState currentState = VehicleState.None;
    [System.NonSerialized]
    public bool sameMove;

    public float baseFieldOfView = 60f;
    public float fieldOfViewPerGear = 3f;
    [Tooltip("Extra narrowing of the view when slowing for a corner")]
    public float cornerFieldOfView = 2f;
    public float jumpKick = 5f;
    public float fovChangeSpeed = 20f;

    private float targetFieldOfView = 60f;
    private bool crashed;

    private void OnEnable()
    {
        crashed = false;
        targetFieldOfView = baseFieldOfView;
    }

    public void SpeedUp(int gearLevel, bool newMove)
    {
        crashed = false;
        targetFieldOfView = baseFieldOfView + gearLevel * fieldOfViewPerGear;
    }

    public void SlowDown(int gearLevel, bool isCorner)
    {
        targetFieldOfView = baseFieldOfView + gearLevel * fieldOfViewPerGear - (isCorner ? cornerFieldOfView : 0f);
    }

    public void DoJump()
    {
        currentState = VehicleState.Jumping;
        targetFieldOfView += jumpKick;
    }

    public void DoLanding()
    {
        currentState = VehicleState.Landed;
        targetFieldOfView -= jumpKick;
    }

    /// <summary>The crash cameras take over the view.</summary>
    public void Crashed()
    {
        crashed = true;
        currentState = VehicleState.Crashing;
    }

    private void Update()
    {
        if (crashed || CameraSetup.MainCamera == null)
            return;

        CameraSetup.MainCamera.fieldOfView = Mathf.MoveTowards(CameraSetup.MainCamera.fieldOfView, targetFieldOfView, fovChangeSpeed * Time.deltaTime);
    }
}
