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
    [Tooltip("Seconds a vehicle can stay in a hot lap zone before it crashes")]
    public float hotLapTime = 1.5f;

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

    /// <summary>
    /// Puts on the tile what its route data places there: a smashable prop standing in the middle, and a hot lap zone
    /// over the whole tile that damages the player's vehicle the longer it stays inside.
    /// </summary>
    public void PlaceTrackObjects(TrackRouteData tile, float tileSize, HotLapCrashHandler hotLapManager)
    {
        if (tile.smashableProp)
        {
            GameObject prop = new GameObject("SmashableProp", typeof(BoxCollider), typeof(Rigidbody), typeof(PointsOnCollision));
            prop.transform.SetParent(transform, false);
            prop.transform.localPosition = Vector3.up * 0.5f;
            //wide enough to stand in both lanes
            prop.GetComponent<BoxCollider>().size = new Vector3(5f, 1f, 5f);
        }

        if (tile.hotLapZone)
        {
            BoxCollider zone = new GameObject("HotLapZone").AddComponent<BoxCollider>();
            zone.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            zone.transform.SetParent(transform, false);
            zone.isTrigger = true;
            zone.center = Vector3.up * barrierHeight * 0.5f;
            zone.size = new Vector3(tileSize, barrierHeight, tileSize);
            HotLapDamager damager = zone.gameObject.AddComponent<HotLapDamager>();
            damager.hotLapManager = hotLapManager;
            damager.timeToDestruction = hotLapTime;
        }
    }
}
