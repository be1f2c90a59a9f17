using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The map world: the map scene, its cities and roads, taps on the map, the city and base panels, the
/// camera, the main menu and its panels.</summary>
public class MapTests
{
    // ------------------------------------ { helpers }--------------------------------------------

    /// <summary>A fresh install past onboarding, with the roads the onboarding lays (every city of the first
    /// sector joined to the main base through b_1), launched until the map's main menu is open.</summary>
    internal static MetaMapManager LaunchMap(Action presets = null)
    {
        Play.LaunchPastOnboarding(() =>
        {
            Road(-1, 6, GrabTileRoadTypes.Straight_East, GrabTileSurfaceTypes.Dirt);
            Road(0, 8, GrabTileRoadTypes.Corner_West, GrabTileSurfaceTypes.Asphalt);
            Road(4, 8, GrabTileRoadTypes.Branch_East_Right, GrabTileSurfaceTypes.Asphalt);
            Road(6, 9, GrabTileRoadTypes.Corner_North, GrabTileSurfaceTypes.Dirt);
            presets?.Invoke();
        });
        Assert.True(Play.Until(() => MetaMapManager.Instance != null && !MetaMapManager.Instance.inLoading && MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeSelf, 30f));
        return MetaMapManager.Instance;
    }

    static void Road(int x, int y, GrabTileRoadTypes road, GrabTileSurfaceTypes surface)
    {
        StickPlayerPrefs.SetInt("SprintTileLoc_Type_" + x + "_" + y, (int)road);
        StickPlayerPrefs.SetInt("SprintTileLoc_Surf_" + x + "_" + y, (int)surface);
    }

    static CityBaseTileHandler City(string id) { return MetaMapManager.Instance.metaTileBuilder.GetCityWithID(id); }

    /// <summary>The player's finger on a place of the map: a tap at its screen point, then the camera's move.</summary>
    internal static void TapOnMap(Vector3 world)
    {
        Vector3 screen = MetaMapManager.Instance.metaCam.cam.WorldToScreenPoint(world);
        Host.Execute("tap " + (int)screen.x + " " + (int)screen.y);
        EngineLoop.RunFor(1f);
    }

    static void Click(string path) { Host.Execute("click " + path); }

    static bool Shown(string path) { return HostDevice.AllObjects().Any(go => HostDevice.PathOf(go) == path && go.activeInHierarchy); }

    // ------------------------------------ { jobs }--------------------------------------------

    [Fact]
    public void MapSceneBuildsTheCitiesFromTheDataAndOpensTheMainMenu()
    {
        MetaMapManager map = LaunchMap();

        Assert.Equal(new[] { "c_sc_1", "b_1", "c_st_13", "c_sr_3", "c_sc_10", "b_2" }, map.metaTileBuilder.allCitySpawns.Select(c => c.cityBaseID));
        Assert.Equal(new Vector3(-1f, 0f, 9f), City("c_st_13").transform.position);
        Assert.Equal("Burley", City("c_st_13").cityBaseNameActiveText.text);
        Assert.True(map.menuRoot.gameObject.activeSelf);
        Assert.False(SpeedwayGameManager.Instance.sceneMan.loadSceneScript.gameObject.activeSelf);
        Assert.Equal(map.metaCam.MinZoomFOV, map.metaCam.cam.fieldOfView);
        Assert.True(map.mapUIMan.constantPanel.gameObject.activeSelf);
        Assert.Empty(map.sectorHandler.k_StaticSectorHolder);
    }

    [Fact]
    public void CityShowsItsTierTrophiesAndStadiumAndAnUnjoinedBaseIsGrey()
    {
        LaunchMap(() =>
        {
            StickPlayerPrefs.SetInt("SprintUnlocked_127", 1);
            StickPlayerPrefs.SetInt("BestSprintPlacing_127", 1);
            StickPlayerPrefs.SetInt("SprintUnlocked_128", 1);
        });
        CityBaseTileHandler burley = City("c_st_13"), bobbyLake = City("c_sc_10"), base2 = City("b_2");

        Assert.Equal(128, burley.currentSprint.SprintID);
        Assert.True(burley.rookieDisplayObj.activeSelf);
        Assert.False(burley.proDisplayObj.activeSelf);
        Assert.True(burley.cityBaseActiveObj.activeSelf);
        Assert.Contains(HostDevice.AllObjects(), go => go.name == "sprintTruckStadium" && go.activeSelf && go.transform.parent == burley.transform);
        Assert.True(bobbyLake.rookieSprint.IsUnlocked);
        Assert.Equal(28, bobbyLake.currentSprint.SprintID);
        Assert.True(base2.cityBaseInactiveObj.activeSelf);
        Assert.True(base2.baseMapObj_grey.activeSelf);
        Assert.False(base2.baseMapObj.activeSelf);
    }

