/*
 * Shows and hides a UI screen with animations. EnableUIScreen activates the GameObject and starts
 * either one screen animation or each entry's enable animation. It locks the listed buttons, and a
 * coroutine unlocks them after the longest animation, with the wait capped. DisableUIScreen
 * reverses or plays hide animations, and a countdown coroutine deactivates the object once the
 * longest should be done. screenActive and screenDisabling decide what a repeat call does, and
 * each acting call stops running coroutines, cancelling a pending unlock or deactivation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;



/// <summary>
/// Per-element pair: hiding either reverses enableAnimation, when doReverseForDisable is set, or
/// plays disableAnimation forwards.
/// </summary>
[System.Serializable]
public class SprintUIScreenAnimations
{
    public SprintUIAnimationScript enableAnimation;
    public SprintUIAnimationScript disableAnimation;

    public bool doReverseForDisable = true;
}

public class SprintUIScreen : MonoBehaviour {

    /// <summary>
    /// When false, DisableUIScreen deactivates the screen at once without playing anything.
    /// </summary>
    public bool disableWithAnimation;
    /// <summary>
    /// When set, this takes priority over allScreenAnimations for both showing and hiding.
    /// </summary>
    public SprintUIAnimationScript screenAnimation;

    public SprintUIScreenAnimations[] allScreenAnimations;

    public Button[] allButtonsToDisableDuringAnimations;

    /// <summary>
    /// Longest hide duration, computed in DisableUIScreen and read by DisableCountdown.
    /// </summary>
    float disableTimer = 0.0f;

    protected bool screenActive = false;

    protected bool screenEnabling = false;
    protected bool screenDisabling = false;

    public string screenID;

    public virtual void EnableUIScreen()
    {
        // A show request while already active never replays. If a hide was in progress, the screen
        // animation snaps to its to values; otherwise every entry snaps to its end. The buttons
        // unlock at once.
        if ( screenActive == true )
        {
            // Cancels a pending DisableCountdown, which would otherwise deactivate the screen that
            // is being shown again.
            StopAllCoroutines();

            this.gameObject.SetActive(true);

            if (screenDisabling == true && screenAnimation != null )
            {
                screenAnimation.EndAnimation(true);
            }
            else
            {   
                if ( allScreenAnimations.Length > 0 )
                {
                    for ( int i = 0; i < allScreenAnimations.Length; ++i )
                    {
                        SprintUIScreenAnimations thisAnimation = allScreenAnimations[ i ];

                        if ( thisAnimation.enableAnimation != null )
                        {
                            thisAnimation.enableAnimation.EndAnimation(true);
                        }
                        if ( thisAnimation.disableAnimation != null )
                        {
                            thisAnimation.disableAnimation.EndAnimation(true);
                        }
                    }
                }
            }

            screenDisabling = false;

            for ( int i = 0; i < allButtonsToDisableDuringAnimations.Length; ++i )
            {
                Button thisButton = allButtonsToDisableDuringAnimations[ i ];

                if ( thisButton.interactable == false )
                {
                    allButtonsToDisableDuringAnimations[ i ].interactable = true;
                }
            }
        }
        else
        {
			screenActive = true;
			screenEnabling = true;

            StopAllCoroutines();

            this.gameObject.SetActive(true);

            // Only allScreenAnimations entries add to this, so with screenAnimation or no entries
            // it stays 0 and the buttons unlock after 0.5 s.
            float maxDelay = 0.0f;

            if ( screenAnimation != null )
            {
                screenAnimation.BeginAnimation();
            }
            else if ( allScreenAnimations.Length > 0 )
            {
                for ( int i = 0; i < allScreenAnimations.Length; ++i )
                {
                    SprintUIScreenAnimations thisAnimation = allScreenAnimations[ i ];

                    if ( thisAnimation.enableAnimation != null )
                    {
						allScreenAnimations[ i ].enableAnimation.enabled = true;

                        // This overload defers to OnEnable when the entry's object is inactive.
                        thisAnimation.enableAnimation.BeginAnimation(true);

                        // Example: an animationTimer of 0.4 plus a delayTimer of 0.3 gives 0.7;
                        // the random delay addition isn't counted.
                        float thisTime = thisAnimation.enableAnimation.animationTimer + thisAnimation.enableAnimation.delayTimer;

                        if ( maxDelay < thisTime )
                        {
                            maxDelay = thisTime;
                        }
                    }
                }
            }

            for ( int i = 0; i < allButtonsToDisableDuringAnimations.Length; ++i )
            {
                Button thisButton = allButtonsToDisableDuringAnimations[ i ];

                if ( thisButton.interactable == true )
                {
                    allButtonsToDisableDuringAnimations[ i ].interactable = false;
                }
            }

            StartCoroutine( ReactivateButtons( maxDelay ) );
        }

		
    }
	
	public virtual void DisableUIScreen()
    {
        if ( screenActive == true )
        {
            StopAllCoroutines();

            if ( disableWithAnimation == true )
            {
                if ( screenAnimation != null )
                {
                    screenAnimation.ReverseAnimation( null );

                    // Only animationTimer is counted here, not the single animation's
                    // pingBackDelayTimer.
                    disableTimer = screenAnimation.animationTimer;
                }
                else if ( allScreenAnimations.Length > 0 )
                {
                    disableTimer = 0.0f;

                    for ( int i = 0; i < allScreenAnimations.Length; ++i )
                    {
                        SprintUIScreenAnimations thisAnimation = allScreenAnimations[ i ];

                        if ( thisAnimation.doReverseForDisable == true )
                        {
                            if ( thisAnimation.enableAnimation != null )
                            {
								thisAnimation.enableAnimation.enabled = true;
                                thisAnimation.enableAnimation.ReverseAnimation(null);

                                // Example: a pingBackDelayTimer of 0.2 plus an animationTimer of
                                // 0.5 gives 0.5 + 0.2 = 0.7 s for this entry.
                                float screenAnimTime = thisAnimation.enableAnimation.pingBackDelayTimer + thisAnimation.enableAnimation.animationTimer;

                                if ( screenAnimTime > disableTimer )
                                {
                                    disableTimer = screenAnimTime;
                                }
                            }
                        }
                        else
                        {
                            if ( thisAnimation.disableAnimation != null )
                            {
                                thisAnimation.disableAnimation.BeginAnimation();

                                float screenAnimTime = thisAnimation.disableAnimation.delayTimer + thisAnimation.disableAnimation.animationTimer;

                                if ( screenAnimTime > disableTimer )
                                {
                                    disableTimer = screenAnimTime;
                                }
                            }
                        }
                    }

                }

                for ( int i = 0; i < allButtonsToDisableDuringAnimations.Length; ++i )
                {
                    Button thisButton = allButtonsToDisableDuringAnimations[ i ];

                    if ( thisButton.interactable == true )
                    {
                        allButtonsToDisableDuringAnimations[ i ].interactable = false;
                    }
                }

                // Marks the hide as in progress so that an EnableUIScreen call during the
                // countdown snaps the screen back instead of replaying it.
                screenDisabling = true;

                StartCoroutine(DisableCountdown());
            }
            else
            {
                // Without a hide animation, the screen deactivates immediately and the buttons are
                // left as they are.
                screenDisabling = false;
                this.gameObject.SetActive(false);

                screenActive = false;
            }
        }
    }

    /// <summary>
    /// Example: a maxDelay of 0.7 waits 1.2 s, while a maxDelay of 3 is capped to 1 and waits 1.5
    /// s. WaitForSeconds uses scaled time, so the wait stalls while Time.timeScale is zero.
    /// </summary>
    IEnumerator ReactivateButtons( float waitTime )
    {
        if ( waitTime > 1.0f )
        {
            waitTime = 1.0f;
        }
        yield return new WaitForSeconds( waitTime + 0.5f);

        for ( int i = 0; i < allButtonsToDisableDuringAnimations.Length; ++i )
        {
            Button thisButton = allButtonsToDisableDuringAnimations[ i ];

            if ( thisButton.interactable == false )
            {
                allButtonsToDisableDuringAnimations[ i ].interactable = true;
            }
        }

        screenEnabling = false;
    }

    IEnumerator DisableCountdown()
    {
        float extraDelay;
        // A zero disableTimer, as when no animation contributed, still waits 0.5 s before
        // deactivating.
        if ( disableTimer == 0.0f )
        {
            extraDelay = 0.5f;
        }
        else
        {
            extraDelay = 0.0f;
        }

        yield return new WaitForSeconds( disableTimer + extraDelay );

        // Clearing screenActive only after the wait means a show request during the hide takes the
        // already-active path.
        screenActive = false;

        screenDisabling = false;
        this.gameObject.SetActive(false);
    }
}
