[System.Serializable]
public class GrabTilePieceItem
{
    public string stringID;
    public ResourceRoadTerrainData RoadData;
    public GrabTileSurfaceTypes thisSurfType;
    public GrabTileRoadTypes thisRoadType;
    public UnityEngine.GameObject associatedObj;

    public int totalTiles;
    public int placedTiles;
    public int numberOfStoredTiles;
    public bool hasNewTiles;
}
