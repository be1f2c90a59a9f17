using UnityEngine;

/// <summary>
/// A tile of the race track laid on the track grid: its ground and the barriers on its closed sides.
/// </summary>
public class TrackPieceBase : MonoBehaviour
{
    public int hAxis, vAxis;

    [Tooltip("Height of the barriers around the tile")]
    public float barrierHeight = 3f;
    [Tooltip("Thickness of the barriers around the tile")]
    public float barrierThickness = 1f;

    /// <summary>
    /// Lays the tile at its grid place: a ground box whose top is at y 0, and a crash barrier on each side that is
    /// not one of the open sides.
    /// </summary>
    public void BuildPiece(int h, int v, float tileSize, params Direction[] openSides)
    {
        hAxis = h;
        vAxis = v;
        transform.position = new Vector3((h + 0.5f) * tileSize, 0f, (v + 0.5f) * tileSize);

        BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.transform.SetParent(transform, false);
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(tileSize, 1f, tileSize);

        for (int i = 0; i < 4; i++)
        {
            Direction side = (Direction)i;
            if (System.Array.IndexOf(openSides, side) >= 0)
                continue;

            Vector3 outward = TrackRouteData.GetUnityDirection(side);
            BoxCollider barrier = new GameObject("Barrier_" + side).AddComponent<BoxCollider>();
            barrier.gameObject.tag = "CrashColliders";
            barrier.transform.SetParent(transform, false);
            barrier.center = outward * (tileSize - barrierThickness) * 0.5f + Vector3.up * barrierHeight * 0.5f;
            barrier.size = outward.x != 0f ? new Vector3(barrierThickness, barrierHeight, tileSize) : new Vector3(tileSize, barrierHeight, barrierThickness);
        }
    }
}
