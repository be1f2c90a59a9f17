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
}
