using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The race: started from the map as the city panel's race button does, driven with the device's taps and
/// swipes, and left for the map or restarted from its panels.</summary>
public class RaceTests : IDisposable
{
    readonly System.IO.TextWriter stdout = Console.Out;
    readonly System.IO.StringWriter log = new System.IO.StringWriter();

    public RaceTests() { Console.SetOut(log); }

    public void Dispose() { Console.SetOut(stdout); }

    /// <summary>Nothing the game ran logged an exception.</summary>
    void AssertNoErrors()
    {
        string text = log.ToString();
        int at = text.IndexOf("Exception");
        Assert.True(at < 0, at < 0 ? "" : text.Substring(Math.Max(0, at - 100), Math.Min(1200, text.Length - Math.Max(0, at - 100))));
    }

    internal static SprintGameplayManager PlayMan { get { return SprintGameplayManager.Instance; } }
    internal static RaceStates State { get { return PlayMan.RaceStateManager.currentRaceState; } }
    internal static VehicleMovement Car { get { return PlayMan.TrackManager.VehicleMovement; } }
    internal static EventsManager Events { get { return SpeedwayGameManager.Instance.eventsMan; } }

    /// <summary>A fresh install of a player past the onboarding, whose first city is joined with its rookie sprint
    /// unlocked, launched and on the map.</summary>
    internal static void LaunchOnMap(params string[] savedInts)
    {
        Play.LaunchPastOnboarding(() =>
        {
            StickPlayerPrefs.SetInt("SprintUnlocked_1", 1);
            foreach (string pair in savedInts) StickPlayerPrefs.SetInt(pair.Split('=')[0], int.Parse(pair.Split('=')[1]));
        });
        Assert.True(Play.Until(() => OnMap() && MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeSelf));
    }

    internal static bool OnMap()
    {
        return SprintGameplayManager.Instance == null && MetaMapManager.Instance != null && !MetaMapManager.Instance.inLoading
            && !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading;
    }

    /// <summary>The city panel's race button: the race scene loads and shows its intro.</summary>
    internal static void OpenRace(int sprintID = 1)
    {
        SpeedwayGameManager.Instance.sceneMan.PlaySprint(sprintID);
        Assert.True(Play.Until(() => PlayMan != null && State == RaceStates.ReadyToRace, 20f));
    }

    /// <summary>Tap to play, then the fly-by and the countdown, until the race is on.</summary>
    internal static void StartRace()
    {
        Host.Execute("tap 540 960");
        Assert.True(Play.Until(() => State == RaceStates.Racing, 10f));
    }

    internal static void Tap() { Host.Execute("tap 540 960"); }

    internal static void Swipe(float dx, float dy) { Host.Execute("drag PlayerVehicle " + dx + " " + dy); }

    internal static bool IsCorner(int index)
    {
        var route = PlayMan.TrackManager.RouteMan.routeByTileCoords;
        return index > 0 && route[index].Direction != route[index - 1].Direction;
    }

    /// <summary>Drives as a player does: shifts up when it can and swipes into each corner; without turning it runs
    /// straight into the first corner's barrier. Returns when the race is no longer on, or the condition holds.</summary>
    internal static void Drive(bool turn = true, bool shift = true, Func<bool> until = null)
    {
        TrackManager track = PlayMan.TrackManager;
        int turned = -1;
        for (float t = 0f; t < 30f && State == RaceStates.Racing && (until == null || !until()); t += EngineLoop.FrameTime)
        {
            var route = track.RouteMan.routeByTileCoords;
            int index = track.RouteMan.currentPlayerPosIndex;
            if (turn && index != turned && IsCorner(index)
                && Vector3.Dot(Car.transform.position - track.TileCenter(route[index]), TrackRouteData.GetUnityDirection(route[index - 1].Direction)) > -17f)
            {
                bool right = (int)route[index].Direction == ((int)route[index - 1].Direction + 1) % 4;
                Swipe(right ? 300 : -300, 0);
                turned = index;
            }
            else if (shift && Time.frameCount % 8 == 0 && Car.currentGearLevel < 6) Tap();
            else EngineLoop.RunFrame();
        }
    }

    /// <summary>How far the second transform is turned from the first about the vertical, -180 to 180 degrees.</summary>
    static float Turned(Transform from, Transform to) { return Turned(from.eulerAngles.y, to.eulerAngles.y); }

    static float Turned(float from, float to) { return (to - from + 540f) % 360f - 180f; }

    internal static void Click(string path) { Host.Execute("click " + path); }

    internal static GameObject Find(string path) { return HostDevice.AllObjects().FirstOrDefault(go => HostDevice.PathOf(go) == path); }

    internal static bool Shown(string path) { return Find(path) != null && Find(path).activeInHierarchy; }

    /// <summary>The race is won on the finish line at this time: the clock runs while the car waits on the grid, then the
    /// finish is crossed as the track does it.</summary>
    internal static void FinishIn(float seconds)
    {
        PlayMan.ScoreMan.BeginScoring();
        Time.timeScale = 10f;
        Play.Until(() => PlayMan.ScoreMan.CurrentTime >= seconds - 0.2f, seconds);
        Time.timeScale = 1f;
        Play.Until(() => PlayMan.ScoreMan.CurrentTime >= seconds, 1f);
        CrossFinish();
    }

    /// <summary>The car crosses the finish line now, as the track sees it.</summary>
    internal static void CrossFinish()
    {
        PlayMan.ScoreMan.EndPlayerScoring();
        PlayMan.RaceStateManager.InRaceComplete();
        EngineLoop.RunFrames(2);
    }

    internal const string GameOver = "RaceCanvas/GameOverUI/";