    [Fact]
    public void CitiesJoinTheMainBaseThroughAnyChainOfRoadsAndBases()
    {
        MetaMapManager map = LaunchMap();

        Assert.Equal(new[] { "c_sc_1", "b_1", "c_st_13", "c_sr_3", "c_sc_10" }, map.metaTileBuilder.allCitySpawns.Where(c => c.isConnectedToMainBase).Select(c => c.cityBaseID));
        Assert.Contains(City("c_sc_10").cityBaseConnections, c => c.connectedBase == City("c_sr_3"));
        Assert.DoesNotContain(City("c_sc_10").cityBaseConnections, c => c.connectedBase == City("c_sc_1"));
        Assert.False(City("b_2").isConnectedToMainBase);
    }

    [Fact]
    public void ARoadSplitAtABranchKeepsTheBasesTheRoadSoFarReached()
    {
        LaunchMap();
        CityBaseConnection road = City("c_sc_10").cityBaseConnections.First(c => c.connectedBase == City("c_sr_3"));
        road.lastConnectedBase = City("b_1");
        road.connectionToMain = true;

        CityBaseConnection split = road.Clone();

        Assert.Same(City("c_sr_3"), split.connectedBase);
        Assert.Same(City("b_1"), split.lastConnectedBase);
        Assert.True(split.connectionToMain);
        Assert.Equal(road.connectedChain.Select(t => t.thisTile), split.connectedChain.Select(t => t.thisTile));
    }

