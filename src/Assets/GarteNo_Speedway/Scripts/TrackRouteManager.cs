using System.Collections.Generic;

/// <summary>
/// The race's route by tile coordinates and how far along it the player is.
/// </summary>
[System.Serializable]
public class TrackRouteManager
{
    [System.NonSerialized]
    public int currentPlayerPosIndex;
    [System.NonSerialized]
    public List<TrackRouteData> routeByTileCoords = new List<TrackRouteData>();

    public void SetupRoute(List<TrackRouteData> route)
    {
        routeByTileCoords = route;
        currentPlayerPosIndex = 0;
    }

    /// <summary>The route index of the tile at the grid coordinates, searching from an index on; -1 if the tile
    /// is not on the route.</summary>
    public int GetRouteIndex(int hAxis, int vAxis, int fromIndex = 0)
    {
        for (int i = System.Math.Max(fromIndex, 0); i < routeByTileCoords.Count; i++)
        {
            if (routeByTileCoords[i].hAxis == hAxis && routeByTileCoords[i].vAxis == vAxis)
                return i;
        }
        return -1;
    }

    /// <summary>The direction the route enters a tile by (the start tile is entered in its own direction).</summary>
    public Direction GetEntryDirection(int index)
    {
        return index > 0 ? routeByTileCoords[index - 1].Direction : routeByTileCoords[0].Direction;
    }
}
