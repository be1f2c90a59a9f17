using UnityEngine;

/// <summary>
/// One kind of road tile the player owns (a surface and a road shape): how many there are in total, how many sit
/// in the inventory and how many are placed on the map, and the tile object that is placed.
/// </summary>
[System.Serializable]
public class GrabTilePieceItem
{
    public string stringID;
    public GrabTileSurfaceTypes thisSurfType;
    public GrabTileRoadTypes thisRoadType;

    [Space]
    public int totalTiles;
    public int numberOfStoredTiles;
    public int placedTiles;
    public bool hasNewTiles;

    [Space]
    public GameObject associatedObj;
    public Sprite tileSprite;

    public ResourceRoadTerrainData RoadData
    {
        get { return StickJsonData.Roads.GetData<ResourceRoadTerrainData>(stringID); }
    }
}
