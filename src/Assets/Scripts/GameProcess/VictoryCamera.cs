/*
 * Orbits a camera around the vehicle after a race, with the child camera looking at this pivot
 * every frame. Activate places the pivot at the vehicle's centre point and starts auto-spin. After
 * a win, touch drags steer the orbit; on release the angle eases toward the last drag goal, then
 * auto-spin resumes in the drag's direction. After a loss, input is ignored and the spin stops
 * near endYOnLoss.
 */
using UnityEngine;

public class VictoryCamera : MonoBehaviour
{
    public VehicleMovement vMover;
    public Vector3 extraOffset;

    [SerializeField]
    private CameraSetup childCamera;

    [SerializeField]
    private Vector3 rotationPerSecond;

    [SerializeField]
    private bool canRotate;

    /// <summary>
    /// The last drag sets this sign, so auto-spin continues the way the player moved.
    /// </summary>
    private float rotateDirection = 1f;

    public float delayUntilRotateAgain = 0.5f;

    public bool victoryCameraActive;

    public float movePerSecond = 180f;

    bool controlling;
    Vector3 startPos;
    Vector3 startEul;

    float timer;

    float goalY;
    float currentAddedY;
    float decelTimer;
    float endControlY;
    public float decelTime = 1.5f;
    public AnimationCurve camRotateDecelCurve;

    bool didLose;
    public float endYOnLoss = 180f;

    private IInputTracker _inputTracker;

    private bool _waitingToProcessInput;

    private void Awake()
    {
        _inputTracker = InputTrackerFactory.Create();
        _inputTracker.OnStartInput += onStartInput;
        _inputTracker.OnEndInput += onEndInput;
    }

    private void OnDestroy()
    {
        _inputTracker.OnStartInput -= onStartInput;
        _inputTracker.OnEndInput -= onEndInput;
    }

    public void Activate(bool didWin)
    {
        transform.position = vMover.vehicleArrangement.CenterPoint.position + extraOffset;

        childCamera.Activate();

        canRotate = true;
        didLose = !didWin;
    }

    public void ResumeRotate()
    {
        canRotate = true;
    }

    void Update()
    {
        if (!didLose)
        {
            // The tracker raises its events inside this call. The start handler only sets a flag,
            // and the drag is set up right after, in the same frame.
            _inputTracker.Update(Input.touches);
            if (_waitingToProcessInput)
            {
                processInput();
                _waitingToProcessInput = false;
            }
            
            if (controlling)
            {
                updateUserControlledRotation();
            }

            if (!canRotate && !controlling)
            {
                updateDefaultRotation();
            }
        }

        if (canRotate)
        {
            updateRotation();
        }

        childCamera.transform.LookAt(transform);
    }

    private void updateUserControlledRotation()
    {
        Vector3 currentPos = _inputTracker.CurrentPosition;
        // Half the screen width maps to 180 degrees: on a 1080 pixel wide screen, a 270 pixel drag
        // right gives goalY 90. The angle then follows at most movePerSecond degrees per unscaled
        // second.
        goalY = ((currentPos.x - startPos.x) / (Screen.width / 2f)) * 180f;
        currentAddedY = Mathf.MoveTowards(currentAddedY, goalY, movePerSecond * Time.unscaledDeltaTime);

        transform.localEulerAngles = startEul + new Vector3(0, currentAddedY, 0);

        if (goalY > currentAddedY)
        {
            rotateDirection = 1f;
        }
        else if (goalY < currentAddedY)
        {
            rotateDirection = -1f;
        }
    }

    private void updateDefaultRotation()
    {
        timer += Time.unscaledDeltaTime;
        decelTimer += Time.unscaledDeltaTime;

        // Eases along the curve from the angle held at release toward the last goal. timer is
        // zeroed when the touch begins and only advances here, after release, so auto-spin resumes
        // delayUntilRotateAgain seconds after letting go.
        currentAddedY = Mathf.Lerp(endControlY, goalY, camRotateDecelCurve.Evaluate(decelTimer / decelTime));
        transform.localEulerAngles = startEul + new Vector3(0, currentAddedY, 0);

        if (timer >= delayUntilRotateAgain)
        {
            canRotate = true;
        }
    }

    private void updateRotation()
    {
        transform.Rotate(rotationPerSecond * Time.unscaledDeltaTime * rotateDirection);

        if (didLose)
        {
            // The spin halts once the yaw is within 2 degrees of endYOnLoss; for 180, that is
            // between 178 and 182.
            if(transform.localEulerAngles.y >= (endYOnLoss- 2f))
            {
                if(transform.localEulerAngles.y <= (endYOnLoss + 2f))
                {
                    canRotate = false;
                }
            }
        }
    }

    private void onStartInput()
    {
        _waitingToProcessInput = true;
    }

    private void processInput()
    {
        controlling = true;
        canRotate = false;
        startPos = _inputTracker.CurrentPosition;
        startEul = transform.localEulerAngles;
        timer = 0f;
        goalY = 0f;
        currentAddedY = 0f;
    }

    private void onEndInput()
    {
        controlling = false;
        endControlY = currentAddedY;
        decelTimer = 0f;
    }
}
