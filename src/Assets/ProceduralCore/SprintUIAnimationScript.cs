/*
 * Runs a timed UI tween from Update, moving, rotating, scaling and recolouring a RectTransform and
 * Image between from and to values along AnimationCurves sampled at currentTimer / animationTimer.
 * A run starts through a BeginAnimation overload or ReverseAnimation and first counts down a
 * delay. When the delay ends, a sound effect plays through SoundManager, and the timer then
 * advances, or rewinds during ping-back. At the end the run can ping back, loop or stop. When it
 * stops, it starts its chained animations, optionally handing them its final values, and may
 * deactivate objects. Enable and disable hooks, plus a one-shot wake-up flag, let an inactive
 * object start its animation when it is activated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Inspector choice of UI sound; PlayUIAudio maps each value except None to one SoundFX entry, and
/// None falls to the default case and plays nothing.
/// </summary>
public enum UISFXType
{
    None,
    ButtonClick_Fwd,
    ButtonClick_Back,
    Swipe_Whoosh,
    DefeatedOpp,
    DingSound,
    RevealGacha,
    ButtonRace,
    OneStar,
    TwoStar,
    ThreeStar
}

public class SprintUIAnimationScript : MonoBehaviour 
{

    //What animations this script handles
    public bool doMove;
    public bool doRotate;
    public bool doScale;
    public bool doColourChange;

	[Header("This UI Element")]
    public RectTransform thisRectTransform;
    /// <summary>
    /// Needed when doColourChange is set, as thisRectTransform is for move, rotate and scale;
    /// BeginAnimation() returns without starting if a needed reference is null.
    /// </summary>
    public Image thisImage;

    //Settings for how the animation is played
	[Header("Animation Settings")]
    public bool playOnAwake;
    /// <summary>
    /// Starts the animation from OnEnable each time the object is enabled, while playOnAwake starts
    /// it once from Start.
    /// </summary>
    public bool playOnEnable;
    public bool doLoop;
    /// <summary>
    /// With both doPingPong and doLoop set, the forward run ends by pinging back, and the loop
    /// restarts only after the ping-back reaches zero.
    /// </summary>
    public bool doPingPong;
    /// <summary>
    /// Switches both the delay countdown and the animation timer to unscaled delta time, so the
    /// animation keeps running while Time.timeScale is zero.
    /// </summary>
    public bool ignoreTimeScale;


    //Animation playstate bools
    bool nowDelay = false;
    /// <summary>
    /// Master flag checked by Update, kept out of serialization so it starts false; OnDisable,
    /// StopAnimation, EndAnimation and a finished non-looping run clear it.
    /// </summary>
    [System.NonSerialized]
    public bool nowAnimate = false;
    /// <summary>
    /// True while the timer runs from animationTimer back to zero; it also picks which sound effect
    /// plays and which values EndAnimation snaps to.
    /// </summary>
    bool nowDoPingBack = false;

    //references to other animations to play when this animation begins, or when it completes (forwards or after ping-back)
	public List<SprintUIAnimationScript> animationsOnBegin = new List<SprintUIAnimationScript>();
    /// <summary>
    /// Started when a non-looping run finishes, either forward or after ping-back; null entries are
    /// skipped, and Start appends animationOnComplete to this list.
    /// </summary>
    public List<SprintUIAnimationScript> animationsOnComplete = new List<SprintUIAnimationScript>();

    //Settings for what happens to this GameObject at the end of the animation, and at the end of pingback (if doPingPong == true )
    public bool activateOnBegin;
    /// <summary>
    /// Set by BeginAnimation(bool) when the object is inactive, so the next OnEnable starts the
    /// animation once; DoAnimation clears it as well.
    /// </summary>
    bool playOnWakeUpTemp;

	/// <summary>
	/// Deactivates the RectTransform and Image objects when a non-looping run finishes, and again
	/// whenever this component is disabled.
	/// </summary>
	public bool disableOnComplete;
    /// <summary>
    /// Deactivates this GameObject only when a non-looping run ends at the close of a ping-back,
    /// not at the end of a forward run.
    /// </summary>
    public bool disableOnPingBack;
    public bool destroyOnDisable;

    public SprintUIAnimationScript animationOnComplete;

    /// <summary>
    /// Copies this element's current channel values into each chained animation's from fields
    /// before starting it, so the next animation continues from where this one stopped.
    /// </summary>
    public bool passFinalValues;


    public bool NowDoPingBack
    {
        get { return nowDoPingBack; }
    }

    void Start()
    {
        

        // Each Start appends the single slot to the list, after which it is chained like any other
        // entry.
        if ( animationOnComplete != null )
        {
            animationsOnComplete.Add( animationOnComplete );
        }

        // Must run before any sampling, because it replaces all four per-channel curves with
        // thisCurve.
        if ( useCurveForAll == true )
        {
            moveCurve = thisCurve;
            eulRotCurve = thisCurve;
            scaleCurve = thisCurve;
            colourCurve = thisCurve;
        }

        if ( playOnAwake == true )
        {          
		    BeginAnimation();           
        }
    }

    
    /// <summary>
    /// If playOnEnable and playOnWakeUpTemp are both set, BeginAnimation runs twice here, and the
    /// second call resets the delay countdown.
    /// </summary>
    void OnEnable()
    {
        if ( playOnEnable == true )
        {           
            BeginAnimation();          
        }

        if ( playOnWakeUpTemp == true )
        {
            playOnWakeUpTemp = false;

            BeginAnimation();
        }
    }

	/// <summary>
	/// Makes BeginAnimation() snap to the from values and load loopDelayTimer with no random extra;
	/// nowDelay is left as it was in that path, so the countdown only applies if a delay was
	/// already pending.
	/// </summary>
	public bool alwaysRestartAnimation;

	public bool dontSetStartingValuesInDelay;

	/// <summary>
	/// If both are set, the ending values are applied first and are then overwritten by the
	/// starting values.
	/// </summary>
	public bool doSetFinalValuesOnDisable;
	public bool doSetStartingValuesOnDisable;

    void OnDisable()
    {
        // Clearing nowAnimate stops Update from advancing, but timers and the ping-back flag keep
        // their values until the next start resets them.
        nowAnimate = false;

		if (doSetFinalValuesOnDisable == true) 
		{
			SetEndingValues ();
		}
		if (doSetStartingValuesOnDisable == true) 
		{
			SetStartingValues ();
		}

        if ( disableOnComplete == true )
        {
            if (thisRectTransform != null)
            {
                thisRectTransform.gameObject.SetActive(false);
            }
			if (thisImage != null)
			{
				thisImage.gameObject.SetActive(false);
			}
        }

        // Destroys the RectTransform's GameObject, which may be this same object.
        if ( destroyOnDisable == true )
        {
            if (thisRectTransform != null)
            {
                Destroy(thisRectTransform.gameObject);
            }
        }
    }

	[Space]
	public float currentDelayTimer = 0.0f;
    /// <summary>
    /// Runs from 0 up to animationTimer forward, and back down to 0 during ping-back; for example,
    /// 0.25 s into a 1 s animation samples the curves at 0.25.
    /// </summary>
    public float currentTimer = 0.0f;

    /// <summary>
    /// Delay before a BeginAnimation() run; a value of exactly zero also makes AnimationPlayDelay
    /// play the sound at once.
    /// </summary>
    public float delayTimer = 0.0f;

	public float animationTimer = 1.0f;

	/// <summary>
	/// Wait between the end of the forward run and the ping-back, and before a ReverseAnimation
	/// run.
	/// </summary>
	public float pingBackDelayTimer = 0.0f;
	/// <summary>
	/// Wait before each loop restart, plus a random extra; alwaysRestartAnimation also uses it.
	/// </summary>
	public float loopDelayTimer = 0.0f;

	/// <summary>
	/// Also added to loopDelayTimer on each loop restart and to the delay passed to
	/// BeginAnimation(float), but not to the ping-back delay.
	/// </summary>
	[Space]
	/// <summary>
	/// Randomizes the delay added on top of delayTimer.
	/// </summary>
	public float randomDelayAddition = 0.0f;

	[Space]
	public AnimationCurve thisCurve;
	public bool useCurveForAll = false;

	[Header("Move Animation Settings")]
    public Vector2 fromPos;
    public Vector2 toPos;
	public AnimationCurve moveCurve;

	[Header("Rotate Animation Settings")]
    public Vector3 fromEul;
    public Vector3 toEul;
	public AnimationCurve eulRotCurve;

	[Header("Scaling Animation Settings")]
    public Vector3 fromScale;
    public Vector3 toScale;
	public AnimationCurve scaleCurve;

	[Header("Colour Animation Settings")]
    public Color fromColour;
    public Color toColour;
	public AnimationCurve colourCurve;

    void Update()
    {
        
        if ( nowAnimate == true )
        {
            // During the delay no channel values change, and when it ends DoAnimation first runs
            // on the following frame.
            if ( nowDelay == true )
            {
                if ( ignoreTimeScale == true )
                {
                    currentDelayTimer -= Time.unscaledDeltaTime;
                }
                else
                {
                    currentDelayTimer -= Time.deltaTime;
                }

                if ( currentDelayTimer <= 0.0f )
                {
                    nowDelay = false;
                    
                    // Plays the forward or the ping-back effect, depending on nowDoPingBack at
                    // this moment.
                    PlayUIAudio();

                    // Carries the frame's overshoot into a fresh forward run. For example, with
                    // 0.1 s left and a 0.15 s frame, the delay becomes -0.05 and currentTimer
                    // starts at 0.05. A ping-back starts at animationTimer, so it skips this.
                    if ( currentTimer == 0.0f )
                    {
                        currentTimer = currentDelayTimer * -1.0f;
                    }
                }
            }
            else
            {
                DoAnimation();
            }
        }
    }

    /// <summary>
    /// Snaps to the end of the current direction and stops: to the to values for a forward run or
    /// when ignorePingback is true, and to the from values during ping-back. It neither starts
    /// chained animations nor applies the disable options, and it does nothing on an inactive
    /// object.
    /// </summary>
    public void EndAnimation(bool ignorePingback = false)
    {
        if ( this.gameObject.activeInHierarchy == true )
        {
            if ( nowDoPingBack == false || ignorePingback == true )
            {


                if ( doMove == true )
                {
                    thisRectTransform.anchoredPosition = toPos;
                }
                if ( doRotate == true )
                {
                    thisRectTransform.localEulerAngles = toEul;
                }
                if ( doScale == true )
                {
                    thisRectTransform.localScale = toScale;
                }
                if ( doColourChange == true )
                {
                    thisImage.color = toColour;
                }
            }
            else
            {
                if ( doMove == true )
                {
                    thisRectTransform.anchoredPosition = fromPos;
                }
                if ( doRotate == true )
                {
                    thisRectTransform.localEulerAngles = fromEul;
                }
                if ( doScale == true )
                {
                    thisRectTransform.localScale = fromScale;
                }
                if ( doColourChange == true )
                {
                    thisImage.color = fromColour;
                }
            }



            nowDelay = false;
            nowAnimate = false;
            
            nowDoPingBack = false;
        }
    }

    /// <summary>
    /// Freezes the element where it is, keeping its values and timers; a later begin call resets
    /// them.
    /// </summary>
    public void StopAnimation()
    {
        nowDelay = false;
        nowAnimate = false;
    }

    /// <summary>
    /// On an active object this is the same as BeginAnimation(). Otherwise it sets the wake-up flag
    /// and may activate the object, whose OnEnable then starts the run. If a parent stays inactive,
    /// the flag waits for a later enable.
    /// </summary>
    public void BeginAnimation(bool waitForWakeUp)
    {
        if ( this.gameObject.activeInHierarchy == true )
        {
            BeginAnimation();
        }
        else
        {
            //set before the activation below, whose enable handler starts the animation
            playOnWakeUpTemp = true;

            if ( activateOnBegin == true )
            {
                gameObject.SetActive(true);
                if ( thisRectTransform != null )
                {
                    thisRectTransform.gameObject.SetActive(true);
                }
                if ( thisImage != null )
                {
                    thisImage.gameObject.SetActive(true);
                }
            }

            // Runs after any activation above, so if OnEnable already started the run, this
            // repeats the timer reset and the from-value snap without cancelling the delay.
            SetStartingValues();         
        }
    }

	/// <summary>
	/// Main entry point. It checks references, enables this component, optionally activates
	/// objects, and sets up the delay and from values. It then starts each animationsOnBegin entry,
	/// even when this object is inactive and did not start itself.
	/// </summary>
	public void BeginAnimation()
    {
        if ( this.thisRectTransform == null )
        {
            if ( doMove == true || doScale == true || doRotate == true )
            {
                return;
            }
        }
        if (this.thisImage == null)
        {
            if ( doColourChange == true )
            {
                return;
            }
        }

		// Update only runs on an enabled component, so a previously disabled script would
		// otherwise never advance.
		this.enabled = true;

        if ( activateOnBegin == true )
        {
            gameObject.SetActive(true);
            if (thisRectTransform != null)
            {
                thisRectTransform.gameObject.SetActive(true);
            }
            if (thisImage != null)
            {
                thisImage.gameObject.SetActive(true);
            }
        }

		// Activation above has no effect while a parent is inactive; in that case nothing is
		// scheduled, though the begin chain below still runs.
		if ( this.gameObject.activeInHierarchy == true )
        {
            AnimationPlayDelay();

            if ( alwaysRestartAnimation == false )
            {
                currentDelayTimer = delayTimer;
                // Example: a delayTimer of 0.2 and a randomDelayAddition of 0.3 give a delay
                // somewhere between 0.2 and 0.5 s.
                currentDelayTimer += Random.Range(0, randomDelayAddition);

                nowDelay = true;

                SetStartingValues();
            }
            else
            {
                if ( doMove == true )
                {
                    thisRectTransform.anchoredPosition = fromPos;
                }
                if ( doRotate == true )
                {
                    // This sets world eulerAngles, whereas DoAnimation writes localEulerAngles
                    // from fromEul on its first frame.
                    thisRectTransform.eulerAngles = fromEul;
                }
                if ( doScale == true )
                {
                    thisRectTransform.localScale = fromScale;
                }
                if ( doColourChange == true )
                {
                    thisImage.color = fromColour;
                }

                currentTimer = 0.0f;
                currentDelayTimer = loopDelayTimer;
            }
        }

        for ( int i = 0; i < animationsOnBegin.Count; ++i )
        {
            animationsOnBegin[ i ].BeginAnimation();
        }
    }

    /// <summary>
    /// Like the main overload but with a delay given by the caller, and without reference checks,
    /// activation, component enabling or the begin chain.
    /// </summary>
    public void BeginAnimation( float animationDelay )
    {
        if ( this.gameObject.activeInHierarchy == true )
        {
            // The immediate sound here depends on delayTimer, not on animationDelay.
            AnimationPlayDelay();

            currentDelayTimer = animationDelay;
            currentDelayTimer += Random.Range(0, randomDelayAddition);
            nowDelay = true;

            SetStartingValues();
        }
    }

    /// <summary>
    /// Deactivated when a non-looping ping-back ends. It keeps the last non-null object passed to
    /// ReverseAnimation, because a null argument doesn't clear it.
    /// </summary>
    GameObject disableObjRef;

    /// <summary>
    /// Plays backwards from the to values: it snaps to them, puts currentTimer at animationTimer,
    /// and counts down after pingBackDelayTimer, with no random extra added.
    /// </summary>
    public void ReverseAnimation( GameObject disableObj )
    {
        if ( this.gameObject.activeInHierarchy == true )
        {
            // Set before AnimationPlayDelay, so that any sound played there is the ping-back
            // effect.
            nowDoPingBack = true;

            AnimationPlayDelay();

            currentDelayTimer = pingBackDelayTimer;
            nowDelay = true;

            SetEndingValues();

            if ( disableObj != null )
            {
                disableObjRef = disableObj;
            }
        }
    }

    /// <summary>
    /// Marks the animation as running; the sound plays now only when delayTimer is exactly zero,
    /// and otherwise when the countdown in Update ends.
    /// </summary>
    private void AnimationPlayDelay()
    {
        nowAnimate = true;

        if ( delayTimer == 0.0f )
        {
            PlayUIAudio();
        }
    }

	public bool dontUsePingBackStart;
    /// <summary>
    /// Resets to the forward start, with the timer at zero and ping-back off, and snaps the enabled
    /// channels to their from values unless dontSetStartingValuesInDelay is set.
    /// </summary>
    public void SetStartingValues()
    {
        currentTimer = 0.0f;

        nowDoPingBack = false;

		if (dontSetStartingValuesInDelay == false) 
		{
			if (doMove == true)
			{
				thisRectTransform.anchoredPosition = fromPos;
			}
			if (doRotate == true)
			{
				thisRectTransform.localEulerAngles = fromEul;
			}
			if (doScale == true)
			{
				thisRectTransform.localScale = fromScale;
			}
			if (doColourChange == true)
			{
				thisImage.color = fromColour;
			}		
		}
    }

    private void SetEndingValues()
    {
        // Putting the timer at the end means a ping-back that counts down starts from the to
        // values.
        currentTimer = animationTimer;

        if ( doMove == true )
        {
            thisRectTransform.anchoredPosition = toPos;
        }
        if ( doRotate == true )
        {
            thisRectTransform.localEulerAngles = toEul;
        }
        if ( doScale == true )
        {
            thisRectTransform.localScale = toScale;
        }
        if ( doColourChange == true )
        {
            thisImage.color = toColour;
        }
    }

    [Header("SFX Settings")]
    /// <summary>
    /// What SFX should be played when triggering this animation
    /// </summary>
    public UISFXType animationPlaySFX;

    /// <summary>
    /// What SFX should be played when ping-back animation is triggered
    /// </summary>
    public UISFXType animationPingBackSFX;

    /// <summary>
    /// Chooses animationPingBackSFX during ping-back and animationPlaySFX otherwise; each non-None
    /// value maps to one SoundFX, passed with a second argument of zero.
    /// </summary>
    void PlayUIAudio()
    {
        if ( nowDoPingBack == false )
        {
            switch (animationPlaySFX)
            {
                case UISFXType.ButtonClick_Fwd:
                    SoundManager.Instance.PlaySFX(SoundFX.PlayButtonForward, 0.0f);
                    break;
                case UISFXType.ButtonClick_Back:
                    SoundManager.Instance.PlaySFX(SoundFX.PlayButtonBackward, 0.0f);
                    break;
                case UISFXType.Swipe_Whoosh:
                    SoundManager.Instance.PlaySFX(SoundFX.Swipe, 0.0f);
                    break;
                case UISFXType.DefeatedOpp:
                    SoundManager.Instance.PlaySFX(SoundFX.Defeated, 0.0f);
                    break;
                case UISFXType.DingSound:
                    SoundManager.Instance.PlaySFX(SoundFX.Ding, 0.0f);
                    break;
                case UISFXType.RevealGacha:
                    SoundManager.Instance.PlaySFX(SoundFX.Reveal, 0.0f);
                    break;
                case UISFXType.ButtonRace:
                    SoundManager.Instance.PlaySFX(SoundFX.Rev, 0.0f);
                    break;
                case UISFXType.OneStar:
                    SoundManager.Instance.PlaySFX(SoundFX.OneStar, 0.0f);
                    break;
                case UISFXType.TwoStar:
                    SoundManager.Instance.PlaySFX(SoundFX.TwoStar, 0.0f);
                    break;
                case UISFXType.ThreeStar:
                    SoundManager.Instance.PlaySFX(SoundFX.ThreeStar, 0.0f);
                    break;
                default:
                    break;
            }

        }
        else
        {
            switch (animationPingBackSFX)
            {
                case UISFXType.ButtonClick_Fwd:
                    SoundManager.Instance.PlaySFX(SoundFX.PlayButtonForward, 0.0f);
                    break;
                case UISFXType.ButtonClick_Back:
                    SoundManager.Instance.PlaySFX(SoundFX.PlayButtonBackward, 0.0f);
                    break;
                case UISFXType.Swipe_Whoosh:
                    SoundManager.Instance.PlaySFX(SoundFX.Swipe, 0.0f);
                    break;
                case UISFXType.DefeatedOpp:
                    SoundManager.Instance.PlaySFX(SoundFX.Defeated, 0.0f);
                    break;
                case UISFXType.DingSound:
                    SoundManager.Instance.PlaySFX(SoundFX.Ding, 0.0f);
                    break;
                case UISFXType.RevealGacha:
                    SoundManager.Instance.PlaySFX(SoundFX.Reveal, 0.0f);
                    break;
                case UISFXType.ButtonRace:
                    SoundManager.Instance.PlaySFX(SoundFX.Rev, 0.0f);
                    break;
                case UISFXType.OneStar:
                    SoundManager.Instance.PlaySFX(SoundFX.OneStar, 0.0f);
                    break;
                case UISFXType.TwoStar:
                    SoundManager.Instance.PlaySFX(SoundFX.TwoStar, 0.0f);
                    break;
                case UISFXType.ThreeStar:
                    SoundManager.Instance.PlaySFX(SoundFX.ThreeStar, 0.0f);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs one frame of the tween. It moves currentTimer by the frame time in the current
    /// direction, then samples each enabled channel's curve and lerps unclamped, so curve values
    /// outside 0 to 1 overshoot the endpoints. It finally handles the end of the forward run or of
    /// the ping-back.
    /// </summary>
    private void DoAnimation()
    {
        // Reaching here means the run is already playing, so any pending wake-up start is dropped.
        if (playOnWakeUpTemp == true)
        {
            playOnWakeUpTemp = false;
        }

        if ( nowDoPingBack == false )
        {
            if ( ignoreTimeScale == false )
            {
                currentTimer += Time.deltaTime;
            }
            else
            {
                currentTimer += Time.unscaledDeltaTime;
            }
        }
        else
        {
            if ( ignoreTimeScale == false )
            {
                currentTimer -= Time.deltaTime;
            }
            else
            {
                currentTimer -= Time.unscaledDeltaTime;
            }
        }


        if ( doMove == true )
        {
			// Example: a currentTimer of 0.5 with an animationTimer of 2 samples the curve at
			// 0.25; on the final forward frame the input can exceed 1 before the end check below.
			float curveValue = moveCurve.Evaluate (currentTimer / animationTimer);
            // The Vector2 positions are widened to Vector3 for the lerp and narrowed back when
            // assigned to anchoredPosition.
            thisRectTransform.anchoredPosition = Vector3.LerpUnclamped(fromPos, toPos, curveValue );
        }
        if ( doRotate == true )
        {
			float curveValue = eulRotCurve.Evaluate (currentTimer / animationTimer);
			// Euler angles are lerped per component, so going from 350 to 10 turns through 180
			// rather than taking the 20-degree path.
			thisRectTransform.localEulerAngles = Vector3.LerpUnclamped(fromEul, toEul, curveValue );
        }
        if ( doScale == true )
        {
			float curveValue = scaleCurve.Evaluate (currentTimer / animationTimer);
			thisRectTransform.localScale = Vector3.LerpUnclamped(fromScale, toScale, curveValue );
        }
        if ( doColourChange == true )
        {
			float curveValue = colourCurve.Evaluate (currentTimer / animationTimer);

			thisImage.color = Color.LerpUnclamped(fromColour, toColour, curveValue );
        }


        // The channel values for this frame are already written before the end is detected.
        if ( currentTimer >= animationTimer )
        {
            if ( doPingPong == true )
            {
                // Ping-pong clamps the timer to the end and waits pingBackDelayTimer; when that
                // delay ends, the ping-back sound plays and the timer counts down.
                nowDoPingBack = true;

                currentTimer = animationTimer;

                currentDelayTimer = pingBackDelayTimer;
                nowDelay = true;
            }
            else 
            {
                // A loop without ping-pong restarts from the from values after loopDelayTimer plus
                // a random extra; currentTimer is zero, so the delay overshoot carries into the
                // next run.
                if ( doLoop == true )
                {
                    currentTimer = 0.0f;

                    currentDelayTimer = loopDelayTimer;
					currentDelayTimer += Random.Range(0, randomDelayAddition);

                    nowDelay = true;

                    SetStartingValues();
                }
                else
                {
                    nowAnimate = false;

                    // Chained animations start in list order, and each receives this element's
                    // final values as its from values first when passFinalValues is set.
                    for ( int i = 0; i < animationsOnComplete.Count; ++i )
                    {
                        if (passFinalValues == true && animationsOnComplete[ i ] != null )
                        {
                            if ( doMove == true )
                            {
                                animationsOnComplete[ i ].fromPos = thisRectTransform.anchoredPosition;
                            }
                            if ( doRotate == true )
                            {
                                animationsOnComplete[ i ].fromEul = thisRectTransform.localEulerAngles;
                            }
                            if ( doScale == true )
                            {
                                animationsOnComplete[ i ].fromScale = thisRectTransform.localScale;
                            }
                            if ( doColourChange == true )
                            {
                                animationsOnComplete[ i ].fromColour = thisImage.color;
                            }

                        }
                        if ( animationsOnComplete[ i ] != null )
                        {
							animationsOnComplete[ i ].BeginAnimation();
                        }
                    }

                    // If this script sits on one of these objects, deactivating it also disables
                    // the component and runs OnDisable's options.
                    if ( disableOnComplete == true )
                    {
                        if (thisRectTransform != null)
						{
							thisRectTransform.gameObject.SetActive(false);
						}
						if (thisImage != null)
						{
							thisImage.gameObject.SetActive(false);
						}
                    }
                }
            }
        }
        else
        {
            if ( currentTimer <= 0.0f )
            {
                // Cleared before looping so that the next run goes forward.
                nowDoPingBack = false;

                // With both doPingPong and doLoop, each cycle is a forward run, a ping-back, and
                // then loopDelayTimer before the next forward run.
                if ( doLoop == true )
                {
                    currentTimer = 0.0f;

                    currentDelayTimer = loopDelayTimer;
					currentDelayTimer += Random.Range(0, randomDelayAddition);

                    nowDelay = true;

                    SetStartingValues();
                }
                else
                {
                    // The ping-back end chains the same way as the forward end, and in addition
                    // deactivates the object from ReverseAnimation and, if disableOnPingBack is
                    // set, this GameObject.
                    nowAnimate = false;

                    for ( int i = 0; i < animationsOnComplete.Count; ++i )
                    {
                        if (passFinalValues == true && animationsOnComplete[ i ] != null )
                        {
                            if ( doMove == true )
                            {
                                animationsOnComplete[ i ].fromPos = thisRectTransform.anchoredPosition;
                            }
                            if ( doRotate == true )
                            {
                                animationsOnComplete[ i ].fromEul = thisRectTransform.localEulerAngles;
                            }
                            if ( doScale == true )
                            {
                                animationsOnComplete[ i ].fromScale = thisRectTransform.localScale;
                            }
                            if ( doColourChange == true )
                            {
                                animationsOnComplete[ i ].fromColour = thisImage.color;
                            }

                        }

                        if ( animationsOnComplete[ i ] != null )
                        {
                            animationsOnComplete[ i ].BeginAnimation();
                        }
                    }

                    if ( disableOnComplete == true )
                    {
                        if (thisRectTransform != null)
						{
							thisRectTransform.gameObject.SetActive(false);
						}
						if (thisImage != null)
						{
							thisImage.gameObject.SetActive(false);
						}
                    }
                    // The reference isn't cleared after use, so later non-looping ping-backs
                    // deactivate the same object again.
                    if ( disableObjRef != null )
                    {
                        disableObjRef.SetActive(false);
                    }
                    if ( disableOnPingBack == true )
                    {
                        this.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
