using System.Collections;
using UnityEngine;

/// <summary>
/// The race scene's manager: it holds the race's managers, sets the race up when the scene loads (or restarts),
/// takes it through the race states and resolves the results.
/// </summary>
public class SprintGameplayManager : MonoBehaviour
{
    private static SprintGameplayManager instance;
    public static SprintGameplayManager Instance { get { return instance; } }

    [Header("Race Managers")]
    public RaceStateManager RaceStateManager;
    public ScoreManager ScoreMan;
    public TrackManager TrackManager;
    public GhostCarManager GhostCarMan;
    public TimeManager TimeManager;
    public ParticleCollisionSettings ParticleCollisionSettings;
    public PlayerInput PlayerInput;
    public HotLapCrashHandler HotLapCrashHandler;

    [Header("Cameras")]
    public Camera GameCamera;
    public CrashCameraManager CrashCamMan;
    public IntroCameraManager IntroCamMan;
    [Tooltip("The camera that orbits the vehicle once the results are in")]
    public SprintVictoryScreenshotCamera victoryScreenshotCam;

    [Header("UI")]
    public GameObject gameHudObj;
    public GameObject DevParentOBJ;
    public PausePanelUI pausePanelUI;
    public GameOverUI gameOverUI;

    [Header("Spawning")]
    [Tooltip("Parent of everything spawned during a race (particles, ambulances...), emptied when a race loads")]
    public Transform spawnCleanerTransform;

    [Header("PVP")]
    [System.NonSerialized]
    public bool isPVPMode;
    [System.NonSerialized]
    public bool isFirstRun = true;
    [Tooltip("How much faster the pre race runs on a PVP rematch")]
    public float pvpSpeedMulti = 2f;

    private bool raceResolved;

    //where the hot lap's forced crash wall sits on the vehicle, before a crash drops it
    private Transform forcedCrashParent;
    private Vector3 forcedCrashPosition;
    private Quaternion forcedCrashRotation;

    private void Awake()
    {
        instance = this;
        DevParentOBJ.SetActive(SpeedwayGameManager.Instance.doDevBuild);

        Transform wall = HotLapCrashHandler.tempForcedCrashObj.transform;
        forcedCrashParent = wall.parent;
        forcedCrashPosition = wall.localPosition;
        forcedCrashRotation = wall.localRotation;
    }

    private void OnEnable()
    {
        RaceStateManager.raceEarlyRacing += EarlyRacing;
        RaceStateManager.raceRacing += BeginRace;
        RaceStateManager.raceLateRacing += LateRacing;
        RaceStateManager.raceCrashed += RaceCrashed;
        RaceStateManager.raceCompleted += RaceCompleted;
    }

    private void OnDisable()
    {
        RaceStateManager.raceEarlyRacing -= EarlyRacing;
        RaceStateManager.raceRacing -= BeginRace;
        RaceStateManager.raceLateRacing -= LateRacing;
        RaceStateManager.raceCrashed -= RaceCrashed;
        RaceStateManager.raceCompleted -= RaceCompleted;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    private void Start()
    {
        //the scene is loaded: loading state, which has the scene manager call LoadRace
        RaceStateManager.InLoading();
    }

    /// <summary>
    /// Sets the race up for the active sprint: the track, the scores, the vehicles and ghosts, then the intro.
    /// </summary>
    public void LoadRace()
    {
        StopAllCoroutines();
        raceResolved = false;

        isPVPMode = SpeedwayGameManager.Instance.sceneMan.currentGameMode == SprintGameMode.PVP;

        ResourceSprintData sprintData = SpeedwayGameManager.Instance.eventsMan.activeSprintData;

        TimeManager.ResetTimeScale();

        for (int i = spawnCleanerTransform.childCount - 1; i >= 0; i--)
            Destroy(spawnCleanerTransform.GetChild(i).gameObject);

        int trackID = isPVPMode || sprintData == null ? SpeedwayGameManager.Instance.eventsMan.currentTrackID : sprintData.TrackID;
        TrackManager.LoadTrack(trackID);
        ScoreMan.PrepareThisSprintScores(sprintData);
        GhostCarMan.ResetGhosts();
        CrashCamMan.StopCrashCamera();
        TrackManager.VehicleMovement.GetComponent<VehicleCollision>().ResetCollisionStuff();

        //spawns the player's vehicle (a frame later), places it at the start and sets the ghosts up
        TrackManager.VehicleMovement.vehicleArrangement = null;
        TrackManager.GarageMan.SpawnVehicle();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.SpawnOBGamePanels();
            SpeedwayGameManager.Instance.onBoardingMan.obGameMan.SetupGameOnBoarding();
        }

        //the pre race camera waits for the intro
        IntroCamMan.nextPreRaceCamera.gameObject.SetActive(false);

        StartCoroutine(ShowRaceIntro());
    }

