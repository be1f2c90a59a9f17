/*
 * Drives a race through its phases and announces each one through static events. Callers move the
 * state with the In* methods. After InPreRace starts the countdown, Update lowers preRaceTime
 * every frame, fires the early-racing event at half a second left, and switches to Racing at zero.
 * With a head start, the countdown keeps running past zero and fires the late-racing event at
 * minus the head-start delay. InLoading restores the countdown so the cycle can run again.
 */
using System;
using UnityEngine;

public class RaceStateManager : MonoBehaviour
{
    public delegate void RaceState();
    public static event RaceState raceLoading;
    public static event RaceState racePreRace;
    public static event RaceState raceEarlyRacing;
    public static event RaceState raceRacing;
    public static event RaceState raceLateRacing;
    public static event RaceState raceCrashed;
    public static event RaceState raceCrashComplete;
    public static event RaceState raceCompleted;

    public RaceStates currentRaceState;

    [Header("Pre Race")]
    public float preRaceTime = 3;
    /// <summary>
    /// Holds the inspector countdown value captured in Awake; preRaceTime is used up by the
    /// countdown and reset from this in InLoading.
    /// </summary>
    [NonSerialized] public float startPreRaceTime;
    private bool isPreRace;
    private bool earlyRacing;

    private void Awake()
    {
        currentRaceState = RaceStates.None;
        startPreRaceTime = preRaceTime;
    }

    private void Update()
    {
        if (isPreRace)
        {
            preRaceTime -= Time.deltaTime;

            // The earlyRacing flag makes this fire once per countdown; with preRaceTime 3 it fires
            // about 2.5 seconds after InPreRace.
            if (!earlyRacing && preRaceTime <= .5f)
            {
                InEarlyRacing();
                earlyRacing = true;
            }

            if (!SpeedwayGameManager.Instance.eventsMan.doHeadStart)
            {
                if (preRaceTime <= 0)
                {
                    if (currentRaceState != RaceStates.Racing)
                    {
                        isPreRace = false;
                        InRacing();
                    }
                }
            }
            else
            {
                //er yeah we shouldnt be in pre race when we have headstart, so this is just a saveguard
                if (preRaceTime <= 0)
                {
                    if (currentRaceState != RaceStates.Racing)
                    {
                        InRacing();
                    }
                }
                // With HeadStartDelay 2, Racing starts at zero and late racing fires when
                // preRaceTime reaches -2, two seconds later; the countdown stops only then.
                if (preRaceTime <= -SpeedwayGameManager.Instance.eventsMan.activeSprintData.HeadStartDelay)
                {
                    InLateRacing();
                    isPreRace = false;
                }
            }
        }
    }

    public void InLoading()
    {
        preRaceTime = startPreRaceTime;
        isPreRace = false;
        earlyRacing = false;
        // The event fires before currentRaceState changes, so handlers still see the previous
        // state; InCrashComplete and InRaceComplete use the same order.
        raceLoading.Invoke();
        currentRaceState = RaceStates.Loading;

        //pause ghost from scoring and simulating
        if (SprintGameplayManager.Instance.isPVPMode && SprintGameplayManager.Instance.TrackManager.GarageMan.GhostVehicleController_1 != null)
        {
            SprintGameplayManager.Instance.TrackManager.GarageMan.GhostVehicleController_1.PauseVehicle();
            SprintGameplayManager.Instance.ScoreMan.IsScoring = false;
        }
    }

    public void InReadyToRace()
    {
        currentRaceState = RaceStates.ReadyToRace;
    }

    public void InPreRace()
    {
        currentRaceState = RaceStates.Pre_Race;
        isPreRace = true;

        // Shortens the countdown in PVP after the first run; a start of 3 with pvpSpeedMulti 1.5
        // gives 2 seconds.
        if (SprintGameplayManager.Instance != null && SprintGameplayManager.Instance.isPVPMode && !SprintGameplayManager.Instance.isFirstRun)
            preRaceTime = startPreRaceTime / SprintGameplayManager.Instance.pvpSpeedMulti;

        racePreRace.Invoke();
    }

    public void InEarlyRacing()
    {
        raceEarlyRacing.Invoke();
    }

    public void InRacing()
    {
        currentRaceState = RaceStates.Racing;
        raceRacing.Invoke();
    }

    public void InLateRacing()
    {
        raceLateRacing.Invoke();
    }

    public void InCrashed()
    {
        // Ignores crashes after completion or a previous crash, so the event and sound play once
        // per crash.
        if (currentRaceState != RaceStates.Race_Complete && currentRaceState != RaceStates.Crashed)
        {
            isPreRace = false;
            currentRaceState = RaceStates.Crashed;
            raceCrashed.Invoke();
            //Play crash sound and start the crash timer for the announcer
            SoundManager.Instance.CrashTime();
        }
    }

    public void InCrashComplete()
    {
        if (currentRaceState != RaceStates.Race_Complete)
        {
            raceCrashComplete.Invoke();
            currentRaceState = RaceStates.Crash_Complete;
        }
    }

    public void InRaceComplete()
    {
        raceCompleted.Invoke();
        currentRaceState = RaceStates.Race_Complete;
    }
}