    [Fact]
    public void TheLevelPickersSearchFiltersItsSprintsAndAPickedSprintIsRaced()
    {
        LaunchOnMap();
        OpenRace();
        var sprints = Find("InGameEditorSettings/sprintDropDown").GetComponent<UnityEngine.UI.Dropdown>();

        Host.Execute("type InGameEditorSettings/sprintSearchText wolf");
        Assert.Equal(new[] { "Shortlands - Rookie", "Wolf Point - Rookie", "Wolf Point - Pro", "Wolf Point - Elite" }, sprints.options);
        Assert.True(Play.Until(() => !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading));
        Host.Execute("pick InGameEditorSettings/sprintDropDown 2");

        Assert.Equal(53, Events.currentSprintID);
        Assert.Equal(53, PlayerPrefs.GetInt("EditorLevelSelected"));
    }

    [Fact]
    public void TheLevelPickerRacesAPickedSpecialEventAndSavesItsOwnID()
    {
        LaunchOnMap();
        OpenRace();
        Assert.True(Play.Until(() => !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading));

        Host.Execute("pick InGameEditorSettings/specialEventDropDown 2");

        Assert.False(string.IsNullOrEmpty(Events.currentSpecialEventID));
        Assert.Equal(Events.currentSpecialEventID, PlayerPrefs.GetString("EditorLevelSelected"));
        Assert.True(Play.Until(() => PlayMan != null && State == RaceStates.ReadyToRace && Events.activeSprintData.SprintEventID == Events.currentSpecialEventID, 20f));
        AssertNoErrors();
    }

    [Fact]
    public void ATrackPickedWithNoSprintOrSpecialEventDropdownIsLoaded()
    {
        LaunchOnMap();
        OpenRace();
        Component picker = Find("InGameEditorSettings").GetComponent(Type.GetType("UI.InGameEditorSettings, Game"));
        foreach (string field in new[] { "sprintDropDown", "specialEventDropDown" })
            picker.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(picker, null);
        int track = StickJsonData.Tracks.GetData<ResourceTrackData>(1).TrackID;
        Assert.True(Play.Until(() => !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading));

        Host.Execute("pick InGameEditorSettings/levelDropDown 1");

        Assert.Equal(track, Events.currentTrackID);
        Assert.Equal(track, PlayerPrefs.GetInt("EditorLevelSelected"));
        AssertNoErrors();
    }

    [Fact]
    public void AWrongAnswerAnOptionPastTheListAndAThrowingTapAreLoggedAndTheNextCommandRuns()
    {
        LaunchOnMap();
        OpenRace();
        var dialog = new MNPopup("Save file found", "A different save is on the server.");
        dialog.AddAction("Use save from server", null);
        dialog.Show();
        Play.Spawn<UnityEngine.UI.Button>("BrokenButton").onClick.AddListener(() => throw new InvalidOperationException("The handler broke"));
        Host.Execute("type InGameEditorSettings/sprintSearchText wolf");

        Host.Execute("answer Maybe later");
        Host.Execute("pick InGameEditorSettings/sprintDropDown 9");
        Host.Execute("click BrokenButton");
        Host.Execute("prefs");
        dialog.Dismiss();

        Assert.Contains("ArgumentException: The dialog has no button Maybe later", log.ToString());
        Assert.Contains("InvalidOperationException: The handler broke", log.ToString());
        Assert.Contains("EditorLevelSelected = 54", log.ToString());
    }

    [Fact]
    public void RaceButtonLoadsTheRaceThroughItsStatesToTheStart()
    {
        LaunchOnMap();
        Vector3 city = MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1").transform.position;
        Vector3 screen = MetaMapManager.Instance.metaCam.cam.WorldToScreenPoint(city);
        Host.Execute("tap " + (int)screen.x + " " + (int)screen.y);
        EngineLoop.RunFor(1f);
        Click("MenuRoot/MapUI/cityUIPanel/playPanel/raceButton");
        Assert.True(Play.Until(() => PlayMan != null && State == RaceStates.ReadyToRace, 20f));
        Assert.Equal(1, Events.activeSprintData.SprintID);
        Assert.Equal("Track_1", PlayMan.TrackManager.transform.GetChild(0).name);
        Assert.False(Car.canMove);

        Tap();
        Assert.True(Play.Until(() => State == RaceStates.Pre_Race, 5f));
        Assert.True(Car.onRollingStart);
        Assert.True(Play.Until(() => State == RaceStates.Racing, 4f));
        Assert.True(Car.canMove);
        Assert.Equal(3, Car.currentGearLevel);
        AssertNoErrors();
    }

    [Fact]
    public void TapsShiftUpAndASwipeTakesTheCornerOntoTheNextTile()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Tap();
        Assert.Equal(4, Car.currentGearLevel);
        Assert.Equal("4", PlayMan.gameHudObj.GetComponent<GameHUDDisplay>().gearText.text);

