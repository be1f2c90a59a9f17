public enum GrabTileRoadTypes
{
    Straight_East = 1,
    Corner_North,
    Corner_South,
    Corner_East,
    Corner_West
}
