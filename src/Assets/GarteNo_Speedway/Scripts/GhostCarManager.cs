using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race's ghosts: the player's replay recorder and up to three ghost cars, each replaying an opponent's run.
/// </summary>
public class GhostCarManager : MonoBehaviour
{
    public ReplayRecorder replayRecorder;

    //one replayer for each ghost, made with the manager
    [System.NonSerialized]
    public GhostCarReplayer ghost1Replayer;
    [System.NonSerialized]
    public GhostCarReplayer ghost2Replayer;
    [System.NonSerialized]
    public GhostCarReplayer ghost3Replayer;

    private readonly List<GhostCarReplayer> activeGhosts = new List<GhostCarReplayer>();

    private void Awake()
    {
        ghost1Replayer = CreateGhostReplayer("Ghost1Replayer");
        ghost2Replayer = CreateGhostReplayer("Ghost2Replayer");
        ghost3Replayer = CreateGhostReplayer("Ghost3Replayer");
    }

    GhostCarReplayer CreateGhostReplayer(string replayerName)
    {
        GameObject replayerObj = new GameObject(replayerName);
        replayerObj.transform.SetParent(transform, false);
        GhostCarReplayer ghost = replayerObj.AddComponent<GhostCarReplayer>();
        ghost.repReplayer = replayerObj.AddComponent<ReplayReplayer>();
        return ghost;
    }

    /// <summary>
    /// Stops the ghosts of a previous run; the recorder records the player's vehicle.
    /// </summary>
    public void ResetGhosts()
    {
        replayRecorder.playerObject = SprintGameplayManager.Instance.TrackManager.VehicleMovement.gameObject;

        GhostCarReplayer[] all = { ghost1Replayer, ghost2Replayer, ghost3Replayer };
        for (int i = 0; i < all.Length; i++)
            all[i].StopGhost();

        activeGhosts.Clear();
    }

    /// <summary>
    /// Makes a ghost car for each opponent run of the race and hands it its replay, then puts it on the start line
    /// (called once the player's vehicle is placed).
    /// </summary>
    public void SetupGhostVehicles()
    {
        GarageManager garageMan = SprintGameplayManager.Instance.TrackManager.GarageMan;
        RaceTrackData track = SprintGameplayManager.Instance.TrackManager.currentTrackData;
        EventsManager eventsMan = SpeedwayGameManager.Instance.eventsMan;

        activeGhosts.Clear();

        if (SprintGameplayManager.Instance.isPVPMode)
        {
            garageMan.SetupPVPGhostVehicle();
            AddGhost(ghost1Replayer, eventsMan.m_h2hPBGhost != null ? eventsMan.m_h2hPBGhost.dataPoints : null);
        }
        else
        {
            ResourceSprintData sprintData = eventsMan.activeSprintData;
            if (sprintData.RaceFormat == RaceFormats.Head_to_Head || sprintData.RaceFormat == RaceFormats.Elimination_Race)
            {
                //one opponent, racing the time the player has to beat
                SimpleReplayDataPoint[] opponent = eventsMan.m_h2hPBGhost != null && eventsMan.m_h2hPBGhost.dataPoints != null && eventsMan.m_h2hPBGhost.dataPoints.Length > 1
                    ? eventsMan.m_h2hPBGhost.dataPoints : sprintData.ReplayData1;
                garageMan.SetupGhostVehicle();
                AddGhost(ghost1Replayer, opponent);
            }
            else
            {
                garageMan.SetupGhostVehicle();
                AddGhost(ghost1Replayer, sprintData.ReplayData1);
                garageMan.SetupGhostVehicle();
                AddGhost(ghost2Replayer, sprintData.ReplayData2);
            }
        }

        for (int i = 0; i < activeGhosts.Count; i++)
            activeGhosts[i].ghostVMover.PlaceAtStartPos(track.raceStartPosition, track.TrackRoute[0].Direction);
    }

    void AddGhost(GhostCarReplayer ghost, SimpleReplayDataPoint[] replayData)
    {
        if (replayData == null || replayData.Length < 2)
            return;

        ghost.SetupGhost(replayData);
        activeGhosts.Add(ghost);
    }

    /// <summary>The ghosts leave the start line and replay their runs.</summary>
    public void PlayGhosts()
    {
        for (int i = 0; i < activeGhosts.Count; i++)
            activeGhosts[i].PlayGhost();
    }
}
