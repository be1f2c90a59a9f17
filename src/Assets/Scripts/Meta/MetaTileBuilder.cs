using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the meta map from the game data: the grid of map squares (Maps, Sectors), and a city or base for each
/// entry of Cities at its grid coordinates. It keeps the road connections between the placed road tiles and the
/// cities and bases, and which of them are joined to the main base.
/// </summary>
public class MetaTileBuilder : MonoBehaviour
{
    [Header("Prefabs")]
    public CityBaseTileHandler cityTilePrefab;
    public CityBaseTileHandler baseTilePrefab;
    public MetaMapTile metaMapTilePrefab;

    [Header("Map")]
    public string mainBaseID = "c_sc_1";

    [Header("Stadium Meshes")]
    public Mesh SprintCarPaintedMesh;
    public Mesh SprintTruckPaintedMesh;
    public Mesh SprintRacerPaintedMesh;
    public Mesh SprintCarPaintedMesh_Disconnected;
    public Mesh SprintTruckPaintedMesh_Disconnected;
    public Mesh SprintRacerPaintedMesh_Disconnected;

    [NonSerialized] public CityBaseTileHandler[] allCitySpawns = new CityBaseTileHandler[0];

    MetaTileData[,] tileGrid = new MetaTileData[0, 0];
    int gridMinX;
    int gridMinY;
    Dictionary<MetaTileData, MetaMapTile> allMapTiles = new Dictionary<MetaTileData, MetaMapTile>();
    bool tileMapShown;

    MetaMapManager metaMapMan
    {
        get { return MetaMapManager.Instance; }
    }

    // ------------------------------------ { BUILD }--------------------------------------------

    /// <summary>
    /// Builds the grid of map squares and spawns the cities and bases.
    /// </summary>
    public void BuildTileMap()
    {
        ResourceMetaTiles mapData = StickJsonData.Maps.GetData<ResourceMetaTiles>(0);
        gridMinX = mapData.XMin;
        gridMinY = mapData.YMin;
        tileGrid = new MetaTileData[mapData.XMax - mapData.XMin + 1, mapData.YMax - mapData.YMin + 1];
        allMapTiles.Clear();

        for (int x = mapData.XMin; x <= mapData.XMax; x++)
        {
            for (int y = mapData.YMin; y <= mapData.YMax; y++)
            {
                int sector = metaMapMan.sectorHandler.GetSectorIndexForCoords(x, y);
                MetaTileData data = new MetaTileData(x, y, sector);

                Transform parent = transform;
                if (sector >= 0)
                {
                    SectorHolder holder = metaMapMan.sectorHandler.GetSectorHolderIndex(sector);
                    parent = holder.holderObj.transform;

                    if (Array.IndexOf(holder.sectorData.WetTiles, x + "_" + y) >= 0)
                    {
                        data.tileType = MetaTileTypes.Wet;
                    }
                }

                tileGrid[x - gridMinX, y - gridMinY] = data;

                MetaMapTile mapTile = Instantiate(metaMapTilePrefab, parent);
                mapTile.gameObject.SetActive(true);
                mapTile.Setup(data);
                allMapTiles.Add(data, mapTile);
            }
        }

        List<CityBaseTileHandler> spawns = new List<CityBaseTileHandler>();
        for (int i = 0; i < StickJsonData.Cities.DataCount; i++)
        {
            ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>(i);
            MetaTileData data = MetaTileDataAtWorldPos(cityData.x, cityData.y);
            bool isBase = cityData.ID.StartsWith("b_");

            CityBaseTileHandler spawn = Instantiate(isBase ? baseTilePrefab : cityTilePrefab, transform);
            spawn.transform.position = new Vector3(cityData.x, 0f, cityData.y);
            spawn.cityBaseID = cityData.ID;
            spawn.isBase = isBase;
            spawn.isCity = !isBase;
            spawn.gameObject.name = (isBase ? "Base " : "City ") + cityData.ID;

            data.cityBaseID = cityData.ID;
            data.isMainBase = cityData.ID == mainBaseID;
            spawn.thisMetaTileData = data;
            spawn.gameObject.SetActive(true);

            spawns.Add(spawn);
        }
        allCitySpawns = spawns.ToArray();
        tileMapShown = true;
    }

