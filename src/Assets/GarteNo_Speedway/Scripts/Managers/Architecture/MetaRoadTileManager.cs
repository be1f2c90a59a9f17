using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The road tiles the player owns: one item per road tile of the game data, with how many the player has,
/// how many are placed on the map and how many wait in the inventory. Opens reward boxes through its gacha.
/// </summary>
public class MetaRoadTileManager : MonoBehaviour
{
    public GrabbableTile grabTilePrefab;
    public List<GrabTilePieceItem> allTileItems = new List<GrabTilePieceItem>();
    public GachaAlgorithm gachaAlgorithm = new GachaAlgorithm();

    public void SetupGrabTileData()
    {
        if (allTileItems.Count == 0)
        {
            BuildTileItems();
        }

        LoadAllTiles();

        if (StickPlayerPrefs.migrationOccured)
        {
            MapMigrator.MigrateMap();
        }
    }

    // each road tile gets its own tile object, kept inactive here, that the map copies when it places one
    void BuildTileItems()
    {
        grabTilePrefab.gameObject.SetActive(false);

        for (int i = 0; i < StickJsonData.Roads.DataCount; i++)
        {
            ResourceRoadTerrainData roadData = StickJsonData.Roads.GetData<ResourceRoadTerrainData>(i);

            GrabbableTile tileObj = Instantiate(grabTilePrefab, transform);
            tileObj.name = roadData.name;
            tileObj.thisTileType = roadData.RoadType;
            tileObj.thisSurfaceType = roadData.SurfaceType;

            GrabTilePieceItem item = new GrabTilePieceItem();
            item.stringID = roadData.name;
            item.thisSurfType = roadData.SurfaceType;
            item.thisRoadType = roadData.RoadType;
            item.associatedObj = tileObj.gameObject;
            allTileItems.Add(item);
        }
    }

    /// <summary>
    /// Reads how many of each tile the player owns; all of them are in the inventory until the map places them.
    /// </summary>
    public void LoadAllTiles()
    {
        for (int i = 0; i < allTileItems.Count; i++)
        {
            allTileItems[i].totalTiles = StickPlayerPrefs.GetInt("GrabTileTotal_" + allTileItems[i].stringID);
        }
        ResetTileLocations();
    }

    public void ResetTileLocations()
    {
        for (int i = 0; i < allTileItems.Count; i++)
        {
            allTileItems[i].placedTiles = 0;
            allTileItems[i].numberOfStoredTiles = allTileItems[i].totalTiles;
        }
    }

    public void AddNewTile(string tileID)
    {
        AddNewTile(GetGrabTilePieceForID(tileID));
    }

    public void AddNewTile(GrabTilePieceItem tileItem)
    {
        tileItem.totalTiles++;
        tileItem.numberOfStoredTiles++;
        tileItem.hasNewTiles = true;

        StickPlayerPrefs.SetInt("GrabTileTotal_" + tileItem.stringID, tileItem.totalTiles);
        StickPlayerPrefs.Save();

        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Tiles_Earned, 1);
    }

    public GrabTilePieceItem GetGrabTilePieceForID(string tileID)
    {
        return allTileItems.Find(x => x.stringID == tileID);
    }

    public int GetTotalTilesInInventory()
    {
        int total = 0;
        for (int i = 0; i < allTileItems.Count; i++)
        {
            total += allTileItems[i].numberOfStoredTiles;
        }
        return total;
    }

    public int GetTotalTilesUsed()
    {
        int total = 0;
        for (int i = 0; i < allTileItems.Count; i++)
        {
            total += allTileItems[i].placedTiles;
        }
        return total;
    }
}
