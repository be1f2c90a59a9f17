/*
 * Drives the meta map scene as a scene singleton: it builds the map, returns to it after a race,
 * and plays the reward sequence after a win. Setup runs as a chain of coroutines. MapSceneSetupCR
 * performs its stages in a fixed order and yields a frame after each one, advancing the loader
 * percentage each time. It then hands off to BatchTiles, which statically batches sectors a few
 * per frame and finally opens the UI, hides the loader and clears inLoading. Most game-wide state
 * is reached through SpeedwayGameManager.Instance, and the scene components are wired in through
 * the public fields. A set of dev-button methods resets, unlocks or grants data directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaMapManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance that reaches Awake; later instances leave it untouched.
    /// </summary>
    static MetaMapManager s_instance;

    public static MetaMapManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    // ------------------------------------ { private properties }--------------------------------------------
    public SectorHandler sectorHandler { get; private set; }

    // ------------------------------------ { Public variables }--------------------------------------------
    public MetaTileBuilder metaTileBuilder = null;
    /// <summary>
    /// Scene components assigned in the inspector; setup and return paths call into each of them
    /// without null checks.
    /// </summary>
    public GrabTilePieceManager grabTileMan = null;
    public GrabTileInventory tileInventory = null;
    public IdleEarnManager idleMan = null;
    public PlayerTileGrabber playerClicker = null;
    public BaseClickHandler baseClickHandler = null;
    public MetaMapCameraController metaCam = null;
    public MetaRewardsUIHandler metaRewardsUI = null;
    public MetaMapUIManager mapUIMan = null;
    public MenuGarageManager garageMan = null;
    [SerializeField]
    MapAirplane mapAirplane = null;
    /// <summary>
    /// True from Start until BatchTiles or ReturnToMap finishes, marking that the map is still
    /// being prepared.
    /// </summary>
    public bool inLoading = false;

    [Space]
    public MenuRootHandler menuRoot = null;

    // ------------------------------------ { LIFE CYCLE }--------------------------------------------

    private void Awake()
    {
        // Only the first MetaMapManager to wake registers itself, so Instance keeps pointing at
        // that object.
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void Start()
    {
        // The flag is raised before the async check, so it stays true until some later call to
        // SetupMetaMapScene completes the loading chain.
        inLoading = true;
        // During an async scene load setup is not started here; SetupMetaMapScene is public so the
        // load can be finished by calling it explicitly.
        if (!SpeedwayGameManager.Instance.sceneMan.isAsyncLoading)
        {
            SetupMetaMapScene();
        }
    }

    public void SetupMetaMapScene()
    {
        // The menu root is turned on before the coroutine starts, so it is active while the staged
        // setup runs over the next frames.
        menuRoot.TurnOn();
        StartCoroutine(MapSceneSetupCR());
    }

    IEnumerator MapSceneSetupCR()
    {
        // Each stage below ends with UpdateLoadPercent and a one-frame yield, which spreads the
        // heavy work across frames and lets the loader redraw.
        garageMan.CloseMenuGarage();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;
        // ----------  ONBOARDING  ----------
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            // Onboarding panels are spawned before sectors and tiles exist, so the onboarding map
            // setup runs ahead of the tile map build.
            SpeedwayGameManager.Instance.onBoardingMan.SpawnOBMapPanels();
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.SetupMapOnBoarding();
        }
        // ----------------------------------
        sectorHandler = new SectorHandler(this);
        // The sector holder is created here and later filled for BatchTiles, which empties its
        // k_StaticSectorHolder stack.
        sectorHandler.GenerateSectorHolder();

        // Road tile data is loaded before BuildTileMap so that the builder has tile definitions to
        // place.
        SpeedwayGameManager.Instance.roadTileMan.LoadAllTiles();

        metaTileBuilder.BuildTileMap();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        grabTileMan.SetupGrabTiles();
        // Grab tiles are set up before the build is saved and the sectors are refreshed, so the
        // save includes them.
        metaTileBuilder.SaveBuild(true);
        sectorHandler.UpdateSectors(true);
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        metaTileBuilder.HideTileMap();
        // When this pref key exists, its stored int is read as a sprint ID. The special events are
        // then determined for that sprint's city; without the key they are determined with no
        // city.
        if (StickPlayerPrefs.HasKey("PrepSprintCompletionMapAnimation"))
        {
            var data = SpeedwayGameManager.Instance.eventsMan.GetResourceSprintID(StickPlayerPrefs.GetInt("PrepSprintCompletionMapAnimation"));
            SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents(data.CityID);
        }
        else
        {
            SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents();
        }
        // City data is refreshed after the special events are chosen, so the cities reflect the
        // current event set.
        metaTileBuilder.UpdateCityDataForEvents();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        idleMan.SetupIdleEarnManager();
        metaCam.SetupMetaCamera();
        tileInventory.LoadInventory();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        metaRewardsUI.SetMetaRewardsUI();
        // Edit mode is left once the rewards UI is set, so the map opens in its normal interaction
        // state.
        grabTileMan.ExitEditMode();

        mapUIMan.achievementPanel.SetupAchievementUI();
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        yield return null;

        // Starting batching as a separate coroutine lets this setup coroutine end while batching
        // continues across frames.
        StartCoroutine(BatchTiles());
    }

    IEnumerator BatchTiles()
    {
        // Unused assets are unloaded and awaited before any batching begins.
        yield return Resources.UnloadUnusedAssets();

        // Sectors are popped from the stack and combined at most five per frame. For example, 12
        // sectors are combined as 5, 5 and then 2 over three frames.
        while (sectorHandler.k_StaticSectorHolder.Count > 0)
        {
            SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
            int counter = 5;
            // With fewer than five sectors left, the count is capped so that Pop is not called on
            // an empty stack.
            if (sectorHandler.k_StaticSectorHolder.Count < 5)
            {
                counter = sectorHandler.k_StaticSectorHolder.Count;
            }

            while (counter > 0)
            {
                GameObject target = sectorHandler.k_StaticSectorHolder.Pop();

                // Children marked ExcludeFromStaticBatching are detached first, so that Combine
                // does not merge them into the static batch.
                ExcludeFromStaticBatching[] excludedObjects = target.GetComponentsInChildren<ExcludeFromStaticBatching>();

                // Each excluded object's original parent is recorded so it can be restored after
                // combining.
                var parents = new Dictionary<ExcludeFromStaticBatching, Transform>();

                foreach (var excludeBatch in excludedObjects)
                {
                    parents.Add(excludeBatch, excludeBatch.transform.parent);
                    excludeBatch.transform.parent = null;
                }

                // Combine works on the target's remaining children; the excluded objects have
                // already been moved out of its hierarchy.
                StaticBatchingUtility.Combine(target);
                
                // Restores each excluded object to its recorded parent, putting the hierarchy back
                // as it was apart from the batching.
                foreach (var excludedBatchPair in parents)
                {
                    excludedBatchPair.Key.transform.parent = excludedBatchPair.Value;
                }

                counter--;

            }
            yield return null;
        }

        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.UpdateLoadPercent();
        // During onboarding the onboarding step takes over; otherwise the main UI opens after its
        // delay and the pending rewards are shown.
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.DoOnBoardingStepStuff(true);
        }
        else
        {
            mapUIMan.StartCoroutine(mapUIMan.OpenDelay());
            metaRewardsUI.ShowRewardsUI();
        }
        // The loader is hidden and inLoading cleared only after every sector has been batched.
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.HideLoader();
        inLoading = false;
    }

    // ------------------------------------ { RETURN TO MAP}--------------------------------------------

    public void ReturnToMap()
    {
        // Inventory is reloaded on each return, so tiles gained while away appear in it.
        menuRoot.TurnOn();
        tileInventory.LoadInventory();

        // Early onboarding, before the fifth map appearance, takes priority over race results and
        // discards the passed event data.
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm < OnBoardingProgress.Fifth_Map_Appearance)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.DoOnBoardingStepStuff(true);
            SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
        }
        else if (SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Game)
        {
            // A sprint result of 1 is passed on as a win; any other value is treated as a loss.
            if (SpeedwayGameManager.Instance.eventsMan.currentActiveSprintResult == 1)
            {
                ReturnFromGameScene(SpeedwayGameManager.Instance.eventsMan.activeSprintData.CityID, true);
            }
            else
            {
                ReturnFromGameScene(SpeedwayGameManager.Instance.eventsMan.activeSprintData.CityID , false);
            }
            
        }
        else
        {
            // Returning from anything other than a game goes through the plain path: special
            // events are redetermined for no particular city and the UI opens normally.
            SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents();
            metaTileBuilder.UpdateCityDataForEvents();

            mapUIMan.StartCoroutine(mapUIMan.OpenDelay());
            metaRewardsUI.ShowRewardsUI();
        }

        // The loader is hidden and loading cleared at once here, because the map is already built
        // and no batching runs.
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.HideLoader();
        inLoading = false;
    }

    public void ReturnFromGameScene(string cityID, bool didWin)
    {
        // If the city ID matches no city, the map falls back to the normal UI opening and still
        // refreshes events for that ID.
        CityBaseTileHandler cityRef = metaTileBuilder.GetCityWithID(cityID);
        if (cityRef != null)
        {
            if (didWin)
            {
                // On a win, the main menu is opened and the city panel closed instantly before the
                // victory coroutine plays the reward sequence.
                mapUIMan.OpenMainMenu(false, false, true);
                mapUIMan.cityUIPanel.InstantlyCloseCityUI();
                AnimateRaceVictory(cityRef, SpeedwayGameManager.Instance.eventsMan.activeSprintData);
            }
            else
            {
                // On a loss, the base is reactivated and events, city data and passed event data
                // are refreshed at once, with no animation.
                baseClickHandler.ReactivateBase(cityRef, false);
                SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents(cityID);
                metaTileBuilder.UpdateCityDataForEvents();
                SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
            }
        }
        else 
        {
            mapUIMan.StartCoroutine(mapUIMan.OpenDelay());
            metaRewardsUI.ShowRewardsUI();
            metaCam.SetupMetaCamera();

            SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents(cityID);
            metaTileBuilder.UpdateCityDataForEvents();
            SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
        }
    }

    // ------------------------------------ { Dev Button }--------------------------------------------

    public void ResetDataAndGame()
    {
        // Passes this component as the coroutine host for the static overload.
        ResetDataAndGame(this);
    }

    /// <summary>
    /// Static so that a caller without a MetaMapManager can supply any MonoBehaviour to run the
    /// reset coroutine.
    /// </summary>
    public static void ResetDataAndGame(MonoBehaviour surrogateMonoBehaviour)
    {
        SpeedwayGameManager.Instance.settingsMan.LaunchSettings();
        surrogateMonoBehaviour.StartCoroutine(SpeedwayGameManager.Instance.DoLighterReset());
    }

    public void ResetGameSaveDataOnly()
    {
        // Track data is reset before the events manager is set up again, and then the main menu is
        // reopened.
        SpeedwayGameManager.Instance.progressMan.ResetAllTrackData();
        SpeedwayGameManager.Instance.eventsMan.SetupEventsManager();
        SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
    }

    public void UnlockAllSkins()
    {
        // Grants every skin listed in the display data by its skin ID.
        for (int x = 0; x < SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Count; x++)
        {
            SpeedwayGameManager.Instance.sprintPlayerProfile.ReceiveNewVehicleSkin(SpeedwayGameManager.Instance.rewardsMan.skinDisplayData[x].itemRef.skinID);
        }
    }

    /// <summary>
    /// Despite its name, this grants nuts equal to the current gacha reward's Gacha value and shows
    /// them through the currency reward UI.
    /// </summary>
    public void GainXPForLevel()
    {
        mapUIMan.constantPanel.EnableUIScreen();

        int nutsGained = SpeedwayGameManager.Instance.rewardsMan.currentGachaReward.Gacha;
        SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Nuts, nutsGained, string.Empty, string.Empty);
        metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Nuts, nutsGained, new Vector2(498f, 1024f), false);
    }

    public void UnlockEverythingDevButton()
    {
        // Marks every city spawn as connected to the main base, then saves the build so the change
        // persists.
        for (int x = 0; x < metaTileBuilder.allCitySpawns.Length; x++)
        {
            metaTileBuilder.allCitySpawns[x].isConnectedToMainBase = true;
        }
        metaTileBuilder.SaveBuild(true);
    }

    public void ResetDayButton()
    {
        SpeedwayGameManager.Instance.TickOverDay();
    }

    void Update()
    {
        // ONLY A TEST
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.P))
        {
            // In debug builds, pressing P plays the victory sequence for a fixed city using its
            // rookie sprint data.
            CityBaseTileHandler cityRef = metaTileBuilder.GetCityWithID("c_sc_1");
            AnimateRaceVictory(cityRef, cityRef.rookieSprint);
        }
    }

    private void AnimateRaceVictory(CityBaseTileHandler cityRef, ResourceSprintData sprintData)
    {
        StartCoroutine(RaceVictoryAnimationCR(cityRef, sprintData));
    }

    IEnumerator RaceVictoryAnimationCR(CityBaseTileHandler cityRef, ResourceSprintData sprintData)
    {
        // The button blocker is shown for the sequence; EndMainMenuRewards runs at the end.
        metaRewardsUI.buttonBlocker.gameObject.SetActive(true);

        // FRESH BOX
        for (int x = 0; x < SpeedwayGameManager.Instance.rewardsMan.boxSlots.Length; x++)
        {
            // Only the first slot flagged as newest gets the fresh-box update. Its flag is cleared
            // after a one-second wait, and the loop then breaks.
            if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[x].newestBox)
            {
                mapUIMan.mainMenuPanel.boxSlotUI.DoFreshBoxUpdate();
                yield return new WaitForSeconds(1);
                SpeedwayGameManager.Instance.rewardsMan.boxSlots[x].newestBox = false;
                break;
            }
        }
        // DO ANIM
        if (!sprintData.IsSpecialEvent)
        {
            // Special-event sprints skip the city victory effect and its half-second wait.
            cityRef.AnimateVictoryAtCity(sprintData.Level); // do effect
            yield return new WaitForSeconds(0.5f);
        }

        yield return null;
        cityRef.GetEventData();

        // SHOW SOFT
        yield return new WaitForSeconds(0.15f);
        // Each reward below is shown only when present, followed by a half-second pause, so
        // rewards appear one after another.
        if (!string.IsNullOrEmpty(sprintData.SoftRewardArray))
        {
            metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Soft_Currency, SpeedwayGameManager.Instance.sprintPlayerProfile.GetSoftRewardForArrayID(sprintData.SoftRewardArray), new Vector2(498f, 1024f), true);
            yield return new WaitForSeconds(0.5f);
        }

        // SHOW HARD
        if (sprintData.GetHardRewardAmount() > 0)
        {
            metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Hard_Currency, sprintData.GetHardRewardAmount(), new Vector2(498f, 1024f), true);
            yield return new WaitForSeconds(0.5f);
        }

        // SHOW NUTS
        if (!string.IsNullOrEmpty(sprintData.NutsArray))
        {
            // The nuts amount comes from the sprint's array ID and is doubled during double
            // rewards, so 40 becomes 80. A zero result shows nothing.
            int nutsAmount = SpeedwayGameManager.Instance.sprintPlayerProfile.GetNutsRewardForArrayID(sprintData.NutsArray);
            if (SpeedwayGameManager.Instance.eventsMan.doDoubleRewards)
            {
                nutsAmount *= 2;
            }

            if (nutsAmount > 0)
            {
                metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Nuts, nutsAmount, new Vector2(498f, 1024f), true);
                yield return new WaitForSeconds(0.5f);
            }
        }

        // SHOW XP
        if (sprintData.XPReward > 0)
        {
            metaRewardsUI.ShowRewardsUIForCurrency(RewardType.ExperiencePoints, sprintData.XPReward, new Vector2(498f, 1024f), true);
            yield return new WaitForSeconds(0.5f);
        }

        // GRAB A TILE
        if (sprintData.TileReward != string.Empty)
        {
            // The tile reward ID is resolved into a grab tile piece before it is handed to the
            // rewards UI.
            metaRewardsUI.RewardTile(SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(sprintData.TileReward));
            yield return new WaitForSeconds(0.5f);
        }

        // OTHER REWARDS
        if (SpeedwayGameManager.Instance.rewardsMan.HasShard)
        {
            // The skin shard odds are found through a pref key built from the race format plus
            // "SkinShardOdds". They name the skin whose display data is shown.
            ResourceSkinOddsData skinOdds = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(StickPlayerPrefs.GetString(sprintData.RaceFormat + "SkinShardOdds"));
            SkinPartDisplayData skinData = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == skinOdds.SkinID);

            int amount = 0;
            // An owned skin gets an amount of 0. Otherwise the excess parts are clamped to the
            // odds amount and then converted. For example, current 12, totals 10, odds 5 and rate
            // 3 give clamp(2, 0, 5) = 2, and 2 × 3 = 6. Current 8 gives −2, which clamps to 0.
            if (!SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Contains(skinData.skinData.SkinID))
            {
                amount = Mathf.Clamp(skinData.currentNumber - skinData.skinData.PartTotals, 0, skinOdds.Amount);
                amount *= skinData.skinData.ConversionRate;
            }

            metaRewardsUI.RewardSkinPart(skinData, amount);
            yield return new WaitForSeconds(0.5f);
        }

        // ADD BASE SPRINTS
        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents(sprintData.CityID);

        // UPDATE CITY DATA
        metaTileBuilder.UpdateCityDataForEvents();

        // RESET EVENT STUFF
        SpeedwayGameManager.Instance.eventsMan.ClearPassedData();

        // CLOSE REWARDS
        yield return new WaitForSeconds(1);
        // After a final one-second wait the rewards UI is closed and the helper for the map screen
        // is checked.
        metaRewardsUI.EndMainMenuRewards();
        mapUIMan.helperPanel.CheckHelperForActivatedScreen("map");
    }

}
