using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the race track from the track data (a route of grid tiles), follows the player and the ghosts along it,
/// hands the player's vehicle the corners and surfaces ahead, and finishes the race at the end of the route.
/// </summary>
public class TrackManager : MonoBehaviour
{
    [Header("References")]
    public GarageManager GarageMan;
    public VehicleMovement VehicleMovement;
    public TrackRouteManager RouteMan;
    public HotLapCrashHandler HotLapMan;

    [Header("Track Grid")]
    [Tooltip("Width and length of a track tile")]
    public float tileSize = 40f;
    [Tooltip("How far into the start tile the vehicles start")]
    public float startInset = 2f;

    [System.NonSerialized]
    public RaceTrackData currentTrackData;
    [System.NonSerialized]
    public TrackGridPiece PlayerCurrentPiece;

    private readonly List<TrackGridPiece> trackPieces = new List<TrackGridPiece>();
    private Transform trackRoot;
    private readonly int[] ghostPosIndex = new int[4];
    private bool trackingPlayer;

    /// <summary>
    /// Lays the tiles of the track's route with their grounds, barriers, props and hot lap zones; the start is near the
    /// back of the first tile.
    /// </summary>
    public void LoadTrack(int trackID)
    {
        ResourceTrackData trackData = StickJsonData.Tracks.GetDataID<ResourceTrackData>(trackID);

        trackingPlayer = false;
        if (trackRoot != null)
            Destroy(trackRoot.gameObject);
        trackPieces.Clear();

        trackRoot = new GameObject("Track_" + trackID).transform;
        trackRoot.SetParent(transform, false);

        currentTrackData = new RaceTrackData();
        currentTrackData.trackID = trackID;
        currentTrackData.TrackRoute = new List<TrackRouteData>(trackData.TrackRoute);
        RouteMan.SetupRoute(currentTrackData.TrackRoute);

        List<TrackRouteData> route = currentTrackData.TrackRoute;
        int maxH = 0, maxV = 0;
        for (int i = 0; i < route.Count; i++)
        {
            TrackGridPiece piece = new GameObject("Tile_" + i).AddComponent<TrackGridPiece>();
            piece.transform.SetParent(trackRoot, false);
            piece.gameObject.AddComponent<CollisionParticleHit>();
            piece.surfaceType = route[i].surfaceType;
            piece.routeIndex = i;

            //open where the route comes in and where it leaves
            Direction entrySide = Opposite(RouteMan.GetEntryDirection(i));
            piece.BuildPiece(route[i].hAxis, route[i].vAxis, tileSize, entrySide, route[i].Direction);
            piece.PlaceTrackObjects(route[i], tileSize, HotLapMan);
            trackPieces.Add(piece);

            maxH = Mathf.Max(maxH, route[i].hAxis);
            maxV = Mathf.Max(maxV, route[i].vAxis);
        }

        //past the finish line the vehicles run out onto a tile closed on its other sides
        TrackRouteData finishTile = route[route.Count - 1];
        Vector3 runOffStep = TrackRouteData.GetUnityDirection(finishTile.Direction);
        TrackPieceBase runOff = new GameObject("RunOff").AddComponent<TrackPieceBase>();
        runOff.transform.SetParent(trackRoot, false);
        runOff.BuildPiece(finishTile.hAxis + (int)runOffStep.x, finishTile.vAxis + (int)runOffStep.z, tileSize, Opposite(finishTile.Direction));

        currentTrackData.raceStartPosition = TileCenter(route[0]) - TrackRouteData.GetUnityDirection(route[0].Direction) * (tileSize * 0.5f - startInset);

        SprintGameplayManager.Instance.CrashCamMan.TrackLimit = new Vector3((maxH + 1) * tileSize, SprintGameplayManager.Instance.CrashCamMan.maxCameraHeight, (maxV + 1) * tileSize);

        PlayerCurrentPiece = trackPieces[0];
        for (int i = 0; i < ghostPosIndex.Length; i++)
            ghostPosIndex[i] = 0;
    }

    public Vector3 TileCenter(TrackRouteData tile)
    {
        return new Vector3((tile.hAxis + 0.5f) * tileSize, 0f, (tile.vAxis + 0.5f) * tileSize);
    }

    static Direction Opposite(Direction direction)
    {
        return (Direction)(((int)direction + 2) % 4);
    }

    /// <summary>The race is on: the player is followed along the route from the start tile.</summary>
    public void BeginTracking()
    {
        trackingPlayer = true;
        EnterTile(0);
    }

