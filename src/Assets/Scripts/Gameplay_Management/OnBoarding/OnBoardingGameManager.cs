/*
 * Forwards race-state events and player swipe or route inputs to the currently active onboarding
 * section as check actions. Pre-race and racing states arrive through RaceStateManager events
 * subscribed while enabled; every other check is a public method called from outside.
 * SetupGameOnBoarding picks a section from the active sprint's ID and sets it up only if that step
 * has not run yet. The activeOBSection field is the shared state: while it is null every relay
 * does nothing, and CompleteOBSection destroys the section and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnBoardingGameManager : MonoBehaviour
{
    public bool inOnBoarding;

    /// <summary>
    /// Null means no section is running; each Check method guards on it, so events before setup or
    /// after completion are ignored.
    /// </summary>
    public OnBoardingSection activeOBSection;

    #region Monobehaviour
    private void OnEnable()
    {
        // The events are reached through the type, so they outlive this component; the matching
        // removals in OnDisable stop a disabled or destroyed manager from still being called.
        RaceStateManager.racePreRace += CheckPreRaceState;
        RaceStateManager.raceRacing += CheckRacingState;
    }

    private void OnDisable()
    {
        RaceStateManager.racePreRace -= CheckPreRaceState;
        RaceStateManager.raceRacing -= CheckRacingState;
    }
    #endregion

    #region Setup Game OB
    public void SetupGameOnBoarding()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.doOnboarding)
        {
            CheckAndDoOnBoarding();
        }

        if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            // Disabling runs OnDisable, which drops the race event subscriptions, though the
            // public Check methods still work when called directly.
            this.enabled = false;
        }
    }
    #endregion

    #region Update OnBoarding Sections
    void CheckPreRaceState()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Rolling_Start);
        }
    }

    public void CheckDramaIntroState()
    {
        if(activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Drama_Intro);
        }
    }

    void CheckRacingState()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Racing);
        }
    }

    void CheckCrashedState()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Crashed);
        }
    }

    /// <summary>
    /// The collider name is ignored, so any crash maps to the same Crashed action.
    /// </summary>
    public void CheckCrashedState(string collider)
    {
        CheckCrashedState();
    }

    public void CheckLossState()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Loss);
        }
    }

    public void CheckWonState()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Victory);
        }
    }

    public void CheckUpInput()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Up_Swipe);
        }
    }

    public void CheckLeftInput()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Left_Swipe);
        }
    }

    public void CheckRightInput()
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.Right_Swipe);
        }
    }

    /// <summary>
    /// The route number travels with the action as its value, unlike the other checks, which pass
    /// the default of zero.
    /// </summary>
    public void CheckRouteUpdate(int routeNum)
    {
        if (activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(OBSectionCheckActions_Game.RouteNum, routeNum);
        }
    }

    IEnumerator SmallSwipeGuideDelay(GameObject objToActivate)
    {
        float delayTime = 0;
        // Higher gears give shorter waits, e.g. gear 3 waits 0.5 seconds and gear 6 waits 0.05; a
        // gear outside 1 to 6 leaves the delay at zero.
        switch (SprintGameplayManager.Instance.PlayerInput.vehicleMoveScript.currentGearLevel) {
            case 1:
                 delayTime = 0.75f;
                break;
            case 2:
                 delayTime = 0.70f;
                break;
            case 3:
                delayTime = 0.50f;
                break;
            case 4:
                 delayTime = 0.25f;
                break;
            case 5:
                 delayTime = 0.1f;
                break;
            case 6:
                delayTime = 0.05f;
                break;
        }
        
        yield return new WaitForSeconds(delayTime);
        objToActivate.SetActive(true);
    }
    #endregion
    #region Utility
    public void CheckAndDoOnBoarding()
    {
        // Returning early while a section is active keeps a repeat call from spawning a second
        // one.
        if (activeOBSection == null)
        {
            // Each listed sprint ID maps to one extra onboarding step; any other ID starts
            // nothing.
            if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID == 1)
            {
                CheckForOBSection(ExtraOnBoardingSteps.Rookie_Shortlands_Race);
            }

            else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID == 2)
            {
                CheckForOBSection(ExtraOnBoardingSteps.Pro_Shortlands_Race);
            }
            else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID == 3)
            {
                CheckForOBSection(ExtraOnBoardingSteps.Elite_Shortlands_Race);
            }

            else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID == 127)
            {
                CheckForOBSection(ExtraOnBoardingSteps.Rookie_Burley_Race);
            }

            else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID == 28)
            {
                CheckForOBSection(ExtraOnBoardingSteps.Rookie_Bobby_Lake);
            }
        }
    }

    public void CheckForOBSection(ExtraOnBoardingSteps step)
    {
        // Each step runs at most once, as recorded by the onboarding manager.
        if (!SpeedwayGameManager.Instance.onBoardingMan.HasRunOBState(step))
        {
            SpeedwayGameManager.Instance.onBoardingMan.SpawnExtraOBState(step);

            // Setup runs only if the spawn has left a section in activeOBSection.
            if (activeOBSection != null)
            {
                activeOBSection.SetupOBSection();
            }
        }
    }

    /// <summary>
    /// Generic entry point for any check action; value defaults to zero for actions that carry no
    /// number.
    /// </summary>
    public void CheckStepToProgressOBSection(OBSectionCheckActions_Game checkAction, int value = 0)
    {
        if(activeOBSection != null)
        {
            activeOBSection.CheckOBSectionForAction(checkAction, value);
        }
    }

    public void ProgressOBSection()
    {
        if (activeOBSection != null)
        {
            activeOBSection.FinishStep();
        }
    }

    public void CompleteOBSection()
    {
        if (activeOBSection != null)
        {
            // Destroy takes effect later in the frame, so the field is cleared at once to stop
            // further relays reaching the dying section.
            Destroy(activeOBSection.gameObject);
            activeOBSection = null;
        }
    }
    #endregion
}
