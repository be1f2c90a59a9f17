/*
 * Manages the road tiles placed on the map grid. It seeds a starting layout on first launch,
 * spawns tile objects from stored tile data, and keeps them in allPlacedTiles for placement,
 * neighbour-linking and inventory bookkeeping. An edit session starts with EnterEditMode, which
 * snapshots every tile's coordinates. SaveAllChanges deletes those snapshot coordinates from
 * storage and then writes the current tiles, while RevertChanges destroys every tile object and
 * rebuilds from storage. Both end by reloading the inventory, rebuilding the idle earners and
 * leaving edit mode.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GrabTilePieceManager : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector; nothing in this class reads it.
    /// </summary>
    public bool doDelete;

    public InventoryUI invUI;
    public List<GrabbableTile> allPlacedTiles = new List<GrabbableTile>();
    /// <summary>
    /// Grid coordinates of every tile when edit mode began; DeleteAllTilePlacements uses them to
    /// clear the old layout before a save.
    /// </summary>
    private List<Vector2> preEditMapStateTiles = new List<Vector2>();    
    /// <summary>
    /// True while the edited layout breaks a required connection; cleared by ChangesAreValid and
    /// SaveAllChanges.
    /// </summary>
    public bool invalidBreakOccurred;
    private bool inEditMode;
    public GameObject pickUpLocationIndicatorObj;
    private MetaMapManager metaMapMan;

    void Start()
    {
        // Cached here, so SetupGrabTiles and the other methods that use metaMapMan need Start to
        // have run first.
        metaMapMan = MetaMapManager.Instance;
    }

    public void SetupGrabTiles()
    {
        // The MapBuiltOnce flag is written only after the starter tiles are stored, so the seed
        // layout is written once for each set of saved data.
        bool firstMapLaunch = !StickPlayerPrefs.HasKey("MapBuiltOnce");

        if (firstMapLaunch)
        {
            // Each call stores one tile through TileDataManager.SetTileDataAndSave at grid
            // coordinates (x, y).
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_South, -2, 6);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East, 0, 6);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_West, 1, 7);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_East, 0, 7);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_East, -1, 8);

            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_North, 2, 6);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_South, 2, 7);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_North, 3, 7);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_South, 3, 8);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_North, 5, 8);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_South, 5, 9);

            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East, 0, 11);
            metaMapMan.grabTileMan.SaveSingleTilePlacement(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_North, 1, 11);

            StickPlayerPrefs.SetInt("MapBuiltOnce", 1);
            StickPlayerPrefs.Save();
        }

        // Runs on every launch, so seeded and player-placed tiles alike are spawned from storage.
        LoadSavedTilePlacements();
    }

    public void DeleteAllTilePlacements()
    {
        // Only coordinates recorded at EnterEditMode are cleared, so the stored entry at a tile's
        // old position is removed even if the tile has since moved. Prefs are saved once after the
        // loop.
        for (int i = 0; i < preEditMapStateTiles.Count; i++)
        {
            int x = (int)preEditMapStateTiles[i].x;
            int y = (int)preEditMapStateTiles[i].y;
            
            TileDataManager.DeleteTileDataAtCoordinates(x, y);
        }

        StickPlayerPrefs.Save();
    }

    public void LoadSavedTilePlacements()
    {
        // Scans every cell of the bounding rectangle from the first map entry, bounds inclusive;
        // cells holding NoTile or 0 are empty, and any other stored ID is cast straight to a road
        // type.
        ResourceMetaTiles tileData = StickJsonData.Maps.GetData<ResourceMetaTiles>(0);
        
        for (int x = tileData.XMin; x <= tileData.XMax; x++)
        {
            for (int y = tileData.YMin; y <= tileData.YMax; y++)
            {
                int placedTileID = TileDataManager.GetTileTypeID(x, y);

                if (placedTileID != TileDataManager.NoTile && placedTileID != 0)
                {
                    GrabTileSurfaceTypes placedSurface = TileDataManager.GetTileSurface(x, y);

                    CreateTileAtPosition(placedSurface, (GrabTileRoadTypes)placedTileID, x, y);
                }
            }
        }

        // Connections to the main base are checked once, after every stored tile exists, so no
        // tile is judged before its neighbours are spawned.
        MetaMapManager.Instance.metaTileBuilder.CheckAllConnectionsToMain();
    }

    public void DeleteSingleTilePlacement(int xCoordinate, int yCoordinate)
    {
        TileDataManager.DeleteTileDataAtCoordinatesAndSave(xCoordinate, yCoordinate);
    }

    public void DeleteTileFromUpgrade(GrabbableTile gt)
    {
        // The inventory is told by tile ID, and the tile leaves allPlacedTiles before its object
        // is destroyed so later scans never see it.
        metaMapMan.tileInventory.DeleteTileFromUpgrade(gt.tileID);

        allPlacedTiles.Remove(gt);        

        Destroy(gt.gameObject);
    }

    public void SaveSingleTilePlacement(GrabTileSurfaceTypes surfaceType, GrabTileRoadTypes tileType, int xCoordinate, int yCoordinate)
    {
        TileDataManager.SetTileDataAndSave(tileType, surfaceType, xCoordinate, yCoordinate);
    }

    public void SaveAllTilePlacements()
    {
        // Writes each tile without saving per tile and then saves once. It must follow
        // DeleteAllTilePlacements so that tiles removed or moved during editing leave no stale
        // entries.
        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            GrabTileRoadTypes thisRoadType = allPlacedTiles[i].thisTileType;
            GrabTileSurfaceTypes thisSurfaceType = allPlacedTiles[i].thisSurfaceType;
            int thisXCoord = allPlacedTiles[i].currentXPos;
            int thisYCoord = allPlacedTiles[i].currentYPos;
            
            TileDataManager.SetTileData(thisRoadType, thisSurfaceType, thisXCoord, thisYCoord);
        }

        StickPlayerPrefs.Save(true);
    }
    
    public GrabTilePieceItem GetTilePieceItemOfTypes(GrabTileSurfaceTypes surfaceType, GrabTileRoadTypes roadType)
    {
        // Linear search for the first item matching both surface and road type; returns null if
        // none matches.
        GrabTilePieceItem gItem = null;

        for (int i = 0; i < SpeedwayGameManager.Instance.roadTileMan.allTileItems.Count; i++)
        {
            if (SpeedwayGameManager.Instance.roadTileMan.allTileItems[i].thisSurfType == surfaceType && SpeedwayGameManager.Instance.roadTileMan.allTileItems[i].thisRoadType == roadType)
            {
                gItem = SpeedwayGameManager.Instance.roadTileMan.allTileItems[i];
                break;
            }
        }

        return gItem;       
    }

    private void CreateTileAtPosition(GrabTileSurfaceTypes surfaceType, GrabTileRoadTypes tileType, int xPos, int yPos)
    {
        GameObject newObj = null;
        GrabTilePieceItem thisGrabItem = GetTilePieceItemOfTypes(surfaceType, tileType);

        if (thisGrabItem != null)
        {
            newObj = Instantiate(thisGrabItem.associatedObj, transform);
        }

        // Grid x maps to world x and grid y to world z, while the prefab's own height is kept.
        newObj.transform.position = new Vector3(xPos, newObj.transform.position.y, yPos);
        newObj.SetActive(true);
        
        GrabbableTile newTile = newObj.GetComponent<GrabbableTile>();
        
        // Passing false skips the onboarding tagging in SetupTile, which applies only to tiles
        // taken from the inventory.
        SetupTile(newTile, thisGrabItem.stringID, false);

        newTile.PlaceTileOnMap(xPos, yPos, true);

        allPlacedTiles.Add(newTile);
    }

    public void CreateNewTile(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfType)
    {
        GameObject newObj = null;
        GrabTilePieceItem thisGrabItem = GetTilePieceItemOfTypes(surfType, roadType);
        
        if (thisGrabItem != null)
        {
            newObj = Instantiate(thisGrabItem.associatedObj, transform);
        }

        // don't place this tile too far away from the camera so that the drag positioning works correctly
        float zPosCameraScreenDistanceHack = Camera.main.WorldToScreenPoint(newObj.transform.position).z;
        Vector3 mousePosInWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zPosCameraScreenDistanceHack));
        // Rounding snaps the spawn point to the nearest grid cell under the cursor.
        mousePosInWorld.x = Mathf.Round(mousePosInWorld.x);
        mousePosInWorld.z = Mathf.Round(mousePosInWorld.z);

        newObj.transform.position = new Vector3(mousePosInWorld.x, 0, mousePosInWorld.z);

        newObj.SetActive(true);

        GrabbableTile newTile = newObj.GetComponent<GrabbableTile>();

        // The tile joins allPlacedTiles before being selected, so placement and connection checks
        // made while it is held already include it.
        allPlacedTiles.Add(newTile);

        SetupTile(newTile, thisGrabItem.stringID, true);

        metaMapMan.playerClicker.SelectTile(newTile, false);

        // The inventory count drops as soon as the tile is spawned, not when it is dropped on the
        // map.
        metaMapMan.tileInventory.RemoveTileFromInventory(roadType, surfType);
    }

    public bool CanPlaceTileAtLocation(int xPos, int yPos, bool isNewPlacedTile, GrabbableTile tileRef)
    {
        bool placeable = true;

        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            // The tile being checked is excluded, so a tile can be dropped back on its own cell;
            // any other tile on the cell makes the spot unplaceable.
            if (allPlacedTiles[i].currentXPos == xPos && allPlacedTiles[i].currentYPos == yPos && allPlacedTiles[i] != tileRef)
            {
                placeable = false;
            }
        }

        return placeable;
    }

    public void CheckForValidConnections(GrabbableTile tileRef)
    {
        // Links tileRef with each tile directly beside it when both sides face each other.
        // Example: a tile at (x, y+1) is north of tileRef, so tileRef needs Up as an in or out
        // direction and the other needs Down; then the other's south link is tileRef and tileRef's
        // north link is the other. Links are only set here, never cleared.
        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            #region South
            // The other tile lies one cell north of tileRef; the region is named from that tile's
            // side.
            if (allPlacedTiles[i].currentXPos == tileRef.currentXPos && allPlacedTiles[i].currentYPos- 1 == tileRef.currentYPos)
            {
                bool checkThisTileNorthConnection = false;
                bool checkOtherTileSouthConnection = false;

                for (int k = 0; k < tileRef.allConnectionDirections.Count; k++)
                {
                    if (tileRef.allConnectionDirections[k].directionIn == Direction.Up || tileRef.allConnectionDirections[k].directionOut == Direction.Up)
                    {
                        checkThisTileNorthConnection = true;
                    }
                }

                for (int j = 0; j < allPlacedTiles[i].allConnectionDirections.Count; j++)
                {
                    if (allPlacedTiles[i].allConnectionDirections[j].directionIn == Direction.Down || allPlacedTiles[i].allConnectionDirections[j].directionOut == Direction.Down)
                    {
                        checkOtherTileSouthConnection = true;
                    }
                }

                if (checkThisTileNorthConnection && checkOtherTileSouthConnection)
                {
                    allPlacedTiles[i].southConnection = tileRef;
                    tileRef.northConnection = allPlacedTiles[i];
                }
            }
            #endregion

            #region North
            // The other tile lies one cell south of tileRef, so tileRef must face Down and the
            // other Up.
            if (allPlacedTiles[i].currentXPos == tileRef.currentXPos && allPlacedTiles[i].currentYPos + 1 == tileRef.currentYPos)
            {
                bool checkThisTileSouthConnection = false;
                bool checkOtherTileNorthConnection = false;

                for (int k = 0; k < tileRef.allConnectionDirections.Count; k++)
                {
                    if (tileRef.allConnectionDirections[k].directionIn == Direction.Down || tileRef.allConnectionDirections[k].directionOut == Direction.Down)
                    {
                        checkThisTileSouthConnection = true;
                    }
                }

                for (int j = 0; j < allPlacedTiles[i].allConnectionDirections.Count; j++)
                {
                    if (allPlacedTiles[i].allConnectionDirections[j].directionIn == Direction.Up || allPlacedTiles[i].allConnectionDirections[j].directionOut == Direction.Up)
                    {
                        checkOtherTileNorthConnection = true;
                    }
                }

                if (checkThisTileSouthConnection && checkOtherTileNorthConnection)
                {
                    allPlacedTiles[i].northConnection = tileRef;
                    tileRef.southConnection = allPlacedTiles[i];
                }
            }
            #endregion

            #region West
            // The other tile lies one cell east of tileRef, so tileRef must face Right and the
            // other Left.
            if (allPlacedTiles[i].currentXPos - 1 == tileRef.currentXPos && allPlacedTiles[i].currentYPos == tileRef.currentYPos)
            {
                bool checkThisTileEastConnection = false;
                bool checkOtherTileWestConnection = false;

                for (int k = 0; k < tileRef.allConnectionDirections.Count; k++)
                {
                    if (tileRef.allConnectionDirections[k].directionIn == Direction.Right || tileRef.allConnectionDirections[k].directionOut == Direction.Right)
                    {
                        checkThisTileEastConnection = true;
                    }
                }

                for (int j = 0; j < allPlacedTiles[i].allConnectionDirections.Count; j++)
                {
                    if (allPlacedTiles[i].allConnectionDirections[j].directionIn == Direction.Left || allPlacedTiles[i].allConnectionDirections[j].directionOut == Direction.Left)
                    {
                        checkOtherTileWestConnection = true;
                    }
                }

                if (checkThisTileEastConnection && checkOtherTileWestConnection)
                {
                    allPlacedTiles[i].westConnection = tileRef;
                    tileRef.eastConnection = allPlacedTiles[i];
                }
            }
            #endregion

            #region East
            // The other tile lies one cell west of tileRef, so tileRef must face Left and the
            // other Right.
            if (allPlacedTiles[i].currentXPos + 1 == tileRef.currentXPos && allPlacedTiles[i].currentYPos == tileRef.currentYPos)
            {
                bool checkThisTileWestConnection = false;
                bool checkOtherTileEastConnection = false;

                for (int k = 0; k < tileRef.allConnectionDirections.Count; k++)
                {
                    if (tileRef.allConnectionDirections[k].directionIn == Direction.Left || tileRef.allConnectionDirections[k].directionOut == Direction.Left)
                    {
                        checkThisTileWestConnection = true;
                    }
                }

                for (int j = 0; j < allPlacedTiles[i].allConnectionDirections.Count; j++)
                {
                    if (allPlacedTiles[i].allConnectionDirections[j].directionIn == Direction.Right || allPlacedTiles[i].allConnectionDirections[j].directionOut == Direction.Right)
                    {
                        checkOtherTileEastConnection = true;
                    }
                }

                if (checkThisTileWestConnection && checkOtherTileEastConnection)
                {
                    allPlacedTiles[i].eastConnection = tileRef;
                    tileRef.westConnection = allPlacedTiles[i];
                }
            }
            #endregion
        }
    }

    public void TilePlaced(GrabbableTile gt, bool dataLoaded)
    {
        // The tile item is matched by road and surface type; if none matches, the counters and
        // revert icon are left alone.
        GrabTilePieceItem matchingPiece = SpeedwayGameManager.Instance.roadTileMan.allTileItems.Find(x => (x.thisRoadType == gt.thisTileType && x.thisSurfType == gt.thisSurfaceType));

        if (matchingPiece != null)
        {
            if (dataLoaded)
            {
                // While loading, each placed tile moves one from stored to placed for its item, as
                // long as placed stays within the total.
                if (matchingPiece.totalTiles > matchingPiece.placedTiles)
                {
                    matchingPiece.placedTiles++;
                    matchingPiece.numberOfStoredTiles--;
                }
                else
                {
                    // this is shifting the given buttons at the top, not actually adding a new tile -- there were more placed than we previously had
                    SpeedwayGameManager.Instance.roadTileMan.AddNewTile(matchingPiece);

                    matchingPiece.placedTiles++;
                    matchingPiece.numberOfStoredTiles--;
                }
            }
            else
            {                
                // A tile dropped somewhere other than its pre-edit cell counts as a change that
                // can be reverted.
                if (gt.preEditPlacedCoords.x != gt.currentXPos || gt.preEditPlacedCoords.y != gt.currentYPos)
                {
                    // this is actually a scenario where the tile in inventory is removed on placed, so we +1 in the revert menu ui
                    invUI.RevertIconChange(true);
                    invUI.popupRevertHelper = true;
                }
            }
        }        

        pickUpLocationIndicatorObj.SetActive(false);

        // Only player placements are logged, with the tile ID and the total inventory count at
        // that moment.
        if (!dataLoaded)
        {
            // log tile added to map
            AnalyticsManager.Instance.LogEventWithParameters("Map_Tile_Added", new Dictionary<string, string>()
            {
                {"TileID", gt.tileID},{"TileBalance",(SpeedwayGameManager.Instance.roadTileMan.GetTotalTilesInInventory()).ToString()}
            }, true
            );
        }
    }

    public void ReturnTileToInventory(GrabbableTile gt)
    {
        // The object is not destroyed here; it only stops counting as placed and goes back into
        // the inventory count.
        allPlacedTiles.Remove(gt);

        metaMapMan.tileInventory.AddTileToInventory(gt.thisTileType, gt.thisSurfaceType, true);

        pickUpLocationIndicatorObj.SetActive(false);
    }

    public void ReturnTileToInventory_Animated(GrabbableTile gt)
    {   
        // if false, means this tile was deleted and placed, so gets removed from inv, returned into inv, needs to be removed from "changes"
        if (gt.wasOnMap)
        {
            invUI.RevertIconChange(true);
        }

        allPlacedTiles.Remove(gt);

        metaMapMan.tileInventory.AddTileToInventory(gt.thisTileType, gt.thisSurfaceType, true);

        pickUpLocationIndicatorObj.SetActive(false);
    }

    public void ChangesAreValid()
    {
        // Clears the broken-tile visual on every placed tile, not just the tiles that were
        // flagged.
        invalidBreakOccurred = false;
        invUI.CanSaveDisplay();

        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            allPlacedTiles[i].grabTileAnimation.DisplayBrokenTile(false);
        }
    }

    public void InvalidBreak(CityBaseTileHandler cityRef)
    {
        // Blocks saving, and the UI is given the city whose connection broke.
        invalidBreakOccurred = true;
        invUI.CannotSaveDisplay(cityRef);
        metaMapMan.metaTileBuilder.ShowBrokenTiles();
    }

    public void RevertChanges()
    {
        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            // Connections are cleared before each object is destroyed.
            allPlacedTiles[i].ClearConnections();
            Destroy(allPlacedTiles[i].gameObject);
        }

        // After all tiles are gone, the map, inventory and earners are rebuilt from stored data,
        // so unsaved edits disappear.
        allPlacedTiles.Clear();
        SpeedwayGameManager.Instance.roadTileMan.ResetTileLocations();        

        LoadSavedTilePlacements();
        metaMapMan.tileInventory.LoadInventory();
        metaMapMan.idleMan.SetupEarnersForConnections();
        ChangesAreValid();
        ExitEditMode();
    }

    public void SaveAllChanges()
    {
        // Order matters: the snapshot coordinates are deleted before the current layout is
        // written, otherwise a tile moved during editing would leave its old cell still stored.
        DeleteAllTilePlacements();
        SaveAllTilePlacements();
        metaMapMan.metaTileBuilder.SaveBuild(false);
        metaMapMan.tileInventory.LoadInventory();
        // Earners are rebuilt from the new layout because road chains, and so earn intervals, may
        // have changed.
        metaMapMan.idleMan.SetupEarnersForConnections();
        invalidBreakOccurred = false;
        ChangesAreValid();
        ExitEditMode();
    }

    public void EnterEditMode()
    {
        // The snapshot is rebuilt on every entry, so it always describes the layout at the start
        // of the current session.
        preEditMapStateTiles.Clear();
        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            allPlacedTiles[i].EnterEditMode();
            preEditMapStateTiles.Add(new Vector2(allPlacedTiles[i].currentXPos, allPlacedTiles[i].currentYPos));
        }

        inEditMode = true;
    }

    public void ExitEditMode()
    {
        for (int i = 0; i < allPlacedTiles.Count; i++)
        {
            allPlacedTiles[i].ExitEditMode();
        }

        invUI.RevertIconChange(false);
        inEditMode = false;
        // Resets the revert UI state that TilePlaced set during the session.
        invUI.popupRevertHelper = false;
    }

    /// <summary>
    /// Wires the tile to this manager and the shared builder and clicker, makes it the inventory
    /// UI's held tile, and rebuilds its valid terrain types from the road data for dataRef, with
    /// one entry per true flag, so zero to four types.
    /// </summary>
    void SetupTile(GrabbableTile gt, string dataRef, bool inventoryGrabbed)
    {
        gt.grabTileMan = this;
        gt.tileBuilder = metaMapMan.metaTileBuilder;
        gt.ptGrabber = metaMapMan.playerClicker;

        metaMapMan.tileInventory.inventoryUI.heldTileRef = gt;

        // clear out tile types
        gt.validTileTypes.Clear();

        // set tile id
        gt.tileID = dataRef;

        // build new data        
        ResourceRoadTerrainData thisTerrainData = StickJsonData.Roads.GetData<ResourceRoadTerrainData>(dataRef);

        if (thisTerrainData.Clear)
        {
            gt.validTileTypes.Add(MetaTileTypes.Clear);
        }

        if (thisTerrainData.Obstacles)
        {
            gt.validTileTypes.Add(MetaTileTypes.Obstacles);
        }

        if (thisTerrainData.Wet)
        {
            gt.validTileTypes.Add(MetaTileTypes.Wet);
        }

        if (thisTerrainData.Blocked)
        {
            gt.validTileTypes.Add(MetaTileTypes.Blocked);
        }

        // onboarding specific checks
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && inEditMode && inventoryGrabbed)
        {
            if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_1)
            {
                if (gt.tileID == "d_s_e")
                {
                    gt.isOnBoardingTile = true;
                    gt.onBoardingSpecificPlacementCoords = new Vector2(-1, 6);
                }
            }
            else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_2b)
            {
                if (gt.tileID == "a_c_w")
                {
                    gt.isOnBoardingTile = true;
                    gt.onBoardingSpecificPlacementCoords = new Vector2(0, 8);
                }
            }
            else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_3)
            {
                if (gt.tileID == "a_b_e_r")
                {
                    gt.isOnBoardingTile = true;
                    gt.onBoardingSpecificPlacementCoords = new Vector2(4, 8);
                }
            }
            else
            {
                if(SpeedwayGameManager.Instance.onBoardingMan.currentActiveStep == ExtraOnBoardingSteps.Connect_Bobby_Lake)
                {
                    if (gt.tileID == "d_c_n")
                    {
                        gt.isOnBoardingTile = true;
                        gt.onBoardingSpecificPlacementCoords = new Vector2(6, 9);
                    }
                }
            }
        }
    }

    public void TilePickedUp(GrabbableTile gt)
    {
        pickUpLocationIndicatorObj.SetActive(true);
        // The indicator marks the cell the tile was lifted from, grid y mapped to world z, and
        // keeps its own height.
        pickUpLocationIndicatorObj.transform.position = new Vector3(gt.currentXPos, pickUpLocationIndicatorObj.transform.position.y, gt.currentYPos);
        metaMapMan.tileInventory.inventoryUI.heldTileRef = gt;
    }
}
