using UnityEngine;

///<summary>
///Turns the active garage pedastal: it turns slowly by itself; a finger swiped across the screen turns it with the
///finger and, once let go, it eases out along the deceleration curve before turning by itself again.
///Equipping its vehicles spins it a full turn.
///</summary>
public class GarageCarousel
{
    private const float RotatePerSecond = 20f;
    private const float MovePerSecond = 360f;
    private const float DecelTime = 1.5f;
    private const float DelayUntilRotateAgain = 0.5f;
    private const float SpinAroundTime = 1f;

    private readonly Transform Pedastal;
    private readonly AnimationCurve DecelCurve;
    private readonly IInputTracker InputTracker;
    private readonly Quaternion StartRotation;

    private bool _waitingToProcessInput;
    private bool _controlling;
    private bool _canRotate = true;
    private bool _spinning;

    private Vector2 _startPos;
    private Vector3 _startEul;
    private float _goalY;
    private float _currentAddedY;
    private float _endControlY;
    private float _decelTimer;
    private float _timer;
    private float _spinTimer;

    public GarageCarousel(Transform pedastal, AnimationCurve decelCurve)
    {
        Pedastal = pedastal;
        DecelCurve = decelCurve;
        StartRotation = pedastal.localRotation;

        InputTracker = InputTrackerFactory.Create();
        InputTracker.OnStartInput += () => _waitingToProcessInput = true;
        InputTracker.OnEndInput += onEndInput;
    }

    //back to the starting angle, turning by itself
    public void Initialise()
    {
        Pedastal.localRotation = StartRotation;

        InputTracker.Reset();
        _waitingToProcessInput = false;
        _controlling = false;
        _spinning = false;
        _canRotate = true;
    }

    public void SpinPedastalAround()
    {
        _controlling = false;
        _canRotate = false;
        _spinning = true;
        _spinTimer = 0f;
        _startEul = Pedastal.localEulerAngles;
    }

    public void Update()
    {
        InputTracker.Update(Input.touches);
        if (_waitingToProcessInput)
        {
            processInput();
            _waitingToProcessInput = false;
        }

        if (_spinning)
        {
            updateSpin();
        }
        else if (_controlling)
        {
            updateUserControlledRotation();
        }
        else if (!_canRotate)
        {
            updateDecelRotation();
        }

        if (_canRotate)
        {
            Pedastal.Rotate(new Vector3(0f, RotatePerSecond * Time.deltaTime, 0f));
        }
    }

    private void processInput()
    {
        if (_spinning)
        {
            return;
        }

        _controlling = true;
        _canRotate = false;
        _startPos = InputTracker.CurrentPosition;
        _startEul = Pedastal.localEulerAngles;
        _goalY = 0f;
        _currentAddedY = 0f;
    }

    private void onEndInput()
    {
        if (!_controlling)
        {
            return;
        }

        _controlling = false;
        _endControlY = _currentAddedY;
        _decelTimer = 0f;
        _timer = 0f;
    }

    //half a screen's swipe is half a turn
    private void updateUserControlledRotation()
    {
        _goalY = ((InputTracker.CurrentPosition.x - _startPos.x) / (Screen.width / 2f)) * -180f;
        _currentAddedY = Mathf.MoveTowards(_currentAddedY, _goalY, MovePerSecond * Time.deltaTime);

        Pedastal.localEulerAngles = _startEul + new Vector3(0f, _currentAddedY, 0f);
    }

    //eases on from where the finger left it to where it was heading
    private void updateDecelRotation()
    {
        _timer += Time.deltaTime;
        _decelTimer += Time.deltaTime;

        float addedY = Mathf.Lerp(_endControlY, _goalY, DecelCurve.Evaluate(Mathf.Clamp01(_decelTimer / DecelTime)));
        Pedastal.localEulerAngles = _startEul + new Vector3(0f, addedY, 0f);

        if (_timer >= DecelTime + DelayUntilRotateAgain)
        {
            _canRotate = true;
        }
    }

    private void updateSpin()
    {
        _spinTimer += Time.deltaTime;

        float spinY = 360f * DecelCurve.Evaluate(Mathf.Clamp01(_spinTimer / SpinAroundTime));
        Pedastal.localEulerAngles = _startEul + new Vector3(0f, spinY, 0f);

        if (_spinTimer >= SpinAroundTime)
        {
            _spinning = false;
            _canRotate = true;
        }
    }
}
