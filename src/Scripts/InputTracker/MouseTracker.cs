/*
 * Turns left mouse button input into one synthetic Touch per frame and feeds it to an inner
 * TouchTracker. It re-raises that tracker's start and end events and copies its position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MouseTracker : IInputTracker
{
    public Vector2 CurrentPosition { get; private set; }

    public event Action OnStartInput;
    public event Action OnEndInput;

    /// <summary>
    /// Time of the last mouse frame. It is reset on press, so the first touch has a delta time of
    /// zero.
    /// </summary>
    private float _lastMouseMovementTimeStamp;
    private List<Touch> _touches = new List<Touch>();

    private readonly TouchTracker TouchTracker;

    public MouseTracker()
    {
        TouchTracker = new TouchTracker();
        TouchTracker.OnStartInput += () => OnStartInput?.Invoke();
        TouchTracker.OnEndInput += () => OnEndInput?.Invoke();
    }

    /// <summary>
    /// Reads the mouse directly rather than the touches argument, and does nothing on frames
    /// without button activity.
    /// </summary>
    public void Update(Touch[] touches)
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Touch touch = new Touch
            {
                position = mousePosition,
                phase = TouchPhase.Moved
            };

            // Phases are set in the order Moved, Began, Stationary, Ended, with later ones
            // overriding. Began survives because the press has just cleared the history, and Ended
            // always wins on release.
            if (Input.GetMouseButtonDown(0))
            {
                resetFlags();
                touch.phase = TouchPhase.Began;
            }

            float delta = Time.time - _lastMouseMovementTimeStamp;
            _lastMouseMovementTimeStamp = Time.time;

            touch.deltaTime = delta;

            // a position repeated from the previous point counts as stationary
            if (_touches.Count > 0)
            {
                if (touch.position == _touches[_touches.Count - 1].position)
                {
                    touch.phase = TouchPhase.Stationary;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                touch.phase = TouchPhase.Ended;
            }

            // The history grows every frame the button is held and is replaced only on the next
            // press or Reset.
            _touches.Add(touch);

            TouchTracker.Update(new Touch[] { touch });
            CurrentPosition = TouchTracker.CurrentPosition;
        }
    }

    public void Reset()
    {
        TouchTracker.Reset();

        resetFlags();
    }

    private void resetFlags()
    {
        _lastMouseMovementTimeStamp = Time.time;
        _touches = new List<Touch>();
    }
}
