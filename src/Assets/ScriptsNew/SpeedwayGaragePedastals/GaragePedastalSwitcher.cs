/*
 * Wraps a GarageSwipeInputHandler, updated from outside each frame, and turns its events into
 * garage panel moves. IsSwiping is true from a swipe's start until its result arrives, which lets
 * callers hold back other motion while a gesture is under way.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GaragePedastalSwitcher
{
    public bool IsSwiping { get; private set; }
    
    private readonly GarageSwipeInputHandler InputHandler;

    public GaragePedastalSwitcher(EventSystem eventSystem, GraphicRaycaster raycaster)
    {
        InputHandler = new GarageSwipeInputHandler(eventSystem, raycaster);

        InputHandler.OnStartedSwipe += () => { IsSwiping = true; };

        InputHandler.OnSwiped += onUserSwipe;
    }

    public void Update()
    {
        InputHandler.Update();
    }


    /// <summary>
    /// The direction is inverted, as dragging right pulls the next pedestal in from the left. Any
    /// other swipe value moves nothing, yet it still ends the swipe.
    /// </summary>
    private void onUserSwipe(GarageSwipeInputHandler.Swipe swipe)
    {
        if (swipe == GarageSwipeInputHandler.Swipe.Right)
        {
            MetaMapManager.Instance.mapUIMan.garagePanel.MoveGarageLeft();
        }
        else if(swipe == GarageSwipeInputHandler.Swipe.Left)
        {
            MetaMapManager.Instance.mapUIMan.garagePanel.MoveGarageRight();
        }

        IsSwiping = false;
    }
}

public class GaragePedastalInputHandler
{
    private IInputTracker _inputTracker;
}
