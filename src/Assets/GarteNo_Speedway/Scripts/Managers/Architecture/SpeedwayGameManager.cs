/*
 * Keeps one persistent manager that holds references to every other game manager and starts them
 * up in a fixed order. When no instance exists in any loaded scene, Instance clones a prefab named
 * by a Resources asset, sets the scene manager's game state from the active scene's build index,
 * activates the clone and calls Init. Init registers the singleton, keeps it alive across scene
 * loads and starts InitGameCR, which runs one setup step per frame and bumps the loading
 * percentage after each. DoLighterReset reruns that sequence, and Update raises timeTickedOver
 * each time local midnight passes.
 */
using Managers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
#pragma warning disable 649

/// <summary>
/// Speedway game manager
/// </summary>
public class SpeedwayGameManager : MonoBehaviour
{
    public delegate void DateTimeCountdown();
    /// <summary>
    /// Raised from Update when the clock passes nextDate, and from TickOverDay whenever that is
    /// called.
    /// </summary>
    public static event DateTimeCountdown timeTickedOver;

    /// <summary>
    /// Assigned only in Init, and Instance returns it once it is set.
    /// </summary>
    private static SpeedwayGameManager gameMan_instance;
    
    [Header("Persistant references")]
    public SpeedwaySceneManager sceneMan;
    public SprintProgressManager progressMan;
    public SoundManager soundMan;
    public EventsManager eventsMan;
    public GameSettingsManager settingsMan;
    public RewardManager rewardsMan;
    public APISDKManager apisdkMan;
    public OnBoardingManager onBoardingMan;
    public MetaRoadTileManager roadTileMan;
    public LocalNotificationManager LocalNotificationManager;
    public SprintPlayerProfile sprintPlayerProfile;
    public SkinQuestsManager skinQuestsManager;
    public AchievementsManager achievementsManager;

    [SerializeField]
    private VehicleMeshPainter m_meshPaintHandler;
    [SerializeField]
    private CompoundTextureHandler compoundTextureMaker;
    [System.NonSerialized]
    public bool loadingComplete;

    [SerializeField]
    UpdateManager updateMan;

    [System.NonSerialized]
    public bool doDevBuild;
    public TimeSpan timeToNextDay;
    DateTime nextDate;