        Drive(until: () => PlayMan.TrackManager.RouteMan.currentPlayerPosIndex == 5);
        Assert.Equal(RaceStates.Racing, State);
        Assert.Equal(90f, Car.currentHeading.y);
        Assert.InRange(Car.transform.eulerAngles.y, 85f, 95f);
        Assert.Equal(1f, StickPlayerPrefs.GetFloat("TrackedStat_Turn_Right"));
        AssertNoErrors();
    }

    [Fact]
    public void FinishLineStopsTheCarAndTheClock()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive();

        Assert.Equal(RaceStates.Race_Complete, State);
        Assert.False(Car.canMove);
        float finish = PlayMan.ScoreMan.FinishTime;
        Vector3 stoppedAt = Car.transform.position;
        EngineLoop.RunFor(1f);
        Assert.Equal(finish, PlayMan.ScoreMan.CurrentTime);
        Assert.True(Vector3.Distance(stoppedAt, Car.transform.position) < 1f);
        Assert.Equal(finish.ToString("F2"), PlayMan.gameHudObj.GetComponent<GameHUDDisplay>().timeText.text);
        AssertNoErrors();
    }

    [Fact]
    public void ASurfaceChangesTheCarsGearSpeedsWhenItDrivesOntoIt()
    {
        LaunchOnMap();
        OpenRace(28);
        StartRace();
        float defaultTop = Car.orderedGearSpeeds[5];

        Drive(until: () => PlayMan.TrackManager.RouteMan.currentPlayerPosIndex == 1);
        Assert.Equal(TrackSurfaceTypes.Asphalt, PlayMan.TrackManager.PlayerCurrentPiece.surfaceType);
        Assert.True(Car.orderedGearSpeeds[5] > defaultTop);
        Drive(until: () => PlayMan.TrackManager.RouteMan.currentPlayerPosIndex == 3);
        Assert.Equal(defaultTop, Car.orderedGearSpeeds[5]);
        AssertNoErrors();
    }

    [Fact]
    public void HittingTheBarrierCrashesTheCarAndEndsTheRunAfterTheWreckSettles()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);

        Assert.Equal(RaceStates.Crashed, State);
        Assert.False(Car.canMove);
        Assert.True(Car.GetComponent<VehicleCollision>().hasCrashed);
        Assert.Equal(1f, StickPlayerPrefs.GetFloat("TrackedStat_Crashed"));
        Assert.True(Play.Until(() => State == RaceStates.Crash_Complete, 6f));
        Assert.Equal(1f, Time.timeScale);
        AssertNoErrors();
    }

    [Fact]
    public void ASwipeAfterTheCrashTumblesTheWreck()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);
        Rigidbody wreck = Car.vehicleRB;

        Swipe(300, 0);
        Assert.Equal(RigidbodyConstraints.FreezeRotationY, wreck.constraints);
        Assert.True(wreck.angularVelocity.magnitude > 1f);
        AssertNoErrors();
    }

    [Fact]
    public void TurningAnimatesTheBodyAndDriftsItOutThenBack()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Animator animator = Car.vehicleArrangement.vehicleAnimator;
        Transform body = Car.vehicleAnimatorController.transform;
        Tap();
        Assert.True(animator.GetBool("KickStart"));
        Assert.True(animator.GetBool("GearUp"));

        Drive(until: () => Car.isTurning);
        Assert.Equal(1, animator.GetInteger("Turn"));
        EngineLoop.RunFrames(5);
        Assert.Equal("Turn Right", animator.currentState);
        float drift = Turned(Car.transform, body);
        Assert.True(drift > 5f, "drift " + drift);

        Drive(until: () => PlayMan.TrackManager.RouteMan.currentPlayerPosIndex == 6);
        Assert.Equal("Idle", animator.currentState);
        Assert.InRange(Turned(Car.transform, body), -1f, 1f);
        AssertNoErrors();
    }

    [Fact]
    public void TheRecorderKeepsTheRunUntilTheCrashEnds()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        ReplayRecorder recorder = PlayMan.GhostCarMan.replayRecorder;
        Assert.Equal(VehicleState.Accelerating, recorder.allSimpleReplayPoints[0].changedVehicleState);
        Assert.True(recorder.wasLeftStart);

        Drive(turn: false);
        Assert.True(Play.Until(() => State == RaceStates.Crash_Complete, 6f));
        SimpleReplayDataPoint last = recorder.allSimpleReplayPoints.Last();
        Assert.Equal(VehicleState.Finished, last.changedVehicleState);
        Assert.Equal(PlayMan.ScoreMan.CurrentTime, last.timePoint);
        Assert.Contains(recorder.allSimpleReplayPoints, p => p.changedVehicleState == VehicleState.Crashing);
        AssertNoErrors();
    }

    [Fact]
    public void TheOpponentsGhostDrivesItsRecordedRunFromTheStart()
    {
        LaunchOnMap();
        OpenRace();
        VehicleMovement ghost = PlayMan.TrackManager.GarageMan.GhostVehicleController_1;
        Vector3 start = ghost.transform.position;
        Assert.Equal(Car.transform.position.z, start.z, 1);
        Assert.NotEqual(Car.transform.position.x, start.x);
        StartRace();

        EngineLoop.RunFor(2f);
        Assert.True(PlayMan.GhostCarMan.ghost1Replayer.ghostCarPlaying);
        Assert.True(ghost.transform.position.z > start.z + 30f);
        Assert.Equal(PlayMan.gameHudObj.GetComponent<GameHUDDisplay>().racePositionText.text, Car.transform.position.z > ghost.transform.position.z ? "1st" : "2nd");
        AssertNoErrors();
    }

    [Fact]
    public void AGhostPlayedToItsEndAndPlayedAgainDrivesItsRunFromTheStart()
    {
        LaunchOnMap();
        OpenRace();
        GhostCarReplayer replayer = PlayMan.GhostCarMan.ghost1Replayer;
        VehicleMovement ghost = PlayMan.TrackManager.GarageMan.GhostVehicleController_1;
        replayer.SetupGhost(new[]
        {
            new SimpleReplayDataPoint { timePoint = 0f, changedVehicleState = VehicleState.Accelerating, pointPos = new Vector3(18.5f, 0.5f, 42.8f), pointRotation = Quaternion.identity },
            new SimpleReplayDataPoint { timePoint = 1f, changedVehicleState = VehicleState.None, pointPos = new Vector3(18.5f, 0.5f, 80f), pointRotation = Quaternion.identity },
            new SimpleReplayDataPoint { timePoint = 1.5f, changedVehicleState = VehicleState.Finished, pointPos = new Vector3(18.5f, 0.5f, 100f), pointRotation = Quaternion.identity },
        });
        replayer.PlayGhost();
        EngineLoop.RunFor(2.5f);
        Assert.Equal(100f, ghost.transform.position.z, 0);

        replayer.PlayGhost();
        EngineLoop.RunFor(0.5f);
        Assert.InRange(ghost.transform.position.z, 50f, 75f);
        AssertNoErrors();
    }

    [Fact]
    public void CrashPanelsOfferARestartThatRunsTheRaceAgain()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);
        Assert.True(Shown(GameOver + "CrashPanels/CrashPanel/CrashRestartPanel"));
        Assert.False(PlayMan.gameHudObj.activeSelf);
        Assert.True(Play.Until(() => State == RaceStates.Crash_Complete, 6f));
        Assert.False(Shown(GameOver + "CrashPanels/CrashPanel"));
        Assert.True(Shown(GameOver + "SharingPanel"));

        Click(GameOver + "SharingPanel/RestartButton");
        Assert.True(Play.Until(() => State == RaceStates.Racing, 8f));
        Assert.False(Shown(GameOver + "SharingPanel"));
        Assert.True(PlayMan.gameHudObj.activeSelf);
        Assert.Equal(0, PlayMan.TrackManager.RouteMan.currentPlayerPosIndex);
        Assert.Equal(2f, StickPlayerPrefs.GetFloat("TrackedStat_Attempts"));
        AssertNoErrors();
    }

    [Fact]
    public void TheMapButtonLeavesTheRaceForTheMap()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);
        Click(GameOver + "CrashPanels/CrashPanel/CrashRestartPanel/MenuButton");

        Assert.True(Play.Until(OnMap, 10f));
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(2).isLoaded);
        Assert.True(MetaMapManager.Instance.menuRoot.gameObject.activeSelf);
        Assert.Equal(0, Events.currentSprintID);
        OpenRace();
        Assert.Equal(1, Events.activeSprintData.SprintID);
        AssertNoErrors();
    }

    [Fact]
    public void CollectingAWinReturnsToTheMapWithTheRewards()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        Assert.True(Shown(GameOver + "VictoryPanel/TrackVictory"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("BestSprintPlacing_1"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("SprintUnlocked_2"));
        Assert.Equal("box_rookie_01", StickPlayerPrefs.GetString("BoxSlot_BoxID_0"));

        Click(GameOver + "VictoryPanel/TrackVictory/CollectButton");
        Assert.True(Play.Until(OnMap, 10f));
        Assert.True(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].newestBox);
        Assert.True(Play.Until(() => Events.activeSprintData == null, 10f));
        Assert.False(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].newestBox);
        Assert.Equal(20, StickPlayerPrefs.GetInt("PlayerExperience"));
        AssertNoErrors();
    }

    [Fact]
    public void AHeadStartVideoRestartsTheRaceWithTheOpponentsLeavingLater()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);
        Click(GameOver + "CrashPanels/CrashPanel/CrashRestartPanel/HeadstartButton");

        Assert.True(Play.Until(() => State == RaceStates.Racing, 8f));
        Assert.True(Events.doHeadStart);
        Assert.False(PlayMan.GhostCarMan.ghost1Replayer.ghostCarPlaying);
        EngineLoop.RunFor(Events.activeSprintData.HeadStartDelay + 0.1f);
        Assert.True(PlayMan.GhostCarMan.ghost1Replayer.ghostCarPlaying);
        AssertNoErrors();
    }

    [Fact]
    public void ALateFinishIsPlacedBehindTheOpponentsAndShownAsADefeat()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(19f);

        Assert.Equal(2, PlayMan.ScoreMan.currentBestPlacing);
        Assert.Equal(2, Events.currentActiveSprintResult);
        Assert.True(Shown(GameOver + "VictoryPanel/TrackDefeat"));
        Assert.False(Shown(GameOver + "VictoryPanel/TrackVictory"));
        Assert.Equal("1.00 SECONDS", PlayMan.gameOverUI.VictoryPanel.failureOppTimeDiffText.text);
        Assert.False(StickPlayerPrefs.HasKey("BestSprintPlacing_1"));
        Assert.False(StickPlayerPrefs.HasKey("SprintUnlocked_2"));
        AssertNoErrors();
    }

    [Fact]
    public void ARestartAfterADefeatKeepsTheBetterPlacingWhenTheNextFinishIsWorse()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(19f);
        Assert.Equal(2, Events.currentActiveSprintResult);

        Click(GameOver + "VictoryPanel/TrackDefeat/RestartButton");
        Assert.True(Play.Until(() => State == RaceStates.Racing, 8f));
        Car.canMove = false;
        FinishIn(21.6f);
        Assert.Equal(2, PlayMan.ScoreMan.currentBestPlacing);
        Assert.Equal(2, Events.currentActiveSprintResult);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(17.9f, false, 1)]
    [InlineData(18.5f, true, 1)]
    [InlineData(19.4f, false, 2)]
    [InlineData(21.4f, false, 3)]
    [InlineData(21.6f, false, 4)]
    public void PlacingComesFromTheSprintTimeAndTheOpponentsFinishTimes(float finish, bool headStart, int placing)
    {
        LaunchOnMap();
        OpenRace();
        Events.doHeadStart = headStart;
        FinishIn(finish);
        Assert.Equal(placing, Events.currentActiveSprintResult);
    }

    [Fact]
    public void TheBestTimeAndItsGhostAreKeptUntilBeaten()
    {
        LaunchOnMap();
        SpeedwayGameManager.Instance.doDevBuild = true;
        OpenRace();
        StartRace();
        EngineLoop.RunFor(2f);
        CrossFinish();
        float time = PlayMan.ScoreMan.FinishTime;
        Assert.Equal(time, StickPlayerPrefs.GetFloat("PersonalBest_1"));
        GhostData best = JsonUtility.FromJson<GhostData>(StickPlayerPrefs.GetString("pb_GhostData_1"));
        Assert.Equal(time, best.finishTime);
        Assert.Equal(GameStartLane.Left, best.startLane);
        Assert.Equal(PlayMan.GhostCarMan.replayRecorder.allSimpleReplayPoints.Count, best.dataPoints.Length);
        Assert.True(PlayMan.ScoreMan.victoryJuice.pbBroken);
        var posted = UnityEngine.Networking.UnityWebRequest.SentRequests.Last(r => r.Key.EndsWith("/social/save"));
        SocialChallengeReceive sent = JsonUtility.FromJson<SocialChallengeReceive>(posted.Value);
        Assert.Equal("1", sent.playerProf.currentSkin);
        Assert.Equal(best.dataPoints.Length, sent.ghostData.dataPoints.Length);
        Assert.Contains(UnityEngine.Networking.UnityWebRequest.SentRequests, r => r.Key.EndsWith("/score/save") && r.Value.Contains("\"pbTime\":" + time.ToString(System.Globalization.CultureInfo.InvariantCulture)));

        Click(GameOver + "VictoryPanel/TrackVictory/CollectButton");
        Assert.True(Play.Until(() => OnMap() && Events.activeSprintData == null, 20f));
        OpenRace();
        StartRace();
        EngineLoop.RunFor(2.5f);
        CrossFinish();
        Assert.Equal(time, StickPlayerPrefs.GetFloat("PersonalBest_1"));
        Assert.Equal(time, JsonUtility.FromJson<GhostData>(StickPlayerPrefs.GetString("pb_GhostData_1")).finishTime);
        Assert.False(PlayMan.ScoreMan.victoryJuice.pbBroken);

        Assert.True(Events.sprintInRepeatPlay);
        Click(GameOver + "VictoryPanel/TrackVictory/CollectButton");
        Assert.True(Play.Until(OnMap, 10f));
        AssertNoErrors();
    }

    [Fact]
    public void TheResultsPanelShowsTheTimeThePrizesAndTheBeatenOpponent()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        VictoryPanelUI panel = PlayMan.gameOverUI.VictoryPanel;

        Assert.Equal("15.00", panel.timeText.text);
        Assert.Equal("Shortlands", panel.trackNameText.text);
        Assert.Equal("3.00 SECONDS", panel.victoryBoxTimeDiffText.text);
        Assert.True(panel.boxPrizeObj.activeSelf);
        Assert.True(panel.softCurrencyPrizeObj.activeSelf);
        Assert.True(panel.nutsPrizeObj.activeSelf);
        Assert.False(panel.xpPrizeObj.activeSelf);
        Assert.True(panel.triplePrizePlusObj.activeSelf);
        Assert.Equal(panel.triplePrizeXValues[1], panel.softCurrencyPrizeObj.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(Events.activeSprintData.OpponentDriver.DriverFirstName, panel.boxDriverUI.driverFirstNameText.text);
        Assert.True(PlayMan.ScoreMan.victoryJuice.victoryFireworksPFX.isPlaying);

        int nuts = StickPlayerPrefs.GetInt("StickSprintTokenVal");
        Click(GameOver + "VictoryPanel/DoubleRewards/doubleRewardsButton");
        Assert.True(Play.Until(() => Events.doDoubleRewards, 5f));
        Assert.Equal(2 * nuts, StickPlayerPrefs.GetInt("StickSprintTokenVal"));
        Assert.True(panel.DoubleRewards.rewardsDoubledObj.activeSelf);
        Assert.False(panel.DoubleRewards.doubleRewardsButton.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void TheVictoryShotIsFramedTakenSavedAndShared()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        Click(GameOver + "VictoryPanel/TrackVictory/ShareButton");
        Assert.True(Shown("RaceCanvas/VictorySSPreview/TakeScreenshot"));
        Assert.Equal("15.00", Find("RaceCanvas/VictorySSPreview").GetComponent<VictorySSPreview>().sprintTimeText.text);

        Click("RaceCanvas/VictorySSPreview/TakeScreenshot/TakeScreenshotButton");
        EngineLoop.RunFrame();
        Assert.True(Shown("RaceCanvas/VictorySSPreview/ScreenshotPreview"));
        Assert.True(System.IO.File.Exists(Application.temporaryCachePath + "/StickSprintVictoryScreenshot.png"));
        Assert.NotNull(Find("RaceCanvas/VictorySSPreview/ScreenshotPreview/ScreenshotImage").GetComponent<UnityEngine.UI.RawImage>().texture);

        Click("RaceCanvas/VictorySSPreview/ScreenshotPreview/ShareButton");
        Assert.Contains("Share: Can you beat my time?", log.ToString());
        Assert.Equal("Shared_Sprint", Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Last().Key);
        AssertNoErrors();
    }

    [Fact]
    public void TheVictoryCameraCirclesTheCarAndADragSpinsIt()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        VictoryCamera orbit = Car.GetComponentInChildren<VictoryCamera>();
        Assert.Same(orbit.GetComponentInChildren<Camera>(), CameraSetup.MainCamera);
        float before = orbit.transform.localEulerAngles.y;
        EngineLoop.RunFor(1f);
        float turned = orbit.transform.localEulerAngles.y - before;
        Assert.InRange(turned, 15f, 25f);

        before = orbit.transform.localEulerAngles.y;
        Swipe(-540, 0);
        EngineLoop.RunFor(0.5f);
        Assert.True(Turned(before, orbit.transform.localEulerAngles.y) < -30f);
        AssertNoErrors();
    }

    [Fact]
    public void TheBeatenOpponentIsShownWithHisSpeechAndDisappointment()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        DriverUIElement opponent = PlayMan.gameOverUI.VictoryPanel.boxDriverUI;
        ResourceDriverData driver = Events.activeSprintData.OpponentDriver;

        Assert.Equal(driver.DriverLastName, opponent.driverLastNameText.text);
        Assert.Equal(driver.RaceNumber, opponent.driverRaceNumText.text);
        Assert.Equal(driver.PostRaceWinSpeech, opponent.driverSpeechText.text);
        Assert.True(opponent.speechObj.activeSelf);
        EngineLoop.RunFor(2.1f);
        Assert.Equal("disappointed", opponent.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().AnimationState.Current.AnimationName);
        AssertNoErrors();
    }

    [Fact]
    public void ADriverGivenWhileHiddenIsShownWhenItsDisplayIsShownAgain()
    {
        DriverUIElement display = Play.Scene(typeof(DriverUIElement))[0].GetComponent<DriverUIElement>();
        ResourceDriverData driver = StickJsonData.Drivers.GetData<ResourceDriverData>(1);
        display.gameObject.SetActive(false);

        display.DisplayDriverUI(driver, DriverPositions.City);
        display.gameObject.SetActive(true);
        Assert.Equal(driver.DriverFirstName, display.driverFirstNameText.text);
    }

    [Fact]
    public void IntroCamerasTakeTurnsUntilTheTapThenTheFlyByLeadsIntoTheCountdown()
    {
        LaunchOnMap();
        OpenRace();
        IntroCameraManager intro = PlayMan.IntroCamMan;
        Assert.True(Shown("RaceCanvas/TapToPlay"));
        EngineLoop.RunFrame();
        Assert.Equal(3, intro.allIntroCameras.Count);
        Assert.Same(intro.allIntroCameras[0].thisCam, CameraSetup.MainCamera);
        EngineLoop.RunFor(5f);
        Assert.Same(intro.allIntroCameras[1].thisCam, CameraSetup.MainCamera);
        Assert.False(intro.allIntroCameras[0].gameObject.activeSelf);

        Tap();
        Assert.False(Shown("RaceCanvas/TapToPlay"));
        Assert.Same(intro.nextPreRaceCamera.thisCamSetup.thisCamera, CameraSetup.MainCamera);
        EngineLoop.RunFrame();
        Assert.Empty(intro.GetComponentsInChildren<IntroCamera>(true));
        Vector3 from = intro.nextPreRaceCamera.transform.position;
        EngineLoop.RunFor(1f);
        Assert.NotEqual(from, intro.nextPreRaceCamera.transform.position);
        Assert.Equal(RaceStates.ReadyToRace, State);
        Assert.True(Play.Until(() => State == RaceStates.Pre_Race, 1.5f));
        Assert.Same(PlayMan.GameCamera, CameraSetup.MainCamera);
        AssertNoErrors();
    }

    [Fact]
    public void TheCrashCameraFollowsTheWreckAndDevCamerasFollowTheCar()
    {
        LaunchOnMap();
        SpeedwayGameManager.Instance.doDevBuild = true;
        OpenRace();
        StartRace();
        Vector3 raceCamera = CameraSetup.MainCamera.transform.position;
        Drive(turn: false);
        CrashFollowCamera crashCam = PlayMan.CrashCamMan.currentCamera;
        Assert.Same(crashCam.thisCamera.thisCamera, CameraSetup.MainCamera);
        Assert.Same(Car.gameObject, crashCam.crashFollowObj);
        EngineLoop.RunFor(1f);
        Assert.True(Vector3.Distance(crashCam.transform.position, crashCam.LookTarget.position) < 40f);

        Click("RaceCanvas/DevPanel/TopDownCameraButton");
        TopDownCamera topDown = UnityEngine.Object.FindObjectOfType<TopDownCamera>();
        Assert.Same(topDown.thisCamera.thisCamera, CameraSetup.MainCamera);
        Assert.Equal(Car.transform.position, topDown.transform.position);
        Click("RaceCanvas/DevPanel/FirstPersonCameraButton");
        FirstPersonCamera firstPerson = UnityEngine.Object.FindObjectOfType<FirstPersonCamera>();
        Assert.Same(firstPerson.thisCamera.thisCamera, CameraSetup.MainCamera);
        Assert.Equal(Car.vehicleArrangement.transform.position, firstPerson.transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void ARunSavedToTheReplayFileIsReadBackForItsSprint()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        EngineLoop.RunFor(1f);
        ReplayDataSaveLoad replays = PlayMan.ScoreMan.replaySaveLoad;
        int points = PlayMan.GhostCarMan.replayRecorder.allSimpleReplayPoints.Count;
        replays.SaveSprintReplayData(1);
        replays.SaveSprintReplayData(1);
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/SprintReplays.json"));

        replays.allReplayData = new AllReplayData();
        replays.ReadSprintReplayData(1);
        Assert.Single(replays.allReplayData.allSprintReplayData);
        Assert.Equal(points, replays.currentSprintReplayData.allSimpleDataPoints.Length);
        Assert.Equal(PlayMan.GhostCarMan.replayRecorder.allSimpleReplayPoints[0].pointPos, replays.ghostData.allSimpleDataPoints[0].pointPos);
        replays.ReadSprintReplayData(2);
        Assert.Null(replays.currentSprintReplayData);
        AssertNoErrors();
    }

    [Fact]
    public void AHeadToHeadEventRacesTheSavedBestRunOnTheOtherLane()
    {
        LaunchOnMap();
        var run = new GhostData { uniqueTrackId = 1, finishTime = 16.5f, startLane = GameStartLane.Left };
        run.dataPoints = new[]
        {
            new SimpleReplayDataPoint { timePoint = 0f, changedVehicleState = VehicleState.Accelerating, pointPos = new Vector3(18.5f, 0.5f, 42.8f), pointRotation = Quaternion.identity },
            new SimpleReplayDataPoint { timePoint = 4f, changedVehicleState = VehicleState.None, pointPos = new Vector3(18.5f, 0.5f, 170f), pointRotation = Quaternion.identity },
            new SimpleReplayDataPoint { timePoint = 16.5f, changedVehicleState = VehicleState.Finished, pointPos = new Vector3(60f, 0.5f, 481f), pointRotation = Quaternion.identity },
        };
        StickPlayerPrefs.SetString("pb_GhostData_1", JsonUtility.ToJson(run));

        SpeedwayGameManager.Instance.sceneMan.PlaySpecialEvent("se_h2h_1");
        Assert.True(Play.Until(() => PlayMan != null && State == RaceStates.ReadyToRace, 20f));
        Assert.Equal(16.5f, Events.m_h2hPBGhost.finishTime);
        Assert.Equal(GameStartLane.Right, Events.startLane);
        Assert.True(PlayMan.GhostCarMan.replayRecorder.wasRightStart);
        StartRace();
        EngineLoop.RunFor(2f);
        Assert.InRange(PlayMan.TrackManager.GarageMan.GhostVehicleController_1.transform.position.z, 42.8f + 127.2f * 0.4f, 42.8f + 127.2f * 0.6f);
        AssertNoErrors();
    }

    [Fact]
    public void CollectingPlaysTheCollectButtonsAnimationBeforeTheMapLoads()
    {
        LaunchOnMap();
        OpenRace();
        FinishIn(15f);
        Transform collect = Find(GameOver + "VictoryPanel/TrackVictory/CollectButton").transform;
        Click(GameOver + "VictoryPanel/TrackVictory/CollectButton");
        Assert.False(collect.GetComponent<UnityEngine.UI.Button>().interactable);
        EngineLoop.RunFor(0.2f);
        Assert.InRange(collect.localScale.x, 0.81f, 0.99f);
        EngineLoop.RunFor(0.4f);
        Assert.Equal(0.8f, collect.localScale.x, 3);
        Assert.True(SpeedwayGameManager.Instance.sceneMan.isAsyncLoading);
        AssertNoErrors();
    }

    /// <summary>A panel under the parent, whose animation slides it up from below in half a second.</summary>
    static SprintUIAnimationScript SlidingPanel(Transform parent)
    {
        var panel = new GameObject("Panel", typeof(RectTransform));
        panel.transform.SetParent(parent, false);
        SprintUIAnimationScript slide = panel.AddComponent<SprintUIAnimationScript>();
        slide.moveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        slide.doMove = true;
        slide.thisRectTransform = (RectTransform)panel.transform;
        slide.fromPos = new Vector2(0f, -500f);
        slide.toPos = Vector2.zero;
        slide.animationTimer = 0.5f;
        return slide;
    }

    [Fact]
    public void AScreenShowsWithItsAnimationAndItsButtonsWaitUntilItHasPlayed()
    {
        GameObject root = Play.Scene(typeof(SprintUIScreen))[0];
        SprintUIScreen screen = root.GetComponent<SprintUIScreen>();
        var button = new GameObject("Button", typeof(RectTransform)).AddComponent<UnityEngine.UI.Button>();
        screen.allButtonsToDisableDuringAnimations = new[] { button };
        screen.disableWithAnimation = true;
        SprintUIAnimationScript slide = screen.screenAnimation = SlidingPanel(root.transform);
        root.SetActive(false);

        screen.EnableUIScreen();
        Assert.True(root.activeSelf);
        Assert.False(button.interactable);
        EngineLoop.RunFor(0.25f);
        Assert.InRange(slide.thisRectTransform.anchoredPosition.y, -400f, -100f);
        Assert.False(button.interactable);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0f, slide.thisRectTransform.anchoredPosition.y, 3);
        Assert.True(button.interactable);

        screen.DisableUIScreen();
        Assert.True(root.activeSelf);
        EngineLoop.RunFor(0.6f);
        Assert.False(root.activeSelf);
        Assert.InRange(slide.thisRectTransform.anchoredPosition.y, -500f, -400f);
    }

    [Fact]
    public void AHiddenAnimationBegunForItsWakeUpActivatesAndPlays()
    {
        Play.Scene();
        SprintUIAnimationScript slide = SlidingPanel(null);
        slide.activateOnBegin = true;
        slide.gameObject.SetActive(false);

        slide.BeginAnimation(true);
        Assert.True(slide.gameObject.activeSelf);
        EngineLoop.RunFor(0.25f);
        Assert.InRange(slide.thisRectTransform.anchoredPosition.y, -400f, -100f);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0f, slide.thisRectTransform.anchoredPosition.y, 3);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AnAnimationWithAnEmptySlotInItsCompletionListStillCompletes(bool pingPong, bool passFinalValues)
    {
        Play.Scene();
        SprintUIAnimationScript slide = SlidingPanel(null);
        slide.doPingPong = pingPong;
        slide.passFinalValues = passFinalValues;
        slide.disableOnComplete = true;
        slide.animationsOnComplete.Add(null);

        slide.BeginAnimation();
        EngineLoop.RunFor(pingPong ? 1.2f : 0.6f);
        Assert.False(slide.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void TheTraderHelperOpensLargeWithTheMapOnceThenSmallAndFolds()
    {
        LaunchOnMap("PlayerExperience=500");
        HelperPanelUI helper = MetaMapManager.Instance.mapUIMan.helperPanel;
        Assert.True(helper.gameObject.activeSelf);
        Assert.True(helper.maxPanel.displayObj.activeSelf);
        Assert.False(helper.minPanel.displayObj.activeSelf);
        Assert.StartsWith("Swap the tiles", helper.maxPanel.helperText.text);
        Assert.True(helper.maxPanel.overlayObj.activeSelf);
        Assert.True(StickPlayerPrefs.HasKey("HelperFirstRun_map_trader"));

        helper.CheckHelperForActivatedScreen("map");
        Assert.True(helper.minPanel.displayObj.activeSelf);
        Assert.Equal("The tile trader is open!", helper.minPanel.helperText.text);
        helper.MaximiseHelper();
        Assert.True(helper.maxPanel.displayObj.activeSelf);
        Assert.False(helper.minPanel.displayObj.activeSelf);
        helper.MinimiseHelper();
        Assert.True(helper.minPanel.displayObj.activeSelf);

        helper.CheckHelperForActivatedScreen("city");
        Assert.False(helper.gameObject.activeSelf);
    }

    [Fact]
    public void ARookieSeesNoHelperAndTheStartupPromptClosesWithNothingToShow()
    {
        LaunchOnMap();
        HelperPanelUI helper = MetaMapManager.Instance.mapUIMan.helperPanel;
        helper.CheckHelperForActivatedScreen("map");
        Assert.False(helper.gameObject.activeSelf);
        Assert.False(Find("GamePrompt").activeSelf);
    }

    [Theory]
    [InlineData(2, true)]
    [InlineData(1, false)]
    public void AMinimumVersionFromTheServerAboveTheInstalledOneShowsTheCompulsoryUpdate(int minimumVersion, bool shown)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        UpdateGameRemoteConfig lastLaunch = RemoteConfig.UpdateGameConfigData;
        Host.Start();
        Assert.True(Play.Until(() => RemoteConfig.UpdateGameConfigData != lastLaunch, 10f));
        try
        {
            Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(new System.Collections.Generic.Dictionary<string, object> { { "MinimumVersion", minimumVersion } });
            Assert.True(Play.Until(() => Find("GamePrompt") != null, 20f));
            Assert.Equal(shown, Find("GamePrompt").activeSelf);
            Assert.Equal(shown, Shown("GamePrompt/CompulsoryUpdatePrompt(Clone)"));
        }
        finally
        {
            Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(new System.Collections.Generic.Dictionary<string, object> { { "MinimumVersion", 0 } });
        }
    }

    [Fact]
    public void HitParticlesClearThemselvesAwayOnceTheyHavePlayed()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        Drive(turn: false);
        float start = Time.time;
        GameObject hit = UnityEngine.Object.Instantiate(PlayMan.ParticleCollisionSettings.GetCollisionPrefab(CollisionGroup.Barrier), Car.transform.position, Quaternion.identity, PlayMan.spawnCleanerTransform);
        EngineLoop.RunFrame();
        Assert.True(hit.activeInHierarchy);
        Assert.True(Play.Until(() => hit == null, 10f));
        Assert.InRange(Time.time - start, 4.9f, 5.1f);
        AssertNoErrors();
    }

    [Fact]
    public void ThePropOnTheTrackIsSmashedByTheCarAndGoneSoonAfter()
    {
        LaunchOnMap();
        OpenRace(52);
        GameObject prop = PlayMan.TrackManager.GetComponentInChildren<PointsOnCollision>().gameObject;
        StartRace();

        Drive(until: () => Car.transform.position.z > prop.transform.position.z + 5f);
        Assert.True(prop != null);
        Assert.Equal(RaceStates.Racing, State);
        Assert.True(Play.Until(() => prop == null, 6f));
        AssertNoErrors();
    }

    [Fact]
    public void ACarHeldBackInTheHotLapZoneShowsTheDamageUntilItCrashes()
    {
        LaunchOnMap();
        OpenRace(52);
        HotLapDamager zone = PlayMan.TrackManager.GetComponentInChildren<HotLapDamager>();
        StartRace();
        Swipe(0, -300);
        Swipe(0, -300);
        Assert.Equal(1, Car.currentGearLevel);

        Drive(shift: false, until: () => zone.playerInside);
        EngineLoop.RunFor(1f);
        Assert.True(Shown("RaceCanvas/HotLapDamage/DamageImage"));
        Assert.Equal(1f, PlayMan.gameHudObj.GetComponent<GameHUDDisplay>().speedFillImage.material.color.a);
        Assert.InRange(zone.hotLapManager.damageSpriteObj.color.a, 0.1f, 0.25f);
        Assert.Equal(RaceStates.Racing, State);
        Assert.True(Play.Until(() => State == RaceStates.Crashed, 2f));
        Assert.True(zone.playerInside);
        AssertNoErrors();
    }

    [Fact]
    public void ARestartAfterAHotLapCrashRunsWithoutTheWallAndTheZoneCrashesTheCarAgain()
    {
        LaunchOnMap();
        OpenRace(52);
        StartRace();
        Swipe(0, -300);
        Swipe(0, -300);
        Drive(shift: false);
        Assert.Equal(RaceStates.Crashed, State);

        Click(GameOver + "CrashPanels/CrashPanel/CrashRestartPanel/RestartButton");
        Assert.True(Play.Until(() => State == RaceStates.Racing, 8f));
        GameObject wall = Find("RaceCanvas/HotLapDamage").GetComponent<HotLapCrashHandler>().tempForcedCrashObj;
        Assert.Same(Car.transform, wall.transform.parent);
        Assert.False(wall.activeSelf);
        Assert.False(Shown("RaceCanvas/HotLapDamage/DamageImage"));

        Swipe(0, -300);
        Swipe(0, -300);
        Drive(shift: false);
        Assert.Equal(RaceStates.Crashed, State);
        Assert.True(wall.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void TheRouteIsFollowedTileByTileAndFinishesPastTheLastTilesFarSide()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        TrackManager track = PlayMan.TrackManager;
        var route = track.RouteMan.routeByTileCoords;
        Vector3 lift = Vector3.up * 0.5f;

        Car.transform.position = track.TileCenter(route[route.Count - 1]) + lift;
        EngineLoop.RunFrame();
        Assert.Equal(0, track.RouteMan.currentPlayerPosIndex);

        for (int i = 1; i < route.Count; i++)
        {
            Car.transform.position = track.TileCenter(route[i]) + lift;
            EngineLoop.RunFrame();
            Assert.Equal(i, track.RouteMan.currentPlayerPosIndex);
            Assert.Equal(RaceStates.Racing, State);
        }
        Assert.Same(track.PlayerCurrentPiece, track.GetComponentsInChildren<TrackGridPiece>()[route.Count - 1]);
        Car.transform.position = track.TileCenter(route[route.Count - 1]) + TrackRouteData.GetUnityDirection(route[route.Count - 1].Direction) * (track.tileSize * 0.5f + 1f) + lift;
        EngineLoop.RunFrame();
        Assert.Equal(RaceStates.Race_Complete, State);
        Assert.Equal(PlayMan.ScoreMan.FinishTime, PlayMan.ScoreMan.CurrentTime);
    }

    [Fact]
    public void ThePlaceCountsTheGhostsFurtherAlongTheRoute()
    {
        LaunchOnMap();
        OpenRace();
        StartRace();
        TrackManager track = PlayMan.TrackManager;
        GameHUDDisplay hud = PlayMan.gameHudObj.GetComponent<GameHUDDisplay>();
        VehicleMovement ghost = track.GarageMan.GhostVehicleController_1;
        EngineLoop.RunFor(1.5f);
        Assert.Equal("1st", hud.racePositionText.text);

        Car.transform.position = track.TileCenter(track.RouteMan.routeByTileCoords[1]) + Vector3.up * 0.5f;
        Car.canMove = false;
        Assert.True(Play.Until(() => ghost.transform.position.z > Car.transform.position.z + 1f, 5f));
        Car.canMove = true;
        EngineLoop.RunFrame();
        Assert.Equal(2, track.GetPlayerRacePosition());
        Assert.Equal("2nd", hud.racePositionText.text);
    }
}