    /// <summary>
    /// The hot lap's forced crash wall goes back in its place on the vehicle, hidden, and its damage is no longer shown.
    /// </summary>
    void ResetHotLapCrash()
    {
        Transform wall = HotLapCrashHandler.tempForcedCrashObj.transform;
        wall.SetParent(forcedCrashParent, false);
        wall.localPosition = forcedCrashPosition;
        wall.localRotation = forcedCrashRotation;
        wall.gameObject.SetActive(false);
        HotLapCrashHandler.damageSpriteObj.gameObject.SetActive(false);
    }

    IEnumerator ShowRaceIntro()
    {
        while (TrackManager.VehicleMovement.vehicleArrangement == null)
            yield return null;

        //the vehicle is on the start, out of a hot lap zone that the last run crashed in
        ResetHotLapCrash();

        RaceStateManager.InReadyToRace();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.HideLoader();

        if (SpeedwayGameManager.Instance.sceneMan.showIntroCameras && isFirstRun)
        {
            //the intro cameras run until the player taps to play
            IntroCamMan.ShowIntro();
        }
        else
        {
            IntroCamMan.nextPreRaceCamera.ActivateCamera();
        }
    }

    /// <summary>
    /// Runs the race again in the loaded scene.
    /// </summary>
    public void RestartGameScene(bool doReset)
    {
        isFirstRun = false;
        gameOverUI.SetupGameOverUI();
        RaceStateManager.InLoading();
    }

    void EarlyRacing()
    {
        PlayerInput.ReadyInput();
    }

    void BeginRace()
    {
        VehicleMovement player = TrackManager.VehicleMovement;
        player.BeginRacing();
        player.GetComponent<VehicleCollision>().CanCollide();

        ScoreMan.BeginScoring();
        TrackManager.BeginTracking();

        //with a head start the ghosts leave later
        if (!SpeedwayGameManager.Instance.eventsMan.doHeadStart)
            GhostCarMan.PlayGhosts();
    }

    void LateRacing()
    {
        GhostCarMan.PlayGhosts();
    }

    void RaceCrashed()
    {
        TrackManager.StopTracking();
        ScoreMan.EndScoringCrashed();
    }

    void RaceCompleted()
    {
        if (raceResolved)
            return;

        raceResolved = true;
        TrackManager.StopTracking();
        StartCoroutine(EndRaceScoring());
    }

    IEnumerator EndRaceScoring()
    {
        //let the race complete (replay recording ends) before the results are worked out
        yield return null;

        gameOverUI.ShowRaceResults();
        ScoreMan.EndScoring();
        ScoreMan.victoryJuice.Celebrate(ScoreMan.currentBestPlacing == 1);
        victoryScreenshotCam.ActivateVictoryCamera(ScoreMan.currentBestPlacing == 1);

        if (ScoreMan.currentBestPlacing != 1)
            ResolveSprintResults(false);
    }

    /// <summary>
    /// The player won (or lost) the sprint: a win completes the sprint and gives its rewards.
    /// </summary>
    public void ResolveSprintResults(bool didWin)
    {
        if (didWin && !isPVPMode)
        {
            ResourceSprintData sprintData = SpeedwayGameManager.Instance.eventsMan.activeSprintData;

            SpeedwayGameManager.Instance.eventsMan.SprintComplete();
            SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(sprintData, 1);
            StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", sprintData.SprintID);
            SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
        }

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obGameMan != null)
        {
            if (didWin)
                SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckWonState();
            else
                SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckLossState();
        }
    }

    /// <summary>
    /// The race's last frame is kept on screen while the map loads (the gacha transition).
    /// </summary>
    public IEnumerator GachaTransitionToMap()
    {
        LoadingSceneScript loadScene = SpeedwayGameManager.Instance.sceneMan.loadSceneScript;

        yield return new WaitForEndOfFrame();

        GameCamera.targetTexture = loadScene.screenCapRT;
        GameCamera.Render();
        GameCamera.targetTexture = null;
        loadScene.GameToMapGachaTransition();

        loadScene.ShowLoader();
        while (!loadScene.wipeOnComplete)
            yield return null;
    }
}
