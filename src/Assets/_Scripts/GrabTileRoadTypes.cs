public enum GrabTileRoadTypes
{
    Straight_East = 1,
    Straight_North = 2,
    Corner_North = 3,
    Corner_East = 4,
    Corner_South = 5,
    Corner_West = 6,
    Branch_East_Right = 13
}
