using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The boot chain (scene 0 to the map), the scene flows between the map and the race, the save, the
/// daily clock, the dev tools and the outside services started at boot.</summary>
public class CoreTests
{
    /// <summary>A fresh install launched from scene 0, run until the game manager has loaded the player's data.</summary>
    static SpeedwayGameManager Boot()
    {
        Play.Launch();
        SpeedwayGameManager gm = SpeedwayGameManager.Instance;
        Assert.True(Play.Until(() => gm.loadingComplete, 20f));
        return gm;
    }

    /// <summary>A player past onboarding (with any other saved keys), launched and run until the map is shown.</summary>
    static SpeedwayGameManager BootOnMap(Action savedKeys = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        savedKeys?.Invoke();
        StickPlayerPrefs.Save();
        Host.Start();
        SpeedwayGameManager gm = SpeedwayGameManager.Instance;
        Assert.True(Play.Until(() => OnMap(gm), 30f));
        return gm;
    }

    static bool OnMap(SpeedwayGameManager gm)
    {
        return gm.loadingComplete && SceneManager.GetActiveScene().buildIndex == 1 && !gm.sceneMan.isAsyncLoading
            && MetaMapManager.Instance != null && !gm.sceneMan.loadSceneScript.gameObject.activeSelf;
    }

    static bool InRace(SpeedwayGameManager gm)
    {
        return SceneManager.GetActiveScene().buildIndex == 2 && !gm.sceneMan.isAsyncLoading && SprintGameplayManager.Instance != null
            && SprintGameplayManager.Instance.RaceStateManager.currentRaceState == RaceStates.ReadyToRace;
    }

    /// <summary>The exceptions the game logs while the action runs.</summary>
    static List<string> Exceptions(Action action)
    {
        var logged = new List<string>();
        Application.LogCallback listen = (message, stack, type) => { if (type == LogType.Exception) logged.Add(message); };
        Application.logMessageReceived += listen;
        try { action(); }
        finally { Application.logMessageReceived -= listen; }
        return logged;
    }

    [Fact]
    public void LoadingSceneBootsThePersistentManagerWithEveryManagerSetUpThenOpensTheMap()
    {
        Play.Launch();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        SpeedwayGameManager gm = SpeedwayGameManager.Instance;

        Assert.True(Play.Until(() => gm.loadingComplete, 20f));
        Assert.Single(HostDevice.AllObjects(), go => go.GetComponent<SpeedwayGameManager>() != null);
        Assert.True(gm.onBoardingMan.inOnBoarding_perm);
        Assert.True(gm.soundMan.musicPlaying);
        Assert.NotNull(gm.apisdkMan.InterstitalHandler);
        Assert.NotNull(RemoteConfig.InterstitialConfigData);
        Assert.Equal(StickJsonData.Drivers.GetData<ResourceDriverData>(0).DriverNickname, gm.sprintPlayerProfile.playerName);
        Assert.Equal(StickJsonData.Achievements.DataCount, gm.achievementsManager.allAchievements.Count);
        Assert.Equal(int.Parse(StickJsonData.Constants.Get("starting_seed_hard_currency").Value), gm.rewardsMan.hardCurrencyVal);
        Assert.Equal(StickJsonData.Roads.DataCount, gm.roadTileMan.allTileItems.Count);
        Assert.NotNull(gm.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race));
        Assert.True(StickPlayerPrefs.HasKey("StickSprintcurrentVersionNumber"));

        Assert.True(Play.Until(() => SceneManager.GetActiveScene().buildIndex == 1 && MetaMapManager.Instance != null, 20f));
        Assert.Equal(GameState.Menu, gm.sceneMan.currentGameState);
        Assert.Equal(gm, SpeedwayGameManager.Instance);
    }

    [Fact]
    public void ASecondLaunchInTheSameProcessBootsAgainWithoutErrors()
    {
        Boot();
        SpeedwayGameManager gm = null;
        List<string> errors = Exceptions(() =>
        {
            Play.Launch();
            gm = SpeedwayGameManager.Instance;
            Assert.True(Play.Until(() => gm.loadingComplete, 20f));
        });

        Assert.Empty(errors);
        Assert.Single(HostDevice.AllObjects(), go => go.GetComponent<SpeedwayGameManager>() != null);
        Assert.Equal(RemoteConfig.InterstitialConfigData.Crashes, RemoteConfig.GetInt("interstitial_crashes"));
    }
}
