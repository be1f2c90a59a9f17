using System;
using UnityEngine;

/// <summary>
/// Follows one finger (or the mouse) across frames and says when an input starts and ends.
/// </summary>
public interface IInputTracker
{
    Vector2 CurrentPosition { get; }

    event Action OnStartInput;
    event Action OnEndInput;

    void Update(Touch[] touches);

    void Reset();
}
