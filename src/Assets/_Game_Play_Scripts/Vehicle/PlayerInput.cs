using UnityEngine;

/// <summary>
/// The player's touches in the race: a tap or an up swipe shifts up, a down swipe shifts down, a left or right
/// swipe turns (and drifts the body). Before the race a tap ends the intro cameras; after a crash a swipe tumbles the wreck.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    public VehicleMovement vehicleMoveScript;
    public VehicleCollision vehicleCollisionScript;
    public VehicleFakeDrift vehicleFakeDrift;

    [Tooltip("Length of a swipe, as a part of the screen's height")]
    public float minSwipeDistance = 0.05f;

    [Header("Controls")]
    public bool upControlEnabled = true;
    public bool downControlEnabled = true;
    public bool leftControlEnabled = true;
    public bool rightControlEnabled = true;

    private bool inputReady;
    private bool touching;
    private bool swiped;
    private int fingerId;
    private Vector2 touchStart;

    private void OnEnable()
    {
        RaceStateManager.raceLoading += ResetInput;
    }

    private void OnDisable()
    {
        RaceStateManager.raceLoading -= ResetInput;
    }

    void ResetInput()
    {
        inputReady = false;
        touching = false;
    }

    /// <summary>The race is about to start: the player's touches drive the vehicle from now on.</summary>
    public void ReadyInput()
    {
        inputReady = true;
    }

    public void EnabledAllControls()
    {
        upControlEnabled = true;
        downControlEnabled = true;
        leftControlEnabled = true;
        rightControlEnabled = true;
    }

    private void Update()
    {
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; i++)
        {
            Touch touch = touches[i];
            if (touch.phase == TouchPhase.Began && !touching)
            {
                touching = true;
                swiped = false;
                fingerId = touch.fingerId;
                touchStart = touch.position;
                continue;
            }

            if (!touching || touch.fingerId != fingerId)
                continue;

            if (touch.phase == TouchPhase.Moved && !swiped)
            {
                Vector2 swipe = touch.position - touchStart;
                if (swipe.magnitude >= minSwipeDistance * Screen.height)
                {
                    swiped = true;
                    Swipe(swipe);
                }
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                touching = false;
                if (!swiped && touch.phase == TouchPhase.Ended)
                    Tap();
            }
        }
    }

    void Tap()
    {
        if (SprintGameplayManager.Instance.RaceStateManager.currentRaceState == RaceStates.ReadyToRace)
        {
            //tap to play: the intro ends and the pre race begins
            SprintGameplayManager.Instance.IntroCamMan.StopIntroCameras();
            return;
        }

        if (CanDrive())
            Accelerate();
    }

    void Swipe(Vector2 swipe)
    {
        if (vehicleCollisionScript.hasCrashed)
        {
            //tumble the wreck the way of the swipe
            Vector3 swipeDirection = Quaternion.Euler(0f, vehicleMoveScript.transform.eulerAngles.y, 0f) * new Vector3(swipe.x, 0f, swipe.y).normalized;
            vehicleCollisionScript.EffectCrashWithInput(Vector3.Cross(Vector3.up, swipeDirection));
            return;
        }

        if (!CanDrive())
            return;

        if (Mathf.Abs(swipe.y) >= Mathf.Abs(swipe.x))
        {
            if (swipe.y > 0f)
            {
                Accelerate();
            }
            else if (downControlEnabled)
            {
                vehicleMoveScript.DoDeceleration(true);
            }
        }
        else if (swipe.x < 0f)
        {
            if (leftControlEnabled)
            {
                vehicleMoveScript.DoLeftTurn();
                if (vehicleMoveScript.IsLeftTurn)
                    vehicleFakeDrift.DriftLeft(90f, 90f / vehicleMoveScript.currentTurnSpeed);
                if (InOnBoarding())
                    SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckLeftInput();
            }
        }
        else if (rightControlEnabled)
        {
            vehicleMoveScript.DoRightTurn();
            if (vehicleMoveScript.IsRightTurn)
                vehicleFakeDrift.DriftRight(90f, 90f / vehicleMoveScript.currentTurnSpeed);
            if (InOnBoarding())
                SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckRightInput();
        }
    }

    void Accelerate()
    {
        if (!upControlEnabled)
            return;

        vehicleMoveScript.DoAcceleration();
        if (InOnBoarding())
            SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckUpInput();
    }

    bool CanDrive()
    {
        return inputReady && vehicleMoveScript.canMove && SprintGameplayManager.Instance.RaceStateManager.currentRaceState == RaceStates.Racing;
    }

    bool InOnBoarding()
    {
        return SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obGameMan != null;
    }
}
