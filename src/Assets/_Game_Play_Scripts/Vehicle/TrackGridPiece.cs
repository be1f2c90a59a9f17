using UnityEngine;

/// <summary>
/// A tile of the race's route: its place in the route and the surface the vehicles drive on.
/// </summary>
public class TrackGridPiece : TrackPieceBase
{
    public TrackSurfaceTypes surfaceType;
    public int routeIndex;
}
