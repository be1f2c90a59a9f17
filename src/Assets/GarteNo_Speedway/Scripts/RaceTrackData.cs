using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The track laid for the race: where the vehicles start and the route of tiles from the start to the finish.
/// </summary>
public class RaceTrackData
{
    public int trackID;
    public Vector3 raceStartPosition;
    public List<TrackRouteData> TrackRoute = new List<TrackRouteData>();
}
