/*
 * Drives a vehicle's Animator from gameplay events. A turn request sets the "Turn" integer at once
 * and arms turnDelay. Update counts turnDelay down and then crossfades into the left or right turn
 * state. DrivingAnimate clears the pending turn and blends back to Idle. Setup must run first,
 * because it supplies the Animator and the timing values.
 */
using UnityEngine;

public class VehicleAnimationController : MonoBehaviour
{
    private Animator vehicleAnimator;

    private float turnDuration = 0.3f;
    private float straightDurationMin = 0.3f;
    private float straightDurationMax = 0.9f;
    private float turnDelayDuration;

    private float lastTurnAmount;
    private float targetTurnAmount;

    /// <summary>
    /// A negative value means no turn is pending, and Update only counts the delay down while it is
    /// zero or above.
    /// </summary>
    private float turnDelay = -1;
    private int turnDirection;

    public void Setup(VehicleArrangement va)
    {
        vehicleAnimator = va.vehicleAnimator;
        turnDuration = va.TurnDuration;
        straightDurationMin = va.StraightDurationMin;
        straightDurationMax = va.StraightDurationMax;
        turnDelayDuration = va.DelayBeforeTurn;
        // Update does not check for a missing Animator, so the component only runs when one is
        // present.
        enabled = (vehicleAnimator != null);
    }

    public void LeftTurnAnimate(float amount)
    {
        Turn(-1, amount);
    }
    public void RightTurnAnimate(float amount)
    {
        Turn(1, amount);
    }

    private void Turn(int direction, float amount)
    {
        if (vehicleAnimator != null)
        {
            // A turn that starts from straight driving waits the full delay. Switching sides while
            // already turning uses Mathf.Epsilon instead, so the crossfade starts on the next
            // Update.
            if (turnDirection == 0)
            {
                turnDelay = turnDelayDuration;
            }
            else
            {
                turnDelay = Mathf.Epsilon;
            }
            vehicleAnimator.SetInteger("Turn", direction);
            turnDirection = direction;
            targetTurnAmount = amount;
        }
    }

    public void DrivingAnimate()
    {
        if (vehicleAnimator != null)
        {
            vehicleAnimator.SetInteger("Turn", 0);
            // The blend back to Idle gets longer the further the last turn went. For example, min
            // 0.3, max 0.9 and lastTurnAmount 0.5 give a 0.6-second blend.
            vehicleAnimator.CrossFade("Idle", transitionTime(Mathf.Lerp(straightDurationMin, straightDurationMax, lastTurnAmount)), 0);
            turnDirection = 0;
            // Disarms any pending turn, so Update cannot start a turn after the vehicle has
            // straightened.
            turnDelay = -1;
        }
    }

    float transitionTime(float duration)
    {
        // CrossFade takes its duration as a fraction of the current state's length, so 0.6 seconds
        // on a 1.2-second state becomes 0.5.
        return duration / vehicleAnimator.GetCurrentAnimatorStateInfo(0).length;
    }

    public void KickStart(){
        if(vehicleAnimator!=null)
        {
            vehicleAnimator.SetTrigger("KickStart");
        }
    }

    public void SpeedChange(float speed){
        if(vehicleAnimator!=null)
        {
            vehicleAnimator.SetFloat("Speed", speed);
        }
    }

    public void GearUp(){
        if(vehicleAnimator!=null)
        {
            vehicleAnimator.SetTrigger("GearUp");
        }
    }

    public void GearDown(){
        if(vehicleAnimator!=null)
        {
            vehicleAnimator.SetTrigger("GearDown");
        }
    }

    public void CrashAnimate(){
        if(vehicleAnimator!=null)
        {
            // With the Animator disabled, the vehicle stays frozen in its current pose until
            // RaceStart enables it again.
            vehicleAnimator.enabled = false;
        }
    }

    public void RaceStart()
    {
        if (vehicleAnimator != null)
        {
            vehicleAnimator.SetTrigger("Start");
            vehicleAnimator.enabled = true;
        }
    }

    void Update()
    {
        if (turnDelay >= 0)
        {
            turnDelay -= Time.deltaTime;
            if (turnDelay <= 0)
            {
                lastTurnAmount = targetTurnAmount;
                if (turnDirection < 0)
                {
                    // The last argument is a normalized start offset, so a larger turn amount
                    // starts the turn state further into its clip.
                    vehicleAnimator.CrossFade("Turn Left", transitionTime(turnDuration), 0, lastTurnAmount);
                }
                else
                {
                    vehicleAnimator.CrossFade("Turn Right", transitionTime(turnDuration), 0, lastTurnAmount);
                }
            }
        }
    }
}
