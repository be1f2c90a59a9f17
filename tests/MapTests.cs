using System;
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
    static MetaMapManager LaunchMap(Action presets = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        Road(-1, 6, GrabTileRoadTypes.Straight_East, GrabTileSurfaceTypes.Dirt);
        Road(0, 8, GrabTileRoadTypes.Corner_West, GrabTileSurfaceTypes.Asphalt);
        Road(4, 8, GrabTileRoadTypes.Branch_East_Right, GrabTileSurfaceTypes.Asphalt);
        Road(6, 9, GrabTileRoadTypes.Corner_North, GrabTileSurfaceTypes.Dirt);
        presets?.Invoke();
        StickPlayerPrefs.Save();
        Host.Start();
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
    static void TapOnMap(Vector3 world)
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
        Assert.Equal(35f, map.metaCam.cam.fieldOfView);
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
    public void WithoutTheRoadPastTheMainBaseNoCityIsJoined()
    {
        MetaMapManager map = LaunchMap(() => StickPlayerPrefs.DeleteKey("SprintTileLoc_Type_-1_6"));

        Assert.Equal(new[] { "c_sc_1" }, map.metaTileBuilder.allCitySpawns.Where(c => c.isConnectedToMainBase).Select(c => c.cityBaseID));
        Assert.False(City("c_st_13").rookieSprint.IsUnlocked);
        Assert.True(City("c_st_13").cityBaseInactiveObj.activeSelf);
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