    [Fact]
    public void WithoutTheRoadPastTheMainBaseNoCityIsJoined()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.DeleteKey("SprintTileLoc_Type_-1_6"));

        Assert.Equal(new[] { "c_sc_1" }, map.metaTileBuilder.allCitySpawns.Where(c => c.isConnectedToMainBase).Select(c => c.cityBaseID));
        Assert.False(City("c_st_13").rookieSprint.IsUnlocked);
        Assert.True(City("c_st_13").cityBaseInactiveObj.activeSelf);
    }

    [Fact]
    public void LayingTheLastRoadToACityJoinsItAndRewardsItsFirstLink()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.DeleteKey("SprintTileLoc_Type_6_9"));
        CityBaseTileHandler bobbyLake = City("c_sc_10");
        Assert.False(bobbyLake.isConnectedToMainBase);
        Assert.False(bobbyLake.rookieSprint.IsUnlocked);

        // In edit mode, a corner road put down beside Bobby Lake, as the tile grabber puts a dropped tile down.
        Click("editModeButton");
        GrabTilePieceItem item = map.grabTileMan.GetTilePieceItemOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_North);
        GrabbableTile tile = UnityEngine.Object.Instantiate(item.associatedObj, map.grabTileMan.transform).GetComponent<GrabbableTile>();
        tile.gameObject.SetActive(true);
        tile.grabTileMan = map.grabTileMan;
        tile.tileBuilder = map.metaTileBuilder;
        tile.ptGrabber = map.playerClicker;
        tile.thisSurfaceType = GrabTileSurfaceTypes.Dirt;
        tile.thisTileType = GrabTileRoadTypes.Corner_North;
        tile.currentXPos = 6;
        tile.currentYPos = 9;
        map.grabTileMan.allPlacedTiles.Add(tile);
        map.metaTileBuilder.CheckAllConnectionsToMain();
        EngineLoop.RunFor(2f);

        Assert.True(bobbyLake.isConnectedToMainBase);
        Assert.True(bobbyLake.rookieSprint.IsUnlocked);
        Assert.Equal(bobbyLake.CityData.XPReward, SpeedwayGameManager.Instance.sprintPlayerProfile.currentExperience);
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents, e => e.Key == "City_Unlocked" && e.Value.Any(p => p.Value == "c_sc_10"));
        Assert.Equal((int)GrabTileRoadTypes.Corner_North, StickPlayerPrefs.GetInt("SprintTileLoc_Type_6_9"));
        Assert.True(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);
        Assert.False(map.metaCam.inEditMode);
    }

    [Fact]
    public void DeveloperButtonsGiveNutsSkinsAndEveryCity()
    {
        MetaMapManager map = LaunchMap();
        RewardManager rewards = SpeedwayGameManager.Instance.rewardsMan;

        Click("unlockAllSkinsButton");
        Assert.Equal(rewards.skinDisplayData.Count, SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Count);

        Click("unlockEverythingButton");
        Assert.True(City("b_2").isConnectedToMainBase);
        Assert.True(City("b_2").wasConnectedToMainBase);

        Click("gainXPButton");
        EngineLoop.RunFor(3f);
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
        Assert.Equal(0, rewards.xpBoxCount);
    }

    [Fact]
    public void TappingAJoinedCityOpensItsPanelAndTheRaceButtonStartsItsRace()
    {
        MetaMapManager map = LaunchMap();
        CityBaseTileHandler burley = City("c_st_13");

        TapOnMap(burley.transform.position);

        Assert.True(map.mapUIMan.cityUIPanel.gameObject.activeSelf);
        Assert.Equal("Burley", map.mapUIMan.cityUIPanel.cityBaseNameActivatedText.text);
        Assert.Equal(burley.cameraHoldPos.position, map.metaCam.transform.position);
        Assert.False(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);

        Click("MenuRoot/MapUI/cityUIPanel/playPanel/raceButton");

        Assert.True(Play.Until(() => SprintGameplayManager.Instance != null, 20f));
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(burley.currentSprint.SprintID, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
        Assert.True(StickPlayerPrefs.HasKey("CityLastPlayedTimestamp_c_st_13"));
    }

    /// <summary>The base b_1's earners, each holding the amount given (left for a long time when it is the cap).</summary>
    static void BaseEarnings(params float[] amounts)
    {
        string[] cities = { "c_sc_1", "c_st_13", "c_sr_3", "c_sc_10" };
        for (int i = 0; i < amounts.Length; i++)
        {
            StickPlayerPrefs.SetFloat("CurrentIdleEarn_" + cities[i] + "_b_1", amounts[i]);
            StickPlayerPrefs.SetDate("IdleStartTimer_" + cities[i] + "_b_1", DateTime.Now);
            StickPlayerPrefs.SetDate("LastEarnTimer_" + cities[i] + "_b_1", DateTime.Now);
        }
    }

    static SingleBaseUIObject OpenBase(MetaMapManager map)
    {
        TapOnMap(City("b_1").transform.position);
        Assert.True(map.mapUIMan.cityUIPanel.baseActivatedObj.activeSelf);
        return map.mapUIMan.cityUIPanel.BaseUIOBJ.Single();
    }

    [Fact]
    public void TappingABaseOpensItsPageWithADockPerJoinedCity()
    {
        MetaMapManager map = LaunchMap(() => BaseEarnings(10f, 20f, 0f, 0f));

        SingleBaseUIObject page = OpenBase(map);

        Assert.False(map.mapUIMan.cityUIPanel.cityActivatedObj.activeSelf);
        Assert.Equal("Shortlands Base", page.baseNameText.text);
        Assert.Equal(new[] { BaseStates.ConnectedCanUpgrade, BaseStates.ConnectedCanUpgrade, BaseStates.ConnectedCanUpgrade, BaseStates.ConnectedCanUpgrade, BaseStates.LockedCanUpgrade, BaseStates.LockedCantUpgrade },
            page.baseConUIElements.Select(d => d.CurrentState));
        Assert.Equal(new[] { "Shortlands", "Burley", "Wolf Point", "Bobby Lake" }, page.baseConUIElements.Take(4).Select(d => d.connectedCityNameText.text));
        int earned = City("b_1").allIdleEarners.Sum(e => (int)e.currentEarnedAmount);
        Assert.InRange(earned, 30, 40);
        Assert.Equal(earned + "/500", map.mapUIMan.cityUIPanel.totalEarnCollectText.text);
        Assert.True(map.mapUIMan.cityUIPanel.collectButton.interactable);
    }

    [Fact]
    public void TappingAFullBaseCollectsEveryBaseAtOnce()
    {
        MetaMapManager map = LaunchMap(() => BaseEarnings(50f, 100f, 150f, 200f));

        TapOnMap(City("b_1").transform.position);
        EngineLoop.RunFor(3f);

        Assert.False(map.mapUIMan.cityUIPanel.gameObject.activeSelf);
        Assert.All(City("b_1").allIdleEarners, e => Assert.True(e.currentEarnedAmount < 5f));
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CollectButtonEmptiesTheBasesIntoNuts(bool secondBaseJoined)
    {
        MetaMapManager map = LaunchMap(() => BaseEarnings(3f, 4f, 0f, 0f));
        if (secondBaseJoined) Click("unlockEverythingButton");
        TapOnMap(City("b_1").transform.position);
        Assert.Equal(secondBaseJoined ? 2 : 1, map.mapUIMan.cityUIPanel.BaseUIOBJ.Count);

        Click("collectButton");
        EngineLoop.RunFor(5f);

        Assert.InRange(SpeedwayGameManager.Instance.rewardsMan.currentXPVal, 7, 9);
        Assert.All(City("b_1").allIdleEarners, e => Assert.True(e.currentEarnedAmount < 5f));
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents, e => e.Key == "Bases_Collected");
        Assert.True(map.mapUIMan.cityUIPanel.backButtons[0].activeSelf);
    }

    [Fact]
    public void UpgradingADockSpendsItsCostAndRaisesItsCap()
    {
        MetaMapManager map = LaunchMap();
        SingleBaseUIObject page = OpenBase(map);
        BaseConnectionUIElement dock = page.baseConUIElements[0];

        Assert.False(page.upgradeButton.gameObject.activeInHierarchy);
        HostDevice.Click(dock.m_upgradeButton.gameObject);
        Assert.True(page.upgradePanel.activeSelf);
        HostDevice.Click(page.upgradeButton.gameObject);
        EngineLoop.RunFor(2f);

        Assert.Equal(300, SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal);
        Assert.Equal(2, StickPlayerPrefs.GetInt("b_1_dock_unlocks_1"));
        Assert.Equal(100f, City("b_1").allIdleEarners[0].earningCap);
        Assert.Equal("2", dock.dockLevelText.text);
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents, e => e.Key == "Base_Dock_Upgraded");
    }

    [Fact]
    public void ADockFlippedToItsBackFlipsToItsFrontAgain()
    {
        MetaMapManager map = LaunchMap();
        BaseConnectionUIElement dock = OpenBase(map).baseConUIElements[0];
        EngineLoop.RunFor(3f);

        dock.FlipPanel();
        EngineLoop.RunFor(dock.flipToBackAni.animationTimer + 0.5f);
        Assert.True(dock.backSideObj_WUpgrades.activeSelf);
        Assert.False(dock.connectWUpgrades.activeSelf);

        Assert.False(dock.flipToFrontAni.nowAnimate);
        dock.FlipPanel();
        Assert.True(dock.flipToFrontAni.nowAnimate);
        EngineLoop.RunFor(dock.flipToFrontAni.animationTimer + 0.5f);
        Assert.True(dock.connectWUpgrades.activeSelf);
        Assert.False(dock.backSideObj_WUpgrades.activeSelf);
    }

    [Fact]
    public void UnlockingTheFifthDockSpendsItsPriceAndSavesIt()
    {
        MetaMapManager map = LaunchMap();
        SingleBaseUIObject page = OpenBase(map);

        Click("MenuRoot/MapUI/cityUIPanel/baseActivatedObj/scrollSnapRectSetup/Container/baseUIObjPrefab(Clone)/baseObjectsParent/baseElementPrefab(Clone)[4]/lockedCanUnlock/m_unlockButton");
        Assert.Equal("<sprite=0>500", ((TMPro.TextMeshProUGUI)typeof(SingleBaseUIObject).GetField("_unlockCostText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page)).text);
        Click("unlockButton");
        EngineLoop.RunFor(2f);

        Assert.Equal(0, SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal);
        Assert.Equal(1, StickPlayerPrefs.GetInt("b_1_dock_unlocks_5"));
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents, e => e.Key == "Base_Dock_Added");
    }

    [Fact]
    public void AMaxedDockShowsNoUpgradeButtonAndALockedOneNoUnlockItCannotTake()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.SetInt("b_1_dock_unlocks_1", 3));
        SingleBaseUIObject page = OpenBase(map);

        Assert.Equal(BaseStates.ConnectedMaxUpgrades, page.baseConUIElements[0].CurrentState);
        Assert.False(page.baseConUIElements[0].m_upgradeButton.gameObject.activeInHierarchy);
        Assert.Equal(BaseStates.LockedCantUpgrade, page.baseConUIElements[5].CurrentState);
        Assert.False(page.baseConUIElements[5].m_unlockButton.gameObject.activeInHierarchy);
        Assert.True(page.baseConUIElements[4].m_unlockButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ADockThePlayerCannotAffordOffersTheStore()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.SetInt("SoftCurrencyVal", 100));
        SingleBaseUIObject page = OpenBase(map);

        HostDevice.Click(page.baseConUIElements[4].m_unlockButton.gameObject);
        Assert.True(map.metaRewardsUI.gotoStorePanel.activeSelf);
        Assert.False(((RectTransform)typeof(SingleBaseUIObject).GetField("_unlockPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page)).gameObject.activeSelf);

        Click("gotoStoreButton");
        Assert.True(map.mapUIMan.storePageV2Panel.gameObject.activeSelf);
        Assert.Equal(0, StickPlayerPrefs.GetInt("b_1_dock_unlocks_5"));
    }

    [Fact]
    public void WatchingAVideoFillsTheOpenBase()
    {
        MetaMapManager map = LaunchMap();
        OpenBase(map);

        float[] before = City("b_1").allIdleEarners.Select(e => e.currentEarnedAmount).ToArray();
        Click("watchVideoButton");

        Assert.Equal(before.Select(b => b + map.idleMan.flatEarningAmount), City("b_1").allIdleEarners.Select(e => e.currentEarnedAmount));
        Assert.True(StickPlayerPrefs.HasKey("LastRVidWatchTime_auto_fill_base"));
    }

    [Fact]
    public void CityPanelShowsTheOpponentAndUpToThreePrizesInARow()
    {
        MetaMapManager map = LaunchMap();
        CityInfoUI panel = map.mapUIMan.cityUIPanel;

        TapOnMap(City("c_sr_3").transform.position);

        Assert.Equal("Wolf Point", panel.cityBaseNameActivatedText.text);
        Assert.Equal("Sprint Racer", panel.currentSprintVehicleText.text);
        Assert.True(panel.rookiePanel.activeSelf);
        Assert.False(panel.proPanel.activeSelf);
        Assert.Equal("Ruby", panel.rookieDriverUI.driverFirstNameText.text);
        Assert.True(panel.playPanel.activeSelf);
        Assert.True(panel.boxPrizeObj.activeSelf);
        Assert.Equal("50", panel.softCurrencyText.text);
        Assert.True(panel.nutsPrizeObj.activeSelf);
        Assert.False(panel.xpPrizeObj.activeSelf);
        Assert.True(panel.triplePrizePlusObj.activeSelf);
        Assert.Equal(new Vector2(220f, 0f), panel.nutsPrizeObj.GetComponent<RectTransform>().anchoredPosition);

        Host.Execute("key Escape");
        EngineLoop.RunFor(1f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ACityWonAtEveryTierShowsThePersonalBestAndWhenItWasSet()
    {
        MetaMapManager map = LaunchMap(() =>
        {
            foreach (int sprint in new[] { 127, 128, 129 })
            {
                StickPlayerPrefs.SetInt("SprintUnlocked_" + sprint, 1);
                StickPlayerPrefs.SetInt("BestSprintPlacing_" + sprint, 1);
            }
            StickPlayerPrefs.SetFloat("PersonalBest_2", 17.35f);
            StickPlayerPrefs.SetString("PersonalBestEarnDateTime_2", DateTime.Now.AddDays(-3).AddHours(-1).ToBinary().ToString());
        });
        CityInfoUI panel = map.mapUIMan.cityUIPanel;

        TapOnMap(City("c_st_13").transform.position);

        Assert.True(panel.pbRacePanel.activeSelf);
        Assert.False(panel.oppPanel.activeSelf);
        Assert.Equal(SpeedwayTime.FloatToTimeString(17.35f), panel.trackPBTimeText.text);
        Assert.Equal("3 DAYS AGO", panel.trackPBEarnDateTimeText.text);
        Assert.True(panel.champStar.activeSelf);
        Assert.False(panel.playPanel.activeSelf);
        Assert.True(City("c_st_13").champDisplayObj.activeSelf);
        Assert.True(Shown("MenuRoot/MapUI/cityUIPanel/_leaderboardbutton"));
    }

    /// <summary>Rookie races won at three cities (what the revenge race event asks), Burley won at every tier, and
    /// Burley's revenge race chosen, opening in twenty minutes.</summary>
    static void RevengeRaceWaitingAtBurley()
    {
        foreach (int sprint in new[] { 1, 127, 128, 129, 52 })
        {
            StickPlayerPrefs.SetInt("SprintUnlocked_" + sprint, 1);
            StickPlayerPrefs.SetInt("BestSprintPlacing_" + sprint, 1);
        }
        StickPlayerPrefs.SetString("ActiveSpecialEvent_se3", "se_rr_1");
        StickPlayerPrefs.SetString("LastIDs_se3_0", "se_rr_0");
        StickPlayerPrefs.SetDate("se3AvailableTime", DateTime.Now.AddMinutes(20));
    }

    [Fact]
    public void AWaitingSpecialEventSpedUpByAVideoOpensAndItsRaceStarts()
    {
        MetaMapManager map = LaunchMap(RevengeRaceWaitingAtBurley);
        CityBaseTileHandler burley = City("c_st_13");
        CityInfoUI panel = map.mapUIMan.cityUIPanel;
        SpecialEventCategoryBase revenge = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race);
        Assert.Equal(SpecialEventStatus.Waiting, revenge.CurrentStatus);
        Assert.True(burley.activeSpecialEventObj_RR.activeInHierarchy);
        CityBaseTileHandler b1 = City("b_1");
        Assert.DoesNotContain(new[] { b1.activeSpecialEventObj_H2H, b1.activeSpecialEventObj_SC, b1.activeSpecialEventObj_RR, b1.activeSpecialEventObj_CT }, m => m.activeInHierarchy);

        // a city with no event shows its current tier's panel only, with that tier's opponent
        CityBaseTileHandler shortlands = City("c_sc_1");
        TapOnMap(shortlands.transform.position);
        Assert.Equal(new[] { true, false, false }, new[] { panel.rookiePanel, panel.proPanel, panel.champPanel }.Select(tier => tier.activeInHierarchy));
        Assert.Equal(shortlands.rookieSprint.OpponentDriver.DriverFirstName, panel.rookieDriverUI.driverFirstNameText.text);
        Click("MenuRoot/MapUI/cityUIPanel/backButton");
        EngineLoop.RunFor(1f);

        TapOnMap(burley.transform.position);
        Assert.False(panel.specialEventUIObj.activeSelf);
        Assert.False(panel.rrObj.activeInHierarchy);
        Assert.True(panel.sePendingPanel_pb_video.activeInHierarchy);
        Assert.True(panel.sePendingIcon_se3_pb_video.activeSelf);
        Assert.False(panel.sePendingIcon_se3_opp.activeInHierarchy);
        Assert.StartsWith("00:19:", panel.seWaitingTimeText_pb_video.text);
        Assert.True(map.mapUIMan.helperPanel.gameObject.activeSelf);
        Assert.Equal("A special event is on!", map.mapUIMan.helperPanel.minPanel.helperText.text);
        Assert.True(map.mapUIMan.helperPanel.rrSpeedUpObj.activeSelf);
        Assert.False(map.mapUIMan.helperPanel.h2hSpeedUpObj.activeSelf);
        Click("minPanel");
        Assert.True(map.mapUIMan.helperPanel.maxPanel.displayObj.activeSelf);
        Assert.Equal("Race it before the timer runs out.", map.mapUIMan.helperPanel.maxPanel.helperText.text);

        Click("MenuRoot/MapUI/cityUIPanel/pbRacePanel/sePendingPanel_pb_video/speedUpButton");
        EngineLoop.RunFor(2f);

        Assert.Equal(SpecialEventStatus.Unlocked, revenge.CurrentStatus);
        Assert.False(panel.sePendingPanel_pb_video.activeInHierarchy);
        Assert.True(panel.specialEventUIObj.activeSelf);
        Assert.True(panel.rrObj.activeSelf);
        Assert.True(panel.rrObj_rookie.activeSelf);
        Assert.Equal(burley.activeSpecialEvent.OpponentDriver.DriverFirstName, panel.rrDriverUI.driverFirstNameText.text);
        Assert.DoesNotContain(new[] { panel.rookiePanel, panel.proPanel, panel.champPanel }, tier => tier.activeInHierarchy);
        Assert.StartsWith("00:59:", panel.seExpiringTimerText.text);
        Assert.True(burley.specialEventUnlocked);

        Click("MenuRoot/MapUI/cityUIPanel/playPanel/raceButton");
        Assert.True(Play.Until(() => SprintGameplayManager.Instance != null, 20f));
        Assert.Equal(SprintGameMode.Special_Event, SpeedwayGameManager.Instance.sceneMan.currentGameMode);
        Assert.Equal("se_rr_1", SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID);
    }

    [Fact]
    public void TheMapCameraPansWithAFingerZoomsWithTwoAndDoubleTapZoomsToThePlace()
    {
        MetaMapManager map = LaunchMap();
        Transform camera = map.metaCam.transform;
        Vector3 start = camera.position;

        Host.Execute("drag MapCamera -300 -500");
        EngineLoop.RunFor(1f);
        Assert.True(camera.position.x > start.x && camera.position.z > start.z);
        Assert.Equal(start.y, camera.position.y);

        Host.Execute("drag MapCamera 5000 0");
        EngineLoop.RunFor(1f);
        Assert.Equal(-4f, camera.position.x, 3);

        Host.Execute("pinch 600 200");
        EngineLoop.RunFor(1f);
        Assert.Equal(map.metaCam.MinZoomFOV + 15f, map.metaCam.cam.fieldOfView);
        Assert.Equal(map.metaCam.MinZoomFOV + 15f, StickPlayerPrefs.GetFloat("CameraZoomLevel", 0f));

        Host.Execute("pinch 200 1200");
        EngineLoop.RunFor(1f);
        Assert.Equal(map.metaCam.MinZoomFOV, map.metaCam.cam.fieldOfView);

        Host.Execute("tap 540 900");
        Host.Execute("tap 540 900");
        EngineLoop.RunFor(1f);
        Assert.Equal(map.metaCam.MaxZoomFOV, map.metaCam.cam.fieldOfView);
    }

    /// <summary>The fingers on the screen for one frame (the host's pinch lifts both together).</summary>
    static void Fingers(params (Vector2 at, TouchPhase phase)[] fingers)
    {
        var touches = (System.Collections.Generic.List<Touch>)typeof(Input).GetField("s_touches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        touches.Clear();
        for (int i = 0; i < fingers.Length; i++) touches.Add(new Touch { fingerId = i, position = fingers[i].at, phase = fingers[i].phase, deltaTime = EngineLoop.FrameTime });
        EngineLoop.RunFrame();
    }

    [Fact]
    public void APinchWhoseSecondFingerLiftsFirstEndsTheZoom()
    {
        MetaMapManager map = LaunchMap();
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f), up = new Vector2(0f, 1f);

        Fingers((centre - up * 300f, TouchPhase.Began), (centre + up * 300f, TouchPhase.Began));
        for (int gap = 500; gap >= 200; gap -= 100)
            Fingers((centre - up * gap / 2f, TouchPhase.Moved), (centre + up * gap / 2f, TouchPhase.Moved));
        Fingers((centre - up * 100f, TouchPhase.Stationary), (centre + up * 100f, TouchPhase.Ended));
        Fingers((centre - up * 100f, TouchPhase.Ended));
        EngineLoop.RunFor(1f);

        Assert.Equal(map.metaCam.MinZoomFOV + 15f, map.metaCam.cam.fieldOfView);
        Assert.Equal(map.metaCam.MinZoomFOV + 15f, StickPlayerPrefs.GetFloat("CameraZoomLevel", 0f));
    }

    [Fact]
    public void AnArrowAtTheScreenEdgePointsToTheNextCityToWinAndOpensIt()
    {
        MetaMapManager map = LaunchMap(() =>
        {
            StickPlayerPrefs.SetInt("SprintUnlocked_1", 1);
            StickPlayerPrefs.SetInt("BestSprintPlacing_1", 1);
        });
        OffScreenMapIndicators indicators = map.mapUIMan.mainMenuPanel.offScreenIndicators;
        EngineLoop.RunFor(0.5f);
        Assert.False(indicators.notRacedIndicatorObj.gameObject.activeSelf);

        for (int i = 0; i < 2; i++)
        {
            Host.Execute("drag MapCamera -1000 0");
            EngineLoop.RunFor(1f);
        }
        Assert.True(indicators.notRacedIndicatorObj.gameObject.activeSelf);
        Assert.True(indicators.notRacedTrophies[0].activeSelf);
        Assert.Equal(indicators.offScreenBorderSize, indicators.notRacedIndicatorObj.anchoredPosition.x);

        Click("notRacedIndicatorObj");
        Assert.True(map.mapUIMan.cityUIPanel.gameObject.activeSelf);
        Assert.Same(City("c_st_13"), map.mapUIMan.cityUIPanel.currentCityRef);
    }

    [Fact]
    public void TheMenuButtonsSwitchPanelsAndTheBackButtonReturnsToTheMap()
    {
        MetaMapManager map = LaunchMap();
        MetaMapUIManager ui = map.mapUIMan;

        Click("storeButton");
        Assert.True(ui.storePageV2Panel.gameObject.activeSelf);
        Assert.True(ui.menuButton.activeSelf);
        Assert.False(map.metaRewardsUI.m_nutsPanel.activeSelf);
        Assert.False(ui.mainMenuPanel.offScreenIndicators.gameObject.activeSelf);

        Click("menuButton");
        Assert.False(ui.storePageV2Panel.gameObject.activeSelf);
        Assert.False(ui.menuButton.activeSelf);
        Assert.True(map.metaRewardsUI.m_nutsPanel.activeSelf);

        Click("garageButton");
        Assert.True(ui.garagePanel.gameObject.activeSelf);
        Assert.Contains(ui.garagePanel, ui.ActivePanels);
        Click("achievementsButton");
        Assert.False(ui.garagePanel.gameObject.activeSelf);
        Assert.True(ui.achievementPanel.gameObject.activeSelf);
        Click("settingsButton");
        Assert.True(ui.settingsPanel.gameObject.activeSelf);
        Assert.False(ui.constantPanel.gameObject.activeSelf);
        Click("menuButton");
        Assert.False(ui.settingsPanel.gameObject.activeSelf);
        Assert.Empty(ui.ActivePanels);

        Click("editModeButton");
        Assert.True(ui.editUIPanel.gameObject.activeSelf);
        Assert.False(ui.mainMenuPanel.gameObject.activeSelf);
        Assert.True(map.metaCam.inEditMode);
        Assert.False(map.baseClickHandler.canClickOnBase);
    }

    [Fact]
    public void TheMainMenuShowsItsBadgesAndTheRatingsPromptOnceTheLevelIsReached()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.SetInt("PlayerExperience", 250));
        MainMenuPanelUI menu = map.mapUIMan.mainMenuPanel;

        Assert.Equal(3, SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel);
        Assert.True(menu.dailyBoxNotif.activeSelf);
        Assert.True(menu.boxSlotUI.gameObject.activeSelf);
        Assert.True(menu.ratingsUI.gameObject.activeSelf);
        Assert.True(StickPlayerPrefs.GetBool("RatingsPromptShown_1"));

        var output = new System.IO.StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Click("rateButton"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL: market://details?id=com.example.sprintgame", output.ToString());
        Assert.False(menu.ratingsUI.gameObject.activeSelf);

        Click("menuButton");
        Assert.False(menu.ratingsUI.gameObject.activeSelf);
    }

    [Fact]
    public void ABoxInASlotIsUnlockedFastTrackedAndOpenedFromTheMainMenu()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.SetString("BoxSlot_BoxID_1", "box_rookie_01"));
        BoxSlotsUI slots = map.mapUIMan.mainMenuPanel.boxSlotUI;
        BoxSlotUIElement slot = slots.allBoxSlots[1];
        Assert.Equal(4, slots.allBoxSlots.Length);
        Assert.True(slot.lockedObj.activeSelf);
        Assert.Equal("00:15:00", slot.unlockTimeText.text);
        const string boxes = "MenuRoot/MapUI/mainMenuPanel/boxSlotUI/";

        Click(boxes + "slotParent/BoxSlot 1/slotButton");
        Assert.True(slots.boxPopup.gameObject.activeSelf);
        Click(boxes + "boxPopup/unlockButton");
        Assert.True(slot.unlockingObj.activeSelf);
        Assert.True(StickPlayerPrefs.HasKey("BoxSlot_OpenTime_1"));

        Click(boxes + "slotParent/BoxSlot 1/slotButton");
        Assert.False(slots.boxPopup.unlockButton.gameObject.activeSelf);
        int tokens = SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal;
        Click(boxes + "boxPopup/fastTrackButton");
        EngineLoop.RunFor(1f);

        Assert.True(SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal < tokens);
        Assert.True(slot.emptyObj.activeSelf);
        Assert.False(SpeedwayGameManager.Instance.rewardsMan.boxSlots[1].hasBox);
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ASlotWhoseUnlockTimeRunsOutShowsItsBoxReady()
    {
        DateTime unlocked = DateTime.Now.AddSeconds(3);
        MetaMapManager map = LaunchMap(() =>
        {
            StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_rookie_01");
            StickPlayerPrefs.SetDate("BoxSlot_OpenTime_0", unlocked);
        });
        BoxSlotUIElement slot = map.mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0];
        Assert.True(slot.unlockingObj.activeSelf);

        System.Threading.Thread.Sleep(unlocked - DateTime.Now + TimeSpan.FromMilliseconds(100));
        EngineLoop.RunFrames(2);

        Assert.True(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen);
        Assert.True(slot.readyObj.activeSelf);
        Assert.False(slot.unlockingObj.activeSelf);
        Assert.Equal("", slot.unlockTimeText.text);
    }

    /// <summary>Races the city's current sprint from its panel and comes back to the map with that result, as
    /// the race's end does (the race scene passes the sprint, the result is saved, the map is opened).</summary>
    static void RaceAndReturn(CityBaseTileHandler city, bool win)
    {
        TapOnMap(city.transform.position);
        Click("MenuRoot/MapUI/cityUIPanel/playPanel/raceButton");
        Assert.True(Play.Until(() => SprintGameplayManager.Instance != null && !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading, 20f));
        Assert.False(MetaMapManager.Instance.menuRoot.gameObject.activeSelf);

        EventsManager events = SpeedwayGameManager.Instance.eventsMan;
        events.SetupCurrentSprint(events.currentSprintID);
        if (win)
        {
            events.currentActiveSprintResult = 1;
            SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(events.currentSprintID, 1);
            events.SprintComplete();
            events.AddRewardsForActiveEvent();
        }
        SpeedwayGameManager.Instance.sceneMan.OpenMainMenu();
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().buildIndex == 1 && !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading, 20f));
    }

    [Fact]
    public void BackFromAWonRaceTheCityMovesUpATierAndTheRewardsFlyIn()
    {
        MetaMapManager map = LaunchMap();
        CityBaseTileHandler burley = City("c_st_13");
        int soft = SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal;

        RaceAndReturn(burley, true);

        Assert.True(map.menuRoot.gameObject.activeSelf);
        Assert.True(map.metaRewardsUI.buttonBlocker.gameObject.activeSelf);
        Assert.True(Play.Until(() => !map.metaRewardsUI.buttonBlocker.gameObject.activeSelf, 10f));
        Assert.True(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);
        Assert.False(map.mapUIMan.cityUIPanel.gameObject.activeSelf);
        Assert.Equal(RacingLevel.Pro, burley.currentSprint.Level);
        Assert.True(burley.rookieDisplayObj.activeSelf);
        Assert.True(SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal > soft);
        Assert.Equal(SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal.ToString(), map.metaRewardsUI.softCurrencyText.text);
        Assert.Null(SpeedwayGameManager.Instance.eventsMan.activeSprintData);
    }

    [Fact]
    public void BackFromALostRaceTheCityPanelOpensAgain()
    {
        MetaMapManager map = LaunchMap();
        CityBaseTileHandler burley = City("c_st_13");

        RaceAndReturn(burley, false);
        EngineLoop.RunFor(1f);

        Assert.True(map.mapUIMan.cityUIPanel.gameObject.activeSelf);
        Assert.Same(burley, map.mapUIMan.cityUIPanel.currentCityRef);
        Assert.False(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);
        Assert.Equal(RacingLevel.Rookie, burley.currentSprint.Level);
    }
}
