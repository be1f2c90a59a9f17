using UnityEngine;

/// <summary>
/// One road line drawn on a grab tile. The earningFrom_ values mark which way through the tile the line carries
/// (Earning for the pair of sides it joins); earningState is how it is drawn now.
/// </summary>
[System.Serializable]
public class IdleEarnIndicator
{
    public Renderer lineMeshRendererForConnection;
    public LineConnectionState earningState;

    public EarningDirectionStatus earningFrom_East_To_North;
    public EarningDirectionStatus earningFrom_East_To_South;
    public EarningDirectionStatus earningFrom_East_To_West;
    public EarningDirectionStatus earningFrom_North_To_South;
    public EarningDirectionStatus earningFrom_West_To_North;
    public EarningDirectionStatus earningFrom_West_To_South;

    /// <summary>
    /// The line of one way through a tile, drawn by a renderer under the tile.
    /// </summary>
    public static IdleEarnIndicator ForDirection(TileConnectionDirection direction, Transform tile)
    {
        GameObject line = new GameObject("Line_" + direction.directionIn + "_" + direction.directionOut);
        line.transform.SetParent(tile, false);

        IdleEarnIndicator indicator = new IdleEarnIndicator();
        indicator.lineMeshRendererForConnection = line.AddComponent<MeshRenderer>();
        indicator.earningFrom_East_To_North = Status(direction, Direction.Right, Direction.Up);
        indicator.earningFrom_East_To_South = Status(direction, Direction.Right, Direction.Down);
        indicator.earningFrom_East_To_West = Status(direction, Direction.Right, Direction.Left);
        indicator.earningFrom_North_To_South = Status(direction, Direction.Up, Direction.Down);
        indicator.earningFrom_West_To_North = Status(direction, Direction.Left, Direction.Up);
        indicator.earningFrom_West_To_South = Status(direction, Direction.Left, Direction.Down);
        return indicator;
    }

    static EarningDirectionStatus Status(TileConnectionDirection direction, Direction a, Direction b)
    {
        bool joins = (direction.directionIn == a && direction.directionOut == b) || (direction.directionIn == b && direction.directionOut == a);
        return joins ? EarningDirectionStatus.Earning : EarningDirectionStatus.None;
    }
}
