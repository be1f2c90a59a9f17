using UnityEngine;

/// <summary>
/// One ghost car: its replayer, and the ghost vehicle (a copy of the player's vehicle) that the replay moves.
/// </summary>
public class GhostCarReplayer : MonoBehaviour
{
    public ReplayReplayer repReplayer;

    [System.NonSerialized]
    public VehicleMovement ghostVMover;
    [System.NonSerialized]
    public FollowAndDriftPFXController ghostVPFXController;
    [System.NonSerialized]
    public bool ghostCarPlaying;

    /// <summary>The ghost will replay this run.</summary>
    public void SetupGhost(SimpleReplayDataPoint[] replayData)
    {
        repReplayer.StopGhostReplay();
        repReplayer.SetGhostReplayData(replayData);
    }

    public void PlayGhost()
    {
        if (ghostVMover == null)
            return;

        repReplayer.GhostCarReplayer = ghostVMover;
        repReplayer.PlayGhostReplay();
        ghostCarPlaying = true;
    }

    public void StopGhost()
    {
        repReplayer.StopGhostReplay();
        ghostCarPlaying = false;
    }

    /// <summary>The player watches the race's replay with the ghost driving beside it.</summary>
    public void WatchReplayWithGhost()
    {
        if (ghostVMover != null)
            ghostVMover.gameObject.SetActive(true);

        ghostCarPlaying = true;
    }
}
