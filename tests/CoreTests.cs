using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The boot chain (scene 0 to the map), the scene flows between the map and the race, the save, the
/// daily clock, the dev tools and the outside services started at boot.</summary>
public partial class CoreTests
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
        Play.LaunchPastOnboarding(savedKeys);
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

    /// <summary>The city panel's prize layout values, as the map area's scene builder sets them (until it is merged).</summary>
    static void CityPanelPrizeLayout()
    {
        CityInfoUI panel = MetaMapManager.Instance.mapUIMan.cityUIPanel;
        if (panel.triplePrizeXValues.Length > 0) return;
        panel.doublePrizeXValues = new[] { -110f, 110f };
        panel.triplePrizeXValues = new[] { -220f, 0f, 220f };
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
        Assert.Equal(int.Parse(StickJsonData.Constants.Get("interstitial_crashes").Value), RemoteConfig.InterstitialConfigData.Crashes);
    }

    [Fact]
    public void QuittingOrLeavingTheAppSavesWhatTheGameChanged()
    {
        Boot();
        string save = Path.Combine(Application.persistentDataPath, "StickSprintSave.stk");

        StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", 52);
        Host.Execute("focus off");
        Assert.Contains("PrepSprintCompletionMapAnimation", File.ReadAllText(save));

        StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", 53);
        Host.Quit();
        Assert.Contains("\"53\"", File.ReadAllText(save));
    }

    [Fact]
    public void ASaveSurvivesARestartOfTheHost()
    {
        string dataDir = Play.NewDataDir();

        string first = Play.Process(dataDir, "wait 6", "quit");
        string second = Play.Process(dataDir, "wait 6", "prefs", "quit");

        Assert.Contains("Analytics: OB_00_001", first);
        Assert.DoesNotContain("Analytics: OB_00_001", second);
        Assert.Contains("OnBoardingProgress = " + (int)OnBoardingProgress.Loading_Complete, second);
    }

    [Fact]
    public void TheDayClockCountsToMidnightAndATickResetsTheDailyDealsAndAdCount()
    {
        SpeedwayGameManager gm = BootOnMap(() => StickPlayerPrefs.SetInt("AdsShownToday", 3));
        TimeSpan toMidnight = DateTime.Today.AddDays(1) - DateTime.Now;
        Assert.InRange(gm.timeToNextDay.TotalSeconds, toMidnight.TotalSeconds, toMidnight.TotalSeconds + 5);
        StickPlayerPrefs.DeleteKey("ActiveStoreTile_0");

        UnityEngine.Object.FindObjectOfType<DevOptions>().ResetDayButton();

        Assert.Equal(0, StickPlayerPrefs.GetInt("AdsShownToday"));
        Assert.Equal(gm.rewardsMan.activeDailyDeals[0].DealID.ToString(), StickPlayerPrefs.GetString("ActiveStoreTile_0"));
    }

    [Fact]
    public void SkippingOnboardingFromTheDevPanelReinitialisesWithoutRestartingAndReopensTheMap()
    {
        SpeedwayGameManager gm = Boot();
        Assert.True(Play.Until(() => OnMap(gm), 20f));
        Assert.True(gm.onBoardingMan.inOnBoarding_perm);
        MetaMapManager oldMap = MetaMapManager.Instance;

        UnityEngine.Object.FindObjectOfType<DevOptions>().SkipToEndOfOnBoarding();

        Assert.True(Play.Until(() => OnMap(gm) && MetaMapManager.Instance != oldMap, 20f));
        Assert.False(gm.onBoardingMan.inOnBoarding_perm);
        Assert.Equal((int)OnBoardingProgress.OnBoarding_Completed, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.Single(HostDevice.AllObjects(), go => go.GetComponent<SpeedwayGameManager>() != null);
    }

    [Fact]
    public void PlayingASprintFromTheMapLoadsTheRaceOverTheMapWithThatSprint()
    {
        SpeedwayGameManager gm = BootOnMap();

        gm.sceneMan.PlaySprint(52);

        Assert.True(Play.Until(() => InRace(gm), 20f));
        Assert.True(SceneManager.GetSceneByBuildIndex(1).isLoaded);
        Assert.Equal(GameState.Game, gm.sceneMan.currentGameState);
        Assert.Equal(52, gm.eventsMan.activeSprintData.SprintID);
        Assert.Equal(3, SprintGameplayManager.Instance.TrackManager.currentTrackData.trackID);
        Assert.False(gm.sceneMan.loadSceneScript.gameObject.activeSelf);
    }

    [Fact]
    public void ASpecialEventRaceIsSetUpByTheRaceSceneForThatEvent()
    {
        SpeedwayGameManager gm = BootOnMap();

        gm.sceneMan.PlaySpecialEvent("se_rr_1");

        Assert.True(Play.Until(() => InRace(gm), 20f));
        Assert.Equal(SprintGameMode.Special_Event, gm.sceneMan.currentGameMode);
        Assert.Equal("se_rr_1", gm.eventsMan.activeSprintData.SprintEventID);
        Assert.Equal(2, SprintGameplayManager.Instance.TrackManager.currentTrackData.trackID);
    }

    [Fact]
    public void RestartingARaceRunsItAgainInTheLoadedScene()
    {
        SpeedwayGameManager gm = BootOnMap();
        gm.sceneMan.PlaySprint(1);
        Assert.True(Play.Until(() => InRace(gm), 20f));
        SprintGameplayManager race = SprintGameplayManager.Instance;
        Play.Until(() => race.RaceStateManager.currentRaceState == RaceStates.Racing, 10f);

        gm.sceneMan.RestartRace();

        Assert.True(gm.sceneMan.loadSceneScript.fadeInCanvasGroupRoot_GameReload.gameObject.activeSelf);
        Assert.True(Play.Until(() => InRace(gm), 20f));
        Assert.Same(race, SprintGameplayManager.Instance);
        Assert.False(race.isFirstRun);
        Assert.Equal(1, gm.eventsMan.activeSprintData.SprintID);
    }

    [Fact]
    public void ReturningToTheMapUnloadsTheRaceAndTheSameSprintCanBePlayedAgain()
    {
        SpeedwayGameManager gm = BootOnMap();
        gm.sceneMan.PlaySprint(1);
        Assert.True(Play.Until(() => InRace(gm), 20f));
        CityPanelPrizeLayout();

        gm.sceneMan.OpenMainMenu();

        Assert.True(Play.Until(() => OnMap(gm), 20f));
        Assert.False(SceneManager.GetSceneByBuildIndex(2).isLoaded);
        Assert.Equal(GameState.Menu, gm.sceneMan.currentGameState);
        Assert.Equal(BGMusic.MenuLoop, gm.soundMan.currentMusic);
        Assert.True(gm.sceneMan.loadSceneScript.fadeInCanvasGroupRoot_GameToMap.gameObject.activeSelf);
        Assert.False(gm.sceneMan.loadSceneScript.fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.activeSelf);

        gm.sceneMan.PlaySprint(1);
        Assert.True(Play.Until(() => InRace(gm), 20f));
    }

    [Fact]
    public void TheLoaderCountsTheBootToFullThenFadesTheMapToGameScreenIn()
    {
        SpeedwayGameManager gm = BootOnMap();
        LoadingSceneScript loader = gm.sceneMan.loadSceneScript;
        Assert.Equal("100%", loader.loadingPercentText.text);
        Assert.Equal(1f, loader.loadingFillBar.fillAmount);

        gm.sceneMan.PlaySprint(1);

        Assert.True(loader.gameObject.activeSelf);
        Assert.True(loader.fadeInCanvasGroupRoot_MapToGame.gameObject.activeSelf);
        Assert.False(loader.fadeInCanvasGroupRoot_LoadingToMap.gameObject.activeSelf);
        Assert.True(Play.Until(() => loader.wipeOnComplete, 2f));
        Assert.Equal(1f, loader.fadeInCanvasGroupRoot_MapToGame.alpha);
    }

    [Fact]
    public void ATrackBestIsSavedWithItsDateAndReportedToTheCityLeaderboardUntilTheTracksAreReset()
    {
        SpeedwayGameManager gm = BootOnMap();
        gm.eventsMan.SetupCurrentSprint(28);
        SprintProgressManager progress = gm.progressMan;

        progress.SaveTrackPB(4, 17.25f);
        progress.UnlockSprint(29);

        Assert.Equal(17.25f, progress.GetTrackPB(4));
        Assert.Equal(99f, progress.GetTrackPB(3));
        Assert.Equal(DateTime.Today, progress.GetTrackPBEarnDateTime(4).Date);
        Assert.Equal(DateTime.MinValue, progress.GetTrackPBEarnDateTime(3));
        Assert.Contains(new KeyValuePair<string, long>(StickJsonData.Cities.GetData<ResourceCityData>("c_sc_10").LB_Google, 17250),
            GooglePlayGames.PlayGamesPlatform.ReportedScores);
        Assert.True(gm.eventsMan.GetResourceSprintID(29).IsUnlocked);

        progress.ResetAllTrackData();

        Assert.Equal(99f, progress.GetTrackPB(4));
        Assert.False(StickPlayerPrefs.HasKey("SprintUnlocked_29"));
    }

    [Fact]
    public void TheDevPanelIsHiddenInAReleaseBuildAndItsButtonsWorkInADevBuild()
    {
        SpeedwayGameManager gm = BootOnMap();
        DevOptions dev = UnityEngine.Object.FindObjectOfType<DevOptions>();
        GameObject panel = dev.transform.Find("DevOptionsParent/DevPanel").gameObject;
        Assert.False(dev.transform.Find("DevOptionsParent").gameObject.activeSelf);
        int hard = gm.rewardsMan.hardCurrencyVal;

        dev.OpenCloseDev();
        Assert.True(panel.activeSelf);
        dev.GiveTokens();
        Assert.Equal(hard + 1000, StickPlayerPrefs.GetInt("HardCurrencyVal"));
        dev.OpenCloseDev();
        Assert.False(panel.activeSelf);

        dev.ResetDataAndGame();
        Assert.True(Play.Until(() => gm.sceneMan.isAsyncLoading, 5f));
        Assert.True(Play.Until(() => OnMap(gm), 20f));
        Assert.Equal(OnBoardingProgress.Player_Profile_Setup, gm.onBoardingMan.progressOB_perm);
        Assert.Equal(hard, gm.rewardsMan.hardCurrencyVal);
    }

    [Fact]
    public void ADevelopmentBuildShowsTheDevPanelWhoseButtonsGiveTokensAndSkipTheOnboarding()
    {
        Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", "1");
        try
        {
            string output = Play.Process(Play.NewDataDir(), "wait 5", "click OpenDevButton", "click GiveTokensButton", "prefs",
                "click SkipOnBoardingButton", "wait 10", "prefs", "quit");

            Assert.Contains("HardCurrencyVal = 1050", output);
            Assert.Contains("OnBoardingProgress = " + (int)OnBoardingProgress.OnBoarding_Completed, output);
        }
        finally { Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", null); }
    }

    [Fact]
    public void TheRaceLevelPickerListsTheSprintsFiltersThemAndRacesThePickedOne()
    {
        SpeedwayGameManager gm = BootOnMap();
        gm.sceneMan.PlaySprint(1);
        Assert.True(Play.Until(() => InRace(gm), 20f));
        UnityEngine.UI.Dropdown sprints = RaceObject("sprintDropDown").GetComponent<UnityEngine.UI.Dropdown>();
        Assert.Equal(StickJsonData.Sprints.DataCount, sprints.options.Count);
        Assert.Equal("Shortlands - Rookie", sprints.options[sprints.value]);
        Assert.Equal(4, RaceObject("specialEventDropDown").GetComponent<UnityEngine.UI.Dropdown>().options.Count);

        string city = StickJsonData.Sprints.GetDataID<ResourceSprintData>(54).FullCityName;
        RaceObject("sprintSearchText").GetComponent<UnityEngine.UI.InputField>().onValueChanged.Invoke(city.ToUpper());
        Assert.Equal(4, sprints.options.Count);
        Assert.Equal(3, sprints.options.Count(option => option.StartsWith(city)));
        sprints.value = sprints.options.IndexOf(city + " - Elite");

        Assert.True(Play.Until(() => InRace(gm) && gm.eventsMan.activeSprintData.SprintID == 54, 20f));
        Assert.Equal(3, SprintGameplayManager.Instance.TrackManager.currentTrackData.trackID);
    }

    static GameObject RaceObject(string name)
    {
        return HostDevice.AllObjects().First(go => go.name == name && go.scene.buildIndex == 2);
    }

    [Fact]
    public void RemoteConfigGivesItsDefaultsOnceTheFetchFromAvailablePlayServicesEnds()
    {
        int logged = Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Count;
        Boot();
        Play.Until(() => false, 1f);

        Assert.True(FirebaseGameInit.IsFirebaseAvailable);
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Skip(logged).ToArray(),
            e => e.Key == "FirebaseInit" && e.Value.Any(p => p.Name == "result" && p.Value == "completed"));
        Assert.Equal(ProgressSyncManager.UploadIntervalInSeconds, (float)RemoteConfig.GetDouble("SaveUploadIntervalInSeconds"));
        Assert.False(RemoteConfig.GetBoolean("ShowUpdate"));
        Assert.Equal(0, RemoteConfig.GetInt("MinimumVersion"));
        Assert.Equal(int.Parse(StickJsonData.Constants.Get("interstitial_max_day").Value), RemoteConfig.InterstitialConfigData.DayMaxAds);
    }

    [Fact]
    public void TheBootSignsThePlayerInToPlayGamesAndFirebase()
    {
        Boot();
        Assert.True(Play.Until(() => Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser != null, 5f));

        Assert.True(Social.localUser.authenticated);
        Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
        Assert.Equal("Android", Firebase.Analytics.FirebaseAnalytics.UserProperties["platform"]);
    }

    [Fact]
    public void ThePlayersIdAloneDoesNotSignInToTheirFirebaseAccount()
    {
        Boot();
        Assert.True(Play.Until(() => Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser != null, 5f));
        string player = Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId;
        string id = Social.localUser.id;

        var signIn = Firebase.Auth.FirebaseAuth.DefaultInstance.SignInWithEmailAndPasswordAsync(id + "@players.example", id);

        Assert.False(signIn.IsCompletedSuccessfully && Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId == player);
    }

    [Fact]
    public void PlayGamesGetsTheFirstTierAchievementStepsAndShowsACityLeaderboard()
    {
        SpeedwayGameManager gm = BootOnMap();
        ResourceAchievementData crash = StickJsonData.Achievements.GetData<ResourceAchievementData>(
            gm.achievementsManager.allAchievements.First(a => a.achieveType == StatTrackingActionType.Crashed).achieveDataRef.AchievementID);
        int steps;
        GooglePlayGames.PlayGamesPlatform.AchievementSteps.TryGetValue(crash.AchievementGoogle_1, out steps);

        gm.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Crashed, 1);
        TextWriter stdout = Console.Out;
        var shown = new StringWriter();
        Console.SetOut(shown);
        try { gm.apisdkMan.socialHandler.ShowLeaderboard("c_sc_1"); }
        finally { Console.SetOut(stdout); }

        Assert.Equal(steps + 1, GooglePlayGames.PlayGamesPlatform.AchievementSteps[crash.AchievementGoogle_1]);
        Assert.Contains("leaderboard " + StickJsonData.Cities.GetData<ResourceCityData>("c_sc_1").LB_Google + " would show", shown.ToString());
    }

    [Fact]
    public void ATouchTrackerFollowsOneFingerFromItsStartToItsEnd()
    {
        IInputTracker tracker = InputTrackerFactory.Create();
        var seen = new List<string>();
        tracker.OnStartInput += () => seen.Add("start");
        tracker.OnEndInput += () => seen.Add("end");

        tracker.Update(new[] { new Touch { position = new Vector2(10, 20), phase = TouchPhase.Began } });
        tracker.Update(new[] { new Touch { position = new Vector2(40, 20), phase = TouchPhase.Moved } });
        Assert.Equal(new[] { "start" }, seen);
        Assert.Equal(new Vector2(40, 20), tracker.CurrentPosition);
        tracker.Update(new[] { new Touch { position = new Vector2(60, 25), phase = TouchPhase.Ended } });

        Assert.Equal(new[] { "start", "end" }, seen);
        Assert.Equal(new Vector2(60, 25), tracker.CurrentPosition);
    }
}