    /// <summary>
    /// A manager found by FindObjectOfType is returned as it is, without Init being called on it.
    /// </summary>
    public static SpeedwayGameManager Instance
    {   
        get
        {
            if (gameMan_instance == null)
            {
                SpeedwayGameManager foundSpeedwayManager = FindObjectOfType<SpeedwayGameManager>();
                if(foundSpeedwayManager == null)
                {
                    ReferenceDataManager refDataMan = Resources.Load<ReferenceDataManager>("ManagerReferenceData");
                    foundSpeedwayManager = Instantiate<SpeedwayGameManager>(refDataMan.SpeedwayGameManagerPrefab);
                    Resources.UnloadAsset(refDataMan);

                    // Build indices 0, 1 and 2 map to Loading, Menu and Game. Any other index
                    // keeps the state stored in the prefab.
                    switch (SceneManager.GetActiveScene().buildIndex)
                    {
                        case 0:
                            foundSpeedwayManager.sceneMan.currentGameState = GameState.Loading;
                            break;
                        case 1:
                            foundSpeedwayManager.sceneMan.currentGameState = GameState.Menu;
                            break;
                        case 2:
                            foundSpeedwayManager.sceneMan.currentGameState = GameState.Game;
                            break;
                    }
                    // The object is activated before Init because Unity cannot start a coroutine
                    // on an inactive GameObject.
                    foundSpeedwayManager.gameObject.SetActive(true);
                    foundSpeedwayManager.Init();
                }
                return foundSpeedwayManager;
            }
            else
            {
                return gameMan_instance;
            }
        }
    }
    public CompoundTextureHandler CompoundTextureMaker
    {
        get
        {
            return compoundTextureMaker;
        }
    }
    public VehicleMeshPainter MeshPaintHandler
    {
        get
        {
            return m_meshPaintHandler;
        }
    }
    private void Awake()
    {
        // Destroy only takes effect at the end of the frame, so the rest of Awake still runs on a
        // duplicate.
        if (gameMan_instance != null)
        {
            Destroy(gameObject);
        }

        doDevBuild = Debug.isDebugBuild;
        // nextDate is the next local midnight. For example, 14:30 on day D gives 00:00 on day D+1.
        nextDate = GetNextDay(DateTime.Now);
    }
    public void Init()
    {
        updateMan.RunUpdateManager();
        
        if (gameMan_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            gameMan_instance = this;
            DontDestroyOnLoad(gameObject);

            sceneMan.loadSceneScript.SetupLoadPercent(17);

            settingsMan.LaunchSettings();
            StartCoroutine(InitGameCR(false));
        }
    }
    /// <summary>
    /// Each yield return null moves the next setup step to a later frame. The loading percentage is
    /// advanced after every step, and loadingComplete is set only once all steps have run.
    /// </summary>
    IEnumerator InitGameCR(bool lightReset)
    {
        StickPlayerPrefs.Load();
        soundMan.Initialize();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        // Onboarding setup runs only on a cold start from the loading scene, or during a light
        // reset.
        if(sceneMan.currentGameState == GameState.Loading || lightReset == true)
        {
            onBoardingMan.SetupOnBoarding();
            yield return null;
        }

        apisdkMan.SetupAPISDKManager();
        sprintPlayerProfile.LoadPlayerProfileData();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        achievementsManager.LoadAchievementProgress();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;
        
        rewardsMan.LoadRewards();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        eventsMan.SetupEventsManager();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;
        
        roadTileMan.SetupGrabTileData();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        skinQuestsManager.SetupSkinQuests();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        sceneMan.PassSceneData();
        sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        
        // Local notifications are set up only when the permanent onboarding flag is false.
        if (!onBoardingMan.inOnBoarding_perm)
        {
            LocalNotificationManager.Setup();
            sceneMan.loadSceneScript.UpdateLoadPercent();
            yield return null;
        }

        Resources.UnloadUnusedAssets();

        loadingComplete = true;
    }
    void OnApplicationFocus(bool hasFocus)
    {
        // Saving on focus loss covers the app being sent to the background, not only a normal
        // quit.
        if(!hasFocus)
        {
            StickPlayerPrefs.Save(false, false);
        }
    }
    void OnApplicationQuit()
    {
        StickPlayerPrefs.Save(false, false);
    }
    /// <summary>
    /// Forwards to PassSceneData, which moves event data in the direction given by the current game
    /// state.
    /// </summary>
    public void WakeUp()
    {
        sceneMan.PassSceneData();
    }
    public IEnumerator DoLighterReset()
    {
        sceneMan.loadSceneScript.SetupLoadPercent(17);
        // Yielding the enumerator runs InitGameCR as a nested coroutine, so the tutorial or menu
        // step waits until setup has finished.
        yield return InitGameCR(true);

        if(onBoardingMan.inOnBoarding_perm)
        {
            onBoardingMan.ContinueTutorial();
        }
        else
        {
            sceneMan.OpenMainMenu(true);
        }
    }
    private void Update()
    {
        timeToNextDay = nextDate.Subtract(System.DateTime.Now);
        if (timeToNextDay.TotalMilliseconds <= 0)
        {
            if (timeTickedOver != null)
                timeTickedOver();
            // The next date is advanced from nextDate, not from Now. If the clock jumps ahead
            // several days, the event fires once per frame until nextDate is in the future again.
            nextDate = GetNextDay(nextDate);
        }
    }

    private System.DateTime GetNextDay(System.DateTime dateTime)
    {
        // Date drops the time of day. For example, 23:59 on day D becomes 00:00 on day D+1.
        return dateTime.Date.AddDays(1);
    }

    /// <summary>
    /// Raises the day event without moving nextDate, so the midnight check in Update still fires on
    /// schedule.
    /// </summary>
    public void TickOverDay()
    {
        if (timeTickedOver != null)
            timeTickedOver();
    }

}
