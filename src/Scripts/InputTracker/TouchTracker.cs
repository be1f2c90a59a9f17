/*
 * Records one touch stream, tracks its latest position and raises events when it starts and ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchTracker : IInputTracker
{
    private const float CalculateSwipeSpeedOverTime = 0.1f;

    public Vector2 CurrentPosition { get; private set; }

    public event Action OnStartInput;
    public event Action OnEndInput;

    private List<Touch> _touches = new List<Touch>();

    public TouchTracker()
    {
    }

    /// <summary>
    /// Handles touches in array order, so with several fingers the last one sets CurrentPosition.
    /// Began clears the history and fires OnStartInput before the touch is stored; Ended fires
    /// OnEndInput after CurrentPosition is updated.
    /// </summary>
    public void Update(Touch[] touches)
    {
        for (int i = 0; i < touches.Length; i++)
        {
            Touch newTouch = touches[i];

            if (newTouch.phase == TouchPhase.Began)
            {
                _touches = new List<Touch>();
                OnStartInput?.Invoke();
            }

            _touches.Add(newTouch);
            CurrentPosition = newTouch.position;

            if (newTouch.phase == TouchPhase.Ended)
            {
                OnEndInput?.Invoke();
            }
        }
    }

    /// <summary>
    /// Clears only the history; CurrentPosition is kept and no event fires.
    /// </summary>
    public void Reset()
    {
        _touches = new List<Touch>();
    }
}