    public void StopTracking()
    {
        trackingPlayer = false;
    }

    private void FixedUpdate()
    {
        if (currentTrackData == null)
            return;

        if (trackingPlayer)
            TrackPlayer();

        TrackGhost(GarageMan.GhostVehicleController_1, 1);
        TrackGhost(GarageMan.GhostVehicleController_2, 2);
        TrackGhost(GarageMan.GhostVehicleController_3, 3);
    }

    void TrackPlayer()
    {
        Vector3 pos = VehicleMovement.transform.position;
        List<TrackRouteData> route = RouteMan.routeByTileCoords;
        int next = RouteMan.currentPlayerPosIndex + 1;

        if (next < route.Count && route[next].hAxis == Mathf.FloorToInt(pos.x / tileSize) && route[next].vAxis == Mathf.FloorToInt(pos.z / tileSize))
        {
            EnterTile(next);
        }
        else if (RouteMan.currentPlayerPosIndex == route.Count - 1)
        {
            //the finish line is the far side of the last tile
            TrackRouteData last = route[route.Count - 1];
            if (Vector3.Dot(pos - TileCenter(last), TrackRouteData.GetUnityDirection(last.Direction)) >= tileSize * 0.5f)
                FinishRace();
        }
    }

    /// <summary>
    /// The player reached a tile: its surface is applied and the vehicle is told whether the tile after it is a
    /// corner (and which way) or straight.
    /// </summary>
    void EnterTile(int index)
    {
        RouteMan.currentPlayerPosIndex = index;
        PlayerCurrentPiece = trackPieces[index];
        VehicleMovement.UpdateTilePos(PlayerCurrentPiece);

        List<TrackRouteData> route = RouteMan.routeByTileCoords;
        if (index + 1 < route.Count)
        {
            Direction into = route[index].Direction;
            Direction outOf = route[index + 1].Direction;
            if (outOf == into)
                VehicleMovement.UpcomingStraight();
            else if ((int)outOf == ((int)into + 3) % 4)
                VehicleMovement.UpcomingLeft(outOf);
            else
                VehicleMovement.UpcomingRight(outOf);
        }

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obGameMan != null)
            SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckRouteUpdate(index);
    }

    void FinishRace()
    {
        trackingPlayer = false;
        SprintGameplayManager.Instance.ScoreMan.EndPlayerScoring();
        SprintGameplayManager.Instance.RaceStateManager.InRaceComplete();
    }

    void TrackGhost(VehicleMovement ghost, int ghostNum)
    {
        if (ghost == null || !ghost.canMove)
            return;

        Vector3 pos = ghost.transform.position;
        UpdateGhostTilePos(Mathf.FloorToInt(pos.x / tileSize), Mathf.FloorToInt(pos.z / tileSize), ghostNum);
    }

    /// <summary>The ghost (1 to 3) is on the tile at these grid coordinates: the route's first such tile from the
    /// ghost's last one on, as a route may pass over a tile twice.</summary>
    public void UpdateGhostTilePos(int hAxis, int vAxis, int ghostNum)
    {
        int index = RouteMan.GetRouteIndex(hAxis, vAxis, ghostPosIndex[ghostNum]);
        if (index >= 0)
            ghostPosIndex[ghostNum] = index;
    }

    /// <summary>How far along the route a vehicle is, in tiles.</summary>
    float RouteProgress(int index, Vector3 pos)
    {
        TrackRouteData tile = RouteMan.routeByTileCoords[index];
        float along = Vector3.Dot(pos - TileCenter(tile), TrackRouteData.GetUnityDirection(tile.Direction)) / tileSize;
        return index + 0.5f + Mathf.Clamp(along, -0.5f, 0.5f);
    }

    /// <summary>The player's place in the race: 1 plus the ghosts ahead of the player.</summary>
    public int GetPlayerRacePosition()
    {
        float playerProgress = RouteProgress(RouteMan.currentPlayerPosIndex, VehicleMovement.transform.position);
        VehicleMovement[] ghosts = { GarageMan.GhostVehicleController_1, GarageMan.GhostVehicleController_2, GarageMan.GhostVehicleController_3 };

        int place = 1;
        for (int i = 0; i < ghosts.Length; i++)
        {
            if (ghosts[i] != null && RouteProgress(ghostPosIndex[i + 1], ghosts[i].transform.position) > playerProgress)
                place++;
        }
        return place;
    }
}
