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
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        StickPlayerPrefs.SetInt("SprintUnlocked_1", 1);
        foreach (string pair in savedInts) StickPlayerPrefs.SetInt(pair.Split('=')[0], int.Parse(pair.Split('=')[1]));
        StickPlayerPrefs.Save();
        Host.Start();
        Assert.True(Play.Until(OnMap));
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

    internal static void Click(string path) { Host.Execute("click " + path); }

    internal const string GameOver = "RaceCanvas/GameOverUI/";

    [Fact]
    public void RaceButtonLoadsTheRaceThroughItsStatesToTheStart()
    {
        LaunchOnMap();
        OpenRace();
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
}