    public CityBaseTileHandler GetCityWithID(string cityID)
    {
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            if (allCitySpawns[i].cityBaseID == cityID)
            {
                return allCitySpawns[i];
            }
        }
        return null;
    }

    /// <summary>The map square at grid x, y (the world x and z of its centre); null outside the map.</summary>
    public MetaTileData MetaTileDataAtWorldPos(int xPos, int yPos)
    {
        int x = xPos - gridMinX;
        int y = yPos - gridMinY;
        if (x < 0 || y < 0 || x >= tileGrid.GetLength(0) || y >= tileGrid.GetLength(1))
        {
            return null;
        }
        return tileGrid[x, y];
    }

    public MetaMapTile GetMetaTile(MetaTileData tileData)
    {
        MetaMapTile mapTile;
        if (tileData != null && allMapTiles.TryGetValue(tileData, out mapTile))
        {
            return mapTile;
        }
        return null;
    }

    // ------------------------------------ { MAP / EDIT VIEW }--------------------------------------------

    /// <summary>Edit mode: the grid of squares shows and the cities and bases swap to their edit look.</summary>
    public void ShowTileMap()
    {
        tileMapShown = true;
        SetSectorHoldersActive(true);
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            allCitySpawns[i].SwapToEditMode();
        }
    }

    /// <summary>Map mode: the grid of squares hides and the cities and bases swap to their map look.</summary>
    public void HideTileMap()
    {
        tileMapShown = false;
        SetSectorHoldersActive(false);
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            allCitySpawns[i].SwapToMapMode();
        }
    }

    void SetSectorHoldersActive(bool active)
    {
        for (int i = 0; i < StickJsonData.Sectors.DataCount; i++)
        {
            metaMapMan.sectorHandler.GetSectorHolderIndex(i).holderObj.SetActive(active);
        }
    }

    /// <summary>Refreshes every city and base with its events, tiers and connection look.</summary>
    public void UpdateCityDataForEvents()
    {
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            allCitySpawns[i].GetEventData();
        }
    }

    // ------------------------------------ { CONNECTIONS }--------------------------------------------

    /// <summary>
    /// Rebuilds the road connections from the road tiles on the map: links between neighbouring tiles whose
    /// openings meet, each city's and base's chains of tiles, and which of them reach the main base. A city that
    /// was saved as joined but no longer reaches the main base is an invalid break: the edit cannot be saved.
    /// </summary>
    public void CheckAllConnectionsToMain()
    {
        List<GrabbableTile> tiles = TilesOnMap();

        // Tile to tile, and tile to city links.
        for (int i = 0; i < tiles.Count; i++)
        {
            GrabbableTile tile = tiles[i];
            tile.northConnection = null;
            tile.southConnection = null;
            tile.eastConnection = null;
            tile.westConnection = null;
            tile.northCityBase = null;
            tile.southCityBase = null;
            tile.eastCityBase = null;
            tile.westCityBase = null;
            tile.connectedToMain = false;
            tile.connectedToBase = false;
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            GrabbableTile tile = tiles[i];
            for (int j = 0; j < tiles.Count; j++)
            {
                GrabbableTile other = tiles[j];
                if (other == tile)
                {
                    continue;
                }

                if (other.currentXPos == tile.currentXPos && other.currentYPos == tile.currentYPos + 1 && HasOpening(tile, Direction.Up) && HasOpening(other, Direction.Down))
                {
                    tile.northConnection = other;
                }
                else if (other.currentXPos == tile.currentXPos && other.currentYPos == tile.currentYPos - 1 && HasOpening(tile, Direction.Down) && HasOpening(other, Direction.Up))
                {
                    tile.southConnection = other;
                }
                else if (other.currentXPos == tile.currentXPos + 1 && other.currentYPos == tile.currentYPos && HasOpening(tile, Direction.Right) && HasOpening(other, Direction.Left))
                {
                    tile.eastConnection = other;
                }
                else if (other.currentXPos == tile.currentXPos - 1 && other.currentYPos == tile.currentYPos && HasOpening(tile, Direction.Left) && HasOpening(other, Direction.Right))
                {
                    tile.westConnection = other;
                }
            }

            if (HasOpening(tile, Direction.Up)) tile.northCityBase = CityAt(tile.currentXPos, tile.currentYPos + 1);
            if (HasOpening(tile, Direction.Down)) tile.southCityBase = CityAt(tile.currentXPos, tile.currentYPos - 1);
            if (HasOpening(tile, Direction.Right)) tile.eastCityBase = CityAt(tile.currentXPos + 1, tile.currentYPos);
            if (HasOpening(tile, Direction.Left)) tile.westCityBase = CityAt(tile.currentXPos - 1, tile.currentYPos);
        }

        // Each city's and base's chains, built again from its neighbouring tiles.
        CityBaseTileHandler mainBase = null;
        List<CityBaseTileHandler> wasJoined = new List<CityBaseTileHandler>();
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            CityBaseTileHandler city = allCitySpawns[i];
            city.cityBaseConnections.RemoveAll(x => x.connectedChain.Count == 0);
            while (city.cityBaseConnections.Count > 0)
            {
                city.ClearConnection(city.cityBaseConnections[0].connectedChain[0].thisTile);
            }

            if (city.thisMetaTileData.isMainBase)
            {
                mainBase = city;
                city.isMainBase = true;
            }

            if (city.isConnectedToMainBase)
            {
                wasJoined.Add(city);
            }
            city.isConnectedToMainBase = city.isMainBase;
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            GrabbableTile tile = tiles[i];
            if (tile.northCityBase != null) tile.northCityBase.NewConnection(tile, Direction.Up);
            if (tile.southCityBase != null) tile.southCityBase.NewConnection(tile, Direction.Down);
            if (tile.eastCityBase != null) tile.eastCityBase.NewConnection(tile, Direction.Right);
            if (tile.westCityBase != null) tile.westCityBase.NewConnection(tile, Direction.Left);
        }

        // Which cities and bases reach the main base.
        List<CityBaseTileHandler> reachable = new List<CityBaseTileHandler>();
        if (mainBase != null)
        {
            Queue<CityBaseTileHandler> toVisit = new Queue<CityBaseTileHandler>();
            toVisit.Enqueue(mainBase);
            reachable.Add(mainBase);
            while (toVisit.Count > 0)
            {
                CityBaseTileHandler city = toVisit.Dequeue();
                for (int i = 0; i < city.cityBaseConnections.Count; i++)
                {
                    CityBaseTileHandler next = city.cityBaseConnections[i].connectedBase;
                    if (next != null && !reachable.Contains(next))
                    {
                        reachable.Add(next);
                        toVisit.Enqueue(next);
                    }
                }
            }
        }

        List<CityBaseTileHandler> brokenCities = new List<CityBaseTileHandler>();
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            if (allCitySpawns[i].wasConnectedToMainBase && !reachable.Contains(allCitySpawns[i]))
            {
                brokenCities.Add(allCitySpawns[i]);
            }
        }

        if (!metaMapMan.inLoading)
        {
            if (brokenCities.Count > 0)
            {
                metaMapMan.grabTileMan.InvalidBreak(brokenCities[0]);
            }
            else if (metaMapMan.grabTileMan.invalidBreakOccurred)
            {
                metaMapMan.grabTileMan.ChangesAreValid();
            }
        }

        for (int i = 0; i < wasJoined.Count; i++)
        {
            if (!reachable.Contains(wasJoined[i]))
            {
                wasJoined[i].DisconnectCityBase();
            }
        }

        if (mainBase != null)
        {
            mainBase.ConnectCityBase();
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].grabTileAnimation.UpdateLineAppearance(false);
        }

        if (!metaMapMan.inLoading && tileMapShown)
        {
            for (int i = 0; i < allCitySpawns.Length; i++)
            {
                if (brokenCities.Contains(allCitySpawns[i]))
                {
                    allCitySpawns[i].ConnectionInvalid(true);
                }
                else
                {
                    allCitySpawns[i].ConnectionValid(true);
                }
            }
        }
    }

    /// <summary>Marks the road tiles of the cities and bases that lost their road to the main base.</summary>
    public void ShowBrokenTiles()
    {
        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            if (allCitySpawns[i].wasConnectedToMainBase && !allCitySpawns[i].isConnectedToMainBase)
            {
                allCitySpawns[i].ConnectionInvalid(true);
            }
            else
            {
                allCitySpawns[i].CheckShowInvalidTiles();
            }
        }
    }

    /// <summary>
    /// Keeps the build as it is now: the cities and bases joined to the main base count as joined from here on
    /// (a rookie race unlocks at a newly joined city), the joined counts go to the player's stats, and every city
    /// and base shows its state (the map's load picks the special events from the races the cities read here).
    /// firstBuild: the build was just loaded (or set by a dev button).
    /// </summary>
    public void SaveBuild(bool firstBuild)
    {
        int citiesJoined = 0;
        int basesJoined = 0;

        for (int i = 0; i < allCitySpawns.Length; i++)
        {
            CityBaseTileHandler city = allCitySpawns[i];

            if (city.isConnectedToMainBase && !city.wasConnectedToMainBase && city.rookieSprint != null && !city.rookieSprint.IsUnlocked)
            {
                SpeedwayGameManager.Instance.progressMan.UnlockSprint(city.rookieSprint.SprintID);
            }
            city.wasConnectedToMainBase = city.isConnectedToMainBase;

            if (city.isConnectedToMainBase && !city.isMainBase)
            {
                if (city.isBase)
                {
                    basesJoined++;
                }
                else
                {
                    citiesJoined++;
                }
            }
        }

        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress_IfGreater(StatTrackingActionType.City_Unlocked, citiesJoined);
        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress_IfGreater(StatTrackingActionType.Base_Unlocked, basesJoined);

        UpdateCityDataForEvents();
    }

    // ------------------------------------ { HELPERS }--------------------------------------------

    List<GrabbableTile> TilesOnMap()
    {
        List<GrabbableTile> tiles = new List<GrabbableTile>(metaMapMan.grabTileMan.allPlacedTiles);
        if (metaMapMan.playerClicker.holdingTile)
        {
            tiles.Remove(metaMapMan.tileInventory.inventoryUI.heldTileRef);
        }
        return tiles;
    }

    CityBaseTileHandler CityAt(int x, int y)
    {
        MetaTileData data = MetaTileDataAtWorldPos(x, y);
        if (data == null || string.IsNullOrEmpty(data.cityBaseID))
        {
            return null;
        }
        return GetCityWithID(data.cityBaseID);
    }

    static bool HasOpening(GrabbableTile tile, Direction side)
    {
        for (int i = 0; i < tile.allConnectionDirections.Count; i++)
        {
            if (tile.allConnectionDirections[i].directionIn == side || tile.allConnectionDirections[i].directionOut == side)
            {
                return true;
            }
        }
        return false;
    }
}
