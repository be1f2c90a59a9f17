using UnityEngine;

public class GrabbableTile : MonoBehaviour
{
    public GrabTileRoadTypes thisTileType;
    public GrabTileSurfaceTypes thisSurfaceType;
}
