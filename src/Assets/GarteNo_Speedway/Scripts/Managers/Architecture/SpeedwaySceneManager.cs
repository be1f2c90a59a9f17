/*
 * Switches between the loading scene, the menu/map scene (build index 1) and the game scene (build
 * index 2). The public entry points set the game mode, record lastGameState and currentGameState,
 * store sprint, track or event ids on the events manager, and then start a loading coroutine.
 * While isAsyncLoading is true, those entry points do nothing. The game scene is loaded additively
 * on top of the menu scene, and the menu's root is hidden. The menu scene is loaded in single
 * mode, and only when a reload is required. After each switch, WakeUp passes data between map and
 * game according to the new state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Newtonsoft.Json;
#pragma warning disable 649

public class SpeedwaySceneManager : MonoBehaviour
{
    /// <summary>
    /// SpeedwayGameManager.Instance may overwrite this from the active scene's build index when it
    /// creates the manager.
    /// </summary>
    public GameState currentGameState = GameState.Loading;
    public GameState lastGameState;
    /// <summary>
    /// Invoked with the new state inside the load coroutines, after unused assets have been
    /// released and before scenes are loaded or unloaded.
    /// </summary>
    public System.Action<GameState> OnGameStateChanged;

    public SpeedwayGameManager gameMan;
    public bool showIntroCameras;
    public LoadingSceneScript loadSceneScript;

    public SprintGameMode currentGameMode;

    [System.NonSerialized, Header("Menu things")]
    public SprintGameplayManager playMan;
    [Header("Level Things")]
    public UnityEngine.UI.Image wipeAwayImage;

    public bool loadedData;
    public bool _resetOnboarding;
    /// <summary>
    /// Minimum time, in seconds, that the loader stays up during a full scene load.
    /// </summary>
    public float minLoadScreenTime = 1.0f;

    /// <summary>
    /// The flag is write-only. It forces the next menu load to reload the menu scene and call
    /// SetupMetaMapScene, and it is cleared once that runs.
    /// </summary>
    public bool DoResetOnBoarding
    {
        set { _resetOnboarding = value; }
    }
            
    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so a disabled manager no longer receives
        // raceLoading.
        RaceStateManager.raceLoading += SetupGame;
    }
    private void OnDisable()
    {
        RaceStateManager.raceLoading -= SetupGame;
    }
    /// <summary>
    /// In Menu state, data moves from game to map. In Game state it moves from map to game. In
    /// Loading state nothing is passed.
    /// </summary>
    public void PassSceneData()
    {
        if (SpeedwayGameManager.Instance != null)
        {
            if (currentGameState == GameState.Menu)
            {
                SpeedwayGameManager.Instance.eventsMan.PassDataFromGameToMap();
            }
            else if (currentGameState == GameState.Game)
            {
                SpeedwayGameManager.Instance.eventsMan.PassDataFromMapToGame();
            }
        }
    }

    void SetupGame()
    {
        // Runs only when raceLoading fires in Game state. playMan is cached here so OpenMainMenu
        // can reset the time scale later.
        if (currentGameState == GameState.Game)
        {
            playMan = SprintGameplayManager.Instance;

            playMan.LoadRace();
        }
    }
    /// <summary>
    /// Passes doReset true, so LoadSceneDelay_GameScene restarts the loaded game scene in place
    /// instead of reloading it.
    /// </summary>
    public void RestartRace()
    {
        if(isAsyncLoading == false)
        {
            if(SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.CanShowInterstitial(InterstitialType.CameraCrash))
            {
                SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("crash");
            }

            showIntroCameras = false;
            lastGameState = currentGameState;
            LoadGameLevel(true);
        }
    }
    /// <summary>
    /// Has no guard of its own, because LoadTileLevel checks isAsyncLoading. lastGameState is
    /// forced to Game.
    /// </summary>
    public void LoadNextLevel()
    {
        lastGameState = GameState.Game;
        LoadTileLevel(false);
    }
    /// <summary>
    /// When leaving a special event with more than zero XP boxes, the gacha path
    /// LoadSceneNoDelay_TileScene runs and the normal tile load is skipped. Every other case,
    /// including calls made from the menu, goes through LoadTileLevel.
    /// </summary>
    public void OpenMainMenu(bool forceReset = false)
    {
        if(isAsyncLoading == false)
        {
            lastGameState = currentGameState;
            bool additiveNeeded = true;
            if (currentGameState == GameState.Game)
            {
                SoundManager.Instance.ReturnToMap();
                StickJsonData.UnloadAll();
                if (SpeedwayGameManager.Instance.sceneMan.currentGameMode == SprintGameMode.Special_Event)
                {
                    if (SpeedwayGameManager.Instance.rewardsMan.xpBoxCount > 0)
                    {
                        currentGameState = GameState.Menu;
                        additiveNeeded = false;
                        StartCoroutine(LoadSceneNoDelay_TileScene(forceReset));
                    }
                }


                if (SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.IsInterstitialAvailable())
                {
                }

                SpeedwayGameManager.Instance.eventsMan.sprintExited = true;

                // The time scale is reset only if a gameplay manager was cached by SetupGame.
                if (playMan != null)
                {
                    playMan.TimeManager.ResetTimeScale();
                }
            }

            if(additiveNeeded)
            {
                LoadTileLevel(forceReset);
            }
        }
    }
    public void LoadResetGame()
    {
        if(isAsyncLoading == false)
        {
            LoadTileLevel(true);
        }
    }
    /// <summary>
    /// The state is switched to Menu synchronously, before the coroutine starts.
    /// </summary>
    void LoadTileLevel(bool forceReset)
    {
        if(isAsyncLoading == false)
        {
            currentGameState = GameState.Menu;

            StartCoroutine(LoadSceneDelay_TileScene(forceReset));
        }
    }
    void LoadGameLevel(bool doReset)
    {
        if(isAsyncLoading == false)
        {
            // Shared JSON data is unloaded only when the game is entered from the menu.
            if (lastGameState == GameState.Menu)
            {
                StickJsonData.UnloadAll();
            }

            currentGameState = GameState.Game;
            StartCoroutine(LoadSceneDelay_GameScene(doReset));
        }
    }
    [ShowOnly]
    public bool isAsyncLoading;
    IEnumerator LoadSceneDelay_GameScene(bool doReset)
    {
        isAsyncLoading = true;
        loadSceneScript.ShowLoader();

        // With no map manager present, for example when play started in the game scene, the menu
        // scene is loaded first. That inner coroutine clears isAsyncLoading, so the flag is set
        // again, and then the code waits until the map's inLoading becomes false.
        if(MetaMapManager.Instance == null)
        {
            yield return LoadSceneDelay_TileScene(true);
            isAsyncLoading = true;
            MetaMapManager.Instance.inLoading = true;
            while (MetaMapManager.Instance.inLoading == true)
            {
                yield return null;
            }
        }

        // The menu root is hidden because the game scene is loaded additively over the menu scene.
        MetaMapManager.Instance.menuRoot.TurnOff();

        while (loadSceneScript.wipeOnComplete == false)
            yield return null;

        yield return SceneTransition();

        if (OnGameStateChanged != null)
            OnGameStateChanged(GameState.Game);

        // On a fresh load, WakeUp passes map data to the game, since the state is already Game.
        // Any loaded game scene is unloaded before a new copy is loaded additively and made
        // active.
        if (!doReset)
        {
            SpeedwayGameManager.Instance.WakeUp();
            Scene gameScene = SceneManager.GetSceneByBuildIndex(2);
            if (gameScene.isLoaded)
            {
                AsyncOperation task = SceneManager.UnloadSceneAsync(gameScene);
                while (!task.isDone)
                {
                    yield return null;
                }
            }

            float minTimer = 0;
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(2, LoadSceneMode.Additive);
            while (!asyncLoad.isDone)
            {
                // Unscaled time keeps a changed time scale from stretching the wait. For example,
                // a 0.4 s load with a 1.0 s minimum waits about 0.6 s more.
                minTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(2));

            while (minTimer < minLoadScreenTime)
            {
                minTimer += Time.unscaledDeltaTime;
                yield return null;
            }
        }
        else
        {
            // The reset path keeps the loaded game scene and asks its gameplay manager to restart.
            SprintGameplayManager.Instance.RestartGameScene(doReset);
        }
        isAsyncLoading = false;
    }

    IEnumerator LoadSceneDelay_TileScene(bool forceReset)
    {
        isAsyncLoading = true;

        loadSceneScript.ShowLoader();
        
        while (loadSceneScript.wipeOnComplete == false)
            yield return null;

        yield return SceneTransition();

        float minTimer = 0;
        if (OnGameStateChanged != null)
            OnGameStateChanged(GameState.Menu);

        Scene gameScene = SceneManager.GetSceneByBuildIndex(2);
        if (gameScene.isLoaded)
        {
            AsyncOperation task = SceneManager.UnloadSceneAsync(gameScene);
            while (!task.isDone)
            {
                yield return null;
            }
        }

        bool firstLoad = false;
        // The menu scene is reloaded only when coming from the loading scene, when forced, when no
        // map manager exists, or when an onboarding reset is pending. Otherwise the existing map
        // is reused.
        if (SceneManager.GetActiveScene().buildIndex == 0 || forceReset || MetaMapManager.Instance == null || _resetOnboarding)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);
            while (!asyncLoad.isDone)
            {
                // Unlike the game-scene load, this timer uses scaled delta time.
                minTimer += Time.deltaTime;
                yield return null;
            }

            while (minTimer < minLoadScreenTime)
            {
                minTimer += Time.deltaTime;
                yield return null;
            }
            firstLoad = true;
        }

        // Cleared before WakeUp and scene activation, so the menu can accept new entry-point calls
        // straight away.
        isAsyncLoading = false;

        // The state is already Menu here, so WakeUp passes game data back to the map.
        SpeedwayGameManager.Instance.WakeUp();

        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(1));
        // A freshly loaded map is set up from scratch, while a kept map is only returned to.
        if (firstLoad || _resetOnboarding)
        {
            if(MetaMapManager.Instance != null)
            {
                MetaMapManager.Instance.SetupMetaMapScene();
                _resetOnboarding = false;
            }
        }
        else
        {
            MetaMapManager.Instance.ReturnToMap();
        }
    }
    /// <summary>
    /// Same flow as LoadSceneDelay_TileScene, but with no loader, wipe wait or asset unload. It
    /// first waits for the gameplay manager's gacha transition, if that manager exists.
    /// </summary>
    IEnumerator LoadSceneNoDelay_TileScene(bool forceReset)
    {
        isAsyncLoading = true;

        // Gacha Load Delay
        if(SprintGameplayManager.Instance != null)
        {
            yield return StartCoroutine(SprintGameplayManager.Instance.GachaTransitionToMap());
        }

        // Starting at minLoadScreenTime makes the minimum-wait loop exit at once. For example,
        // with a 1.0 s minimum the timer is already 1.0.
        float minTimer = minLoadScreenTime;
        if (OnGameStateChanged != null)
            OnGameStateChanged(GameState.Menu);

        Scene gameScene = SceneManager.GetSceneByBuildIndex(2);
        if (gameScene.isLoaded)
        {
            AsyncOperation task = SceneManager.UnloadSceneAsync(gameScene);
            while (!task.isDone)
            {
                yield return null;
            }
        }

        bool firstLoad = false;
        if (SceneManager.GetActiveScene().buildIndex == 0 || forceReset || MetaMapManager.Instance == null || _resetOnboarding)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);
            while (!asyncLoad.isDone)
            {
                minTimer += Time.deltaTime;
                yield return null;
            }

            while (minTimer < minLoadScreenTime)
            {
                minTimer += Time.deltaTime;
                yield return null;
            }
            firstLoad = true;
        }

        isAsyncLoading = false;

        SpeedwayGameManager.Instance.WakeUp();

        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(1));
        if (firstLoad || _resetOnboarding)
        {
            if(MetaMapManager.Instance != null)
            {
                MetaMapManager.Instance.SetupMetaMapScene();
                _resetOnboarding = false;
            }
        }
        else
        {
            MetaMapManager.Instance.ReturnToMap();
        }
    }
    /// <summary>
    /// Waits until Resources.UnloadUnusedAssets has finished before the scene switch continues.
    /// </summary>
    IEnumerator SceneTransition()
    {
        AsyncOperation asyncResourcesUnload = Resources.UnloadUnusedAssets();
        while (!asyncResourcesUnload.isDone)
        {
            yield return null;
        }
    }

    public void PlaySprint(int sprintID)
    {
        if(isAsyncLoading == false)
        {
            currentGameMode = SprintGameMode.Standard_Play;
            
            lastGameState = currentGameState;
            currentGameState = GameState.Game;

            showIntroCameras = true;

            // Replaying the current sprint id restarts the loaded scene. A different id clears the
            // data passed from the previous sprint and loads the scene fresh. For example, with
            // current id 5, PlaySprint(5) resets and PlaySprint(6) reloads.
            bool doReset = false;
            if (SpeedwayGameManager.Instance.eventsMan.currentSprintID == sprintID)
            {
                doReset = true;
            }
            else
            {
                doReset = false;
                SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
            }

            SpeedwayGameManager.Instance.eventsMan.currentSprintID = sprintID;

            LoadGameLevel(doReset);
        }
    }
    public void PlaySpecialEvent(string eid)
    {
        if(isAsyncLoading == false)
        {
            lastGameState = currentGameState;
            currentGameMode = SprintGameMode.Special_Event;
            currentGameState = GameState.Game;

            showIntroCameras = true;

            SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID = eid;

            // Special events always take the full game-scene load.
            LoadGameLevel(false);
        }
    }
    public void LoadLevelByUniqueID(int uniqueID)
    {
        if(isAsyncLoading == false)
        {
            // Intro cameras are turned on only when launched from the menu. Otherwise the previous
            // setting stays.
            if (currentGameState == GameState.Menu)
            {
                showIntroCameras = true;
            }

            lastGameState = currentGameState;
            currentGameState = GameState.Game;
            currentGameMode = SprintGameMode.Standard_Play;

            SpeedwayGameManager.Instance.eventsMan.currentTrackID = uniqueID;

            ResourceSprintData foundSprintTrackData = SpeedwayGameManager.Instance.eventsMan.GetSprintTrackID(uniqueID);
            // The sprint id changes only when the lookup finds data. If not, the previous sprint
            // id remains.
            if (foundSprintTrackData != null)
            {
                SpeedwayGameManager.Instance.eventsMan.currentSprintID = foundSprintTrackData.SprintID;
            }

            LoadGameLevel(false);
        }
    }

    public void PlayPVPMatch(int trackID)
    {
        if(isAsyncLoading == false)
        {
            currentGameMode = SprintGameMode.PVP;
            lastGameState = currentGameState;
            currentGameState = GameState.Game;

            showIntroCameras = true;

            SpeedwayGameManager.Instance.eventsMan.currentTrackID = trackID;

            // PVP matches always take the full game-scene load, with the track id stored for the
            // events manager.
            LoadGameLevel(false);
        }
    }
}
