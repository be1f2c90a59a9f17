/*
 * Animates a grabbed tile's scale and position, and recolours its connection line meshes from its
 * earning state. Setup must run first, since every method reads the tile and transform it stores.
 * Scale tweens advance in Update. A pickup tween advances only when UpdateTilePosition is called,
 * while a return tween advances in Update; both share one timer and one pair of start and target
 * positions. UpdateLineAppearance sets each line's state, material and height. AnimateTileChain
 * runs a coroutine, held in lineAni, that briefly highlights lines along a chain and then calls
 * UpdateLineAppearance to restore them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrabTileAnimation : MonoBehaviour 
{
	/// <summary>
	/// Seconds a scale tween takes once its delay has passed.
	/// </summary>
	[SerializeField]
	private float scaleAnimationTime = 0.25f;
	/// <summary>
	/// Seconds for both the pickup and the return position tween, which share pickupAnimationTimer.
	/// </summary>
	[SerializeField]
	private float pickupAnimationTime = 0.25f;

	private GrabbableTile thisGT;
	private Transform grabTileTransform;

	private bool doingScaleAnimation;
	private float scaleAnimationTimer;
	private Vector3 startScale;
	private Vector3 currentScale;
	private Vector3 targetScale;

	/// <summary>
	/// Pickup is stepped by UpdateTilePosition calls and return is stepped by Update; either one
	/// ends when the shared timer reaches pickupAnimationTime.
	/// </summary>
	private bool doingPickupAnimation;
    private bool doingTileReturnAnimation;

	private float pickupAnimationTimer;
	private Vector3 startPosition;
	private Vector3 currentPosition;
	private Vector3 targetPosition;

    /// <summary>
    /// Handle of the running TileChainAni coroutine, kept so that a new chain animation or
    /// UpdateLineAppearance can stop it; it is null when none is tracked.
    /// </summary>
    private IEnumerator lineAni;

	/// <summary>
	/// Stores the tile and its transform for all later calls and clears the pickup flag.
	/// </summary>
	public void Setup(GrabbableTile gt)
	{
		thisGT = gt;
		grabTileTransform = gt.transform;
		doingPickupAnimation = false;
	}

	private void Update()
	{
		if (doingScaleAnimation)
		{
			ContinueScalingAnimation();
		}
        if (doingTileReturnAnimation)
        {
            ContinueTilePositionAnimation();
        }
	}

	/// <summary>
	/// While no pickup tween runs, the tile jumps straight to the new position. During a pickup the
	/// position becomes the tween target and one tween step is taken, so the tile eases toward the
	/// moving pointer and fully follows it only after pickupAnimationTime.
	/// </summary>
	public void UpdateTilePosition(Vector3 newPosition)
	{
		targetPosition = newPosition;
		if (!doingPickupAnimation)
		{
			currentPosition = targetPosition;
			transform.position = currentPosition;
		}
		else if (doingPickupAnimation)
		{
            ContinueTilePositionAnimation();
		}
	}

	/// <summary>
	/// Grows the tile from its resting scale to the grabber's zoom-dependent scale and starts a
	/// position tween from where the tile is now; the target comes from later UpdateTilePosition
	/// calls.
	/// </summary>
	public void DoTilePickupAnimation()
	{
		DoTileScalingAnimation(thisGT.startScale, thisGT.ptGrabber.GetScaleForCurrentZoom());
		pickupAnimationTimer = 0.0f;
		doingPickupAnimation = true;
		startPosition = grabTileTransform.position;
		currentPosition = grabTileTransform.position;
	}

	/// <summary>
	/// Reverse of the pickup: shrinks the tile back to its resting scale and slides it to
	/// targetPos, stepped each frame by Update.
	/// </summary>
	public void DoTileReturnAnimation(Vector3 targetPos)
	{
		DoTileScalingAnimation(thisGT.ptGrabber.GetScaleForCurrentZoom(), thisGT.startScale);
        pickupAnimationTimer = 0.0f;
        doingTileReturnAnimation = true;
        startPosition = grabTileTransform.position;
        currentPosition = grabTileTransform.position;
        targetPosition = targetPos;
	}

    /// <summary>
    /// Lerp clamps t to 0..1, so a long last frame cannot overshoot. Example with
    /// pickupAnimationTime 0.25: after 0.1 s t is 0.4; once the timer reaches 0.25 both flags clear
    /// and the tile snaps exactly onto the target.
    /// </summary>
    private void ContinueTilePositionAnimation()
    {
        pickupAnimationTimer += Time.deltaTime;
        currentPosition = Vector3.Lerp(startPosition, targetPosition, pickupAnimationTimer / pickupAnimationTime);
        transform.position = currentPosition;
        if (pickupAnimationTimer >= pickupAnimationTime)
        {
            doingPickupAnimation = false;
            doingTileReturnAnimation = false;
            currentPosition = targetPosition;
            transform.position = currentPosition;
        }
    }

	/// <summary>
	/// The start scale is applied at once, and the timer starts negative so the tween waits delay
	/// seconds; with delay 0.5, ContinueScalingAnimation returns early for the first half second.
	/// </summary>
	public void DoTileScalingAnimation(Vector3 start, Vector3 end, float delay)
	{
		startScale = start;
		targetScale= end;
		currentScale = startScale;
		grabTileTransform.localScale = currentScale;
		doingScaleAnimation = true;
		scaleAnimationTimer = -delay;
	}

    public void DoTileScalingAnimation(Vector3 start, Vector3 end)
    {
        DoTileScalingAnimation(start, end, 0.0f);
    }

	/// <summary>
	/// Returns while the timer is still inside the delay window; after that it lerps over
	/// scaleAnimationTime and, when done, sets the exact target scale and stops.
	/// </summary>
	private void ContinueScalingAnimation()
	{
		scaleAnimationTimer += Time.deltaTime;
        if (scaleAnimationTimer < 0.0f)
        {
            return;
        }
		currentScale = Vector3.Lerp(startScale, targetScale, (scaleAnimationTimer / scaleAnimationTime));
		transform.localScale = currentScale;
		if (scaleAnimationTimer >= scaleAnimationTime)
		{
			doingScaleAnimation = false;
			currentScale = targetScale;
			transform.localScale = currentScale;
		}
	}

    /// <summary>
    /// Snaps any running position or scale tween to its target and clears its flag, so the tile
    /// ends where the tween would have left it rather than midway.
    /// </summary>
    public void CancelAllAnimations()
    {
        if (doingPickupAnimation || doingTileReturnAnimation)
        { currentPosition = targetPosition;
            transform.position = currentPosition;
            doingTileReturnAnimation = false;
            doingPickupAnimation = false;
        }
        if (doingScaleAnimation)
        {
            currentScale = targetScale;
            grabTileTransform.localScale = currentScale;
            doingScaleAnimation = false;
        }
    }

    /// <summary>
    /// Deactivates every connection line object; UpdateLineAppearance activates them again.
    /// </summary>
    public void HideLines()
    {
        for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
        {
            if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
            {
                thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The broken flag only changes lines of tiles that are not connected to main.
    /// </summary>
    public void DisplayBrokenTile(bool isBroken)
    {
        UpdateLineAppearance(isBroken);
    }

    /// <summary>
    /// Stops any chain highlight first so it cannot overwrite the colours set here. Each indicator
    /// then gets a LineConnectionState and its matching material, and a final pass shows the line
    /// and sets its local height from that state.
    /// </summary>
    public void UpdateLineAppearance(bool isBroken = false)
    {
        if (lineAni != null)
        {
            StopCoroutine(lineAni);
            lineAni = null;
        }

        // With no connected locations, every line is Unconnected whatever the earning flags say.
        if (thisGT.connectedLocationIDs.Count == 0)
        {
            for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
            {
                thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Unconnected;
                if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                {
                    thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.unconnectedMat;
                }
            }
        }
        else if (thisGT.tileEarnsFrom_East_To_North == EarningDirectionStatus.Unconnected &&
            thisGT.tileEarnsFrom_East_To_South == EarningDirectionStatus.Unconnected &&
            thisGT.tileEarnsFrom_East_To_West == EarningDirectionStatus.Unconnected &&
            thisGT.tileEarnsFrom_North_To_South == EarningDirectionStatus.Unconnected &&
            thisGT.tileEarnsFrom_West_To_North == EarningDirectionStatus.Unconnected &&
            thisGT.tileEarnsFrom_West_To_South == EarningDirectionStatus.Unconnected)
        {
            // The tile is connected but earns on none of its six direction pairs. Its lines show
            // Connected when linked to main; otherwise they show Disconnected if broken, or
            // Unconnected if not.
            if (thisGT.connectedToMain)
            {
                for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
                {
                    thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Connected;
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.connectedMat;
                    }
                }
            }
            else
            {
                for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
                {
                    if (isBroken == true)
                    {
                        thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Disconnected;
                        if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                        {
                            thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.disconnectedMat;
                        }
                    }
                    else
                    {
                        thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Unconnected;
                        if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                        {
                            thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.unconnectedMat;
                        }
                    }
                }
            }
        }
        else
        {
            // The tile earns, or may earn, on some pair; per indicator the first match wins.
            // Broken and off main gives Disconnected. An indicator earning on a pair the tile
            // marks Earning gives Earning, one the tile marks Possible gives Possible_Earning, and
            // anything else is Connected. Example: an indicator earning East to West on a tile
            // whose East_To_West is Possible, with no Earning match, becomes Possible_Earning.
            for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
            {
                if (isBroken == true && thisGT.connectedToMain == false)
                {
                    thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Disconnected;
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.disconnectedMat;
                    }
                }
                else if ((thisGT.idleEarnIndicators[i].earningFrom_East_To_North == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_North == EarningDirectionStatus.Earning) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_East_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_South == EarningDirectionStatus.Earning) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_East_To_West == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_West == EarningDirectionStatus.Earning) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_North_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_North_To_South == EarningDirectionStatus.Earning) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_West_To_North == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_West_To_North == EarningDirectionStatus.Earning) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_West_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_West_To_South == EarningDirectionStatus.Earning))
                {
                    thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Earning;
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.idleEarningMat;
                    }
                }
                else if ((thisGT.idleEarnIndicators[i].earningFrom_East_To_North == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_North == EarningDirectionStatus.Possible) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_East_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_South == EarningDirectionStatus.Possible) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_East_To_West == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_East_To_West == EarningDirectionStatus.Possible) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_North_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_North_To_South == EarningDirectionStatus.Possible) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_West_To_North == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_West_To_North == EarningDirectionStatus.Possible) ||
                    (thisGT.idleEarnIndicators[i].earningFrom_West_To_South == EarningDirectionStatus.Earning &&
                    thisGT.tileEarnsFrom_West_To_South == EarningDirectionStatus.Possible))
                {
                    thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Possible_Earning;
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.possibleIdleEarningMat;
                    }
                }
                else
                {
                    thisGT.idleEarnIndicators[i].earningState = LineConnectionState.Connected;
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.connectedMat;
                    }
                }
            }
        }
        // Height pass: Earning lines use earningLineY and Disconnected lines use errorLineY, while
        // Unconnected, Connected and Possible_Earning lines all use standardLineY.
        for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
        {
            if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
            {
                thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.SetActive(true);
                Vector3 newPos = thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.transform.localPosition;
                switch (thisGT.idleEarnIndicators[i].earningState)
                {
                    case LineConnectionState.Unconnected:
                        newPos.y = thisGT.ptGrabber.standardLineY;
                        break;
                    case LineConnectionState.Connected:
                    case LineConnectionState.Possible_Earning:
                        newPos.y = thisGT.ptGrabber.standardLineY;
                        break;
                    case LineConnectionState.Earning:
                        newPos.y = thisGT.ptGrabber.earningLineY;
                        break;
                    case LineConnectionState.Disconnected:
                        newPos.y = thisGT.ptGrabber.errorLineY;
                        break;
                }
                thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.transform.localPosition = newPos;
            }
        }
    }

    /// <summary>
    /// Restarts the highlight for one tile of a chain; indexNum is its place and maxCount the chain
    /// length used for timing. UpdateLineAppearance also stops lineAni and nulls it, so the old
    /// coroutine is gone before the new one is stored.
    /// </summary>
    public void AnimateTileChain(int indexNum, int maxCount, Direction fromDir, Direction toDir)
    {
        if (lineAni != null)
        {
            StopCoroutine(lineAni);
        }

        UpdateLineAppearance();

        lineAni = TileChainAni(indexNum, maxCount, fromDir, toDir);
        StartCoroutine(lineAni);
    }

    /// <summary>
    /// Runs aniRepeatCount cycles, or none if that is zero or less. Each cycle waits indexNum
    /// slots, highlights for one slot, restores the lines, then waits the remaining slots plus
    /// cityScaleTimer. Every cycle therefore lasts about (maxCount + 1) * colourAniTime +
    /// cityScaleTimer whatever the index, so the tiles stay staggered in step across repeats.
    /// </summary>
    IEnumerator TileChainAni(int indexNum, int maxCount, Direction fromDir, Direction toDir)
    {
        int count = thisGT.ptGrabber.aniRepeatCount;
        while (count > 0)
        {
            float delayTimer = indexNum * thisGT.ptGrabber.colourAniTime;
            while (delayTimer > 0.0f)
            {
                delayTimer -= Time.deltaTime;
                yield return null;
            }

            // Highlights only indicators whose earning pair matches fromDir and toDir in either
            // order, taking Right as East, Up as North, Left as West and Down as South; the tile's
            // own earning flags are not checked here.
            for (int i = 0; i < thisGT.idleEarnIndicators.Count; i++)
            {
                if (((thisGT.idleEarnIndicators[i].earningFrom_East_To_North == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Right) && (toDir == Direction.Up)) || ((fromDir == Direction.Up) && (toDir == Direction.Right)))) ||
                    ((thisGT.idleEarnIndicators[i].earningFrom_East_To_South == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Right) && (toDir == Direction.Down)) || ((fromDir == Direction.Down) && (toDir == Direction.Right)))) ||
                    ((thisGT.idleEarnIndicators[i].earningFrom_East_To_West == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Right) && (toDir == Direction.Left)) || ((fromDir == Direction.Left) && (toDir == Direction.Right)))) ||
                    ((thisGT.idleEarnIndicators[i].earningFrom_North_To_South == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Up) && (toDir == Direction.Down)) || ((fromDir == Direction.Down) && (toDir == Direction.Up)))) ||
                    ((thisGT.idleEarnIndicators[i].earningFrom_West_To_North == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Up) && (toDir == Direction.Left)) || ((fromDir == Direction.Left) && (toDir == Direction.Up)))) ||
                    ((thisGT.idleEarnIndicators[i].earningFrom_West_To_South == EarningDirectionStatus.Earning) &&
                    (((fromDir == Direction.Down) && (toDir == Direction.Left)) || ((fromDir == Direction.Left) && (toDir == Direction.Down)))))
                {
                    if (thisGT.idleEarnIndicators[i].lineMeshRendererForConnection != null)
                    {
                        Vector3 newPos = thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.transform.localPosition;
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.material = thisGT.ptGrabber.colouredLineMat;
                        newPos.y = thisGT.ptGrabber.animatedLineY;
                        thisGT.idleEarnIndicators[i].lineMeshRendererForConnection.gameObject.transform.localPosition = newPos;
                    }
                }
            }
            float timer = thisGT.ptGrabber.colourAniTime;
            while (timer > 0.0f)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            // resets the line look without stopping this animation
            IEnumerator runningAni = lineAni;
            lineAni = null;
            UpdateLineAppearance();
            lineAni = runningAni;


            // Example: maxCount 5, indexNum 2, colourAniTime 0.2 and cityScaleTimer 0.5 give 0.4 s
            // before, 0.2 s lit and 1.1 s after, 1.7 s in all; index 0 waits 0, is lit 0.2 and
            // waits 1.5, also 1.7 s.
            float postDelayTimer = ((maxCount - indexNum) * thisGT.ptGrabber.colourAniTime) + thisGT.ptGrabber.cityScaleTimer;
            while (postDelayTimer > 0.0f)
            {
                postDelayTimer -= Time.deltaTime;
                yield return null;
            }
            count--;
            yield return null;
        }
    }
}
