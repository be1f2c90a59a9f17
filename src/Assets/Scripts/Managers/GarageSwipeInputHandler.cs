/*
 * Turns pointer input into left, right or no swipe events for a UI panel. The tracker's start
 * callback only sets a flag. Update then feeds touches to the tracker and, if the flag is set,
 * raycasts the UI and starts a swipe only over an object named SwipePanel. On input end, the x
 * travel is compared with a 75-unit threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GarageSwipeInputHandler {
    public enum Swipe {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Set by the tracker's start callback and cleared in Update after the raycast check.
    /// </summary>
    private bool _waitingToProcessInput;
    private bool _hasStartedSwipe;
    private float _initialXPosition;
    
    private readonly IInputTracker InputTracker;
    private readonly EventSystem EventSystem;
    private readonly GraphicRaycaster Raycaster;
    private const float MinimumSwipeDistance = 75f;

    public GarageSwipeInputHandler(EventSystem eventSystem, GraphicRaycaster raycaster) {
        EventSystem = eventSystem;
        Raycaster = raycaster;
        
        InputTracker = InputTrackerFactory.Create();
        InputTracker.OnStartInput += () => _waitingToProcessInput = true;
        InputTracker.OnEndInput += onEndInput;
    }

    public event Action OnStartedSwipe;

    public event Action<Swipe> OnSwiped;

    public void Update() {
        InputTracker.Update(Input.touches);
        if (_waitingToProcessInput) {
            onStartInput();
            _waitingToProcessInput = false;
        }
    }

    private void onStartInput() {
        bool shouldContinue = checkRaycastInteractions();
        if (!shouldContinue) {
            return;
        }
        
        _initialXPosition = InputTracker.CurrentPosition.x;
        OnStartedSwipe?.Invoke();
        _hasStartedSwipe = true;
    }

    private bool checkRaycastInteractions() {
        var pointerData = new PointerEventData(EventSystem) { position = InputTracker.CurrentPosition };

        var hits = new List<RaycastResult>();
        Raycaster.Raycast(pointerData, hits);

        bool hitValidPart = false;
        for (int i = 0; i < hits.Count; i++) {
            // Any hit named SwipePanel counts, even one lying beneath other UI elements.
            if (hits[i].gameObject.name == "SwipePanel") {
                hitValidPart = true;
            }
        }

        return hitValidPart;
    }

    private void onEndInput() {
        // Ignores input that ended without a swipe having started over the panel.
        if (!_hasStartedSwipe) {
            return;
        }
        
        Swipe swipe = calculateSwipeType();
        OnSwiped?.Invoke(swipe);
        _hasStartedSwipe = false;
    }

    private Swipe calculateSwipeType() {
        // For example, a start at x 100 and an end at 190 gives +90, which is a Right swipe. An
        // end at 40 gives -60, which is None.
        if (InputTracker.CurrentPosition.x - _initialXPosition > MinimumSwipeDistance) {
            return Swipe.Right;
        } else if (InputTracker.CurrentPosition.x - _initialXPosition < -MinimumSwipeDistance) {
            return Swipe.Left;
        }

        return Swipe.None;
    }
}
