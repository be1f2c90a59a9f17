using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A road tile of the meta map: placed on a grid cell, or held by the player while editing the map. It links to
/// the tiles and cities beside it through the sides its road opens to, and carries the lines that show whether it
/// joins a city to a base that earns through it.
/// </summary>
[RequireComponent(typeof(GrabTileAnimation), typeof(GrabTilePointerHandler), typeof(BoxCollider))]
public class GrabbableTile : MonoBehaviour
{
    public const int NotOnMap = -99;

    [NonSerialized] public PlayerTileGrabber ptGrabber;
    [NonSerialized] public GrabTilePieceManager grabTileMan;
    [NonSerialized] public MetaTileBuilder tileBuilder;
    [NonSerialized] public GrabTileAnimation grabTileAnimation;
    private GrabTilePointerHandler pointerHandler;

    [Header("Tile")]
    public string tileID;
    public GrabTileSurfaceTypes thisSurfaceType;
    public GrabTileRoadTypes thisTileType;
    public List<TileConnectionDirection> allConnectionDirections = new List<TileConnectionDirection>();
    public List<MetaTileTypes> validTileTypes = new List<MetaTileTypes>();
    public GameObject mesh_editMode;
    public List<IdleEarnIndicator> idleEarnIndicators = new List<IdleEarnIndicator>();

    [Header("Heights")]
    public float setY = 0.0f;
    public float grabbedY = 0.5f;
    public float inventoryY = 1.5f;
    [NonSerialized] public Vector3 startScale;

    // Placement
    [NonSerialized] public int currentXPos = NotOnMap;
    [NonSerialized] public int currentYPos = NotOnMap;
    [NonSerialized] public Vector2 lastPlacedGridCoords = new Vector2(NotOnMap, NotOnMap);
    [NonSerialized] public Vector2 preEditPlacedCoords = new Vector2(NotOnMap, NotOnMap);
    [NonSerialized] public bool wasOnMap;
    [NonSerialized] public MetaMapTile currentTile;
    [NonSerialized] public bool isOnBoardingTile;
    [NonSerialized] public Vector2 onBoardingSpecificPlacementCoords;

    // Connections
    [NonSerialized] public GrabbableTile northConnection;
    [NonSerialized] public GrabbableTile southConnection;
    [NonSerialized] public GrabbableTile eastConnection;
    [NonSerialized] public GrabbableTile westConnection;
    [NonSerialized] public CityBaseTileHandler northCityBase;
    [NonSerialized] public CityBaseTileHandler southCityBase;
    [NonSerialized] public CityBaseTileHandler eastCityBase;
    [NonSerialized] public CityBaseTileHandler westCityBase;
    [NonSerialized] public List<string> connectedLocationIDs = new List<string>();
    [NonSerialized] public bool connectedToMain;
    [NonSerialized] public bool connectedToBase;

    // Idle earning through this tile, per pair of sides
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_East_To_North = EarningDirectionStatus.Unconnected;
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_East_To_South = EarningDirectionStatus.Unconnected;
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_East_To_West = EarningDirectionStatus.Unconnected;
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_North_To_South = EarningDirectionStatus.Unconnected;
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_West_To_North = EarningDirectionStatus.Unconnected;
    [NonSerialized] public EarningDirectionStatus tileEarnsFrom_West_To_South = EarningDirectionStatus.Unconnected;

    private void Awake()
    {
        grabTileAnimation = GetComponent<GrabTileAnimation>();
        pointerHandler = GetComponent<GrabTilePointerHandler>();
        startScale = transform.localScale;

        if (allConnectionDirections.Count == 0)
        {
            allConnectionDirections.AddRange(ConnectionDirectionsForRoadType(thisTileType));
        }
        if (mesh_editMode.transform.childCount == 0)
        {
            new GameObject("editMesh", typeof(MeshRenderer)).transform.SetParent(mesh_editMode.transform, false);
        }
        if (idleEarnIndicators.Count == 0)
        {
            foreach (TileConnectionDirection direction in allConnectionDirections)
            {
                idleEarnIndicators.Add(IdleEarnIndicator.ForDirection(direction, transform));
            }
        }

        grabTileAnimation.Setup(this);
        pointerHandler.Setup(this);
    }

    /// <summary>
    /// The ways through a tile of each road shape. A corner is named after the side it turns from, going
    /// anticlockwise: Corner_North joins north and west, Corner_East east and north, Corner_South south and east,
    /// Corner_West west and south. Branch_East_Right runs east to west with a branch to its right (south).
    /// </summary>
    public static List<TileConnectionDirection> ConnectionDirectionsForRoadType(GrabTileRoadTypes roadType)
    {
        List<TileConnectionDirection> directions = new List<TileConnectionDirection>();

        switch (roadType)
        {
            case GrabTileRoadTypes.Straight_East:
                directions.Add(new TileConnectionDirection(Direction.Left, Direction.Right));
                break;
            case GrabTileRoadTypes.Straight_North:
                directions.Add(new TileConnectionDirection(Direction.Down, Direction.Up));
                break;
            case GrabTileRoadTypes.Corner_North:
                directions.Add(new TileConnectionDirection(Direction.Up, Direction.Left));
                break;
            case GrabTileRoadTypes.Corner_East:
                directions.Add(new TileConnectionDirection(Direction.Right, Direction.Up));
                break;
            case GrabTileRoadTypes.Corner_South:
                directions.Add(new TileConnectionDirection(Direction.Down, Direction.Right));
                break;
            case GrabTileRoadTypes.Corner_West:
                directions.Add(new TileConnectionDirection(Direction.Left, Direction.Down));
                break;
            case GrabTileRoadTypes.Branch_East_Right:
                directions.Add(new TileConnectionDirection(Direction.Left, Direction.Right));
                directions.Add(new TileConnectionDirection(Direction.Left, Direction.Down));
                directions.Add(new TileConnectionDirection(Direction.Right, Direction.Down));
                break;
        }

        return directions;
    }

    #region Edit Mode
    public void EnterEditMode()
    {
        preEditPlacedCoords = new Vector2(currentXPos, currentYPos);
        mesh_editMode.SetActive(true);
    }

    public void ExitEditMode()
    {
        mesh_editMode.SetActive(false);
        grabTileAnimation.UpdateLineAppearance();
    }
    #endregion

    #region Placement
    /// <summary>
    /// Whether this tile may be put down on the cell (x, y): the cell is on the map in an open sector, its ground
    /// suits the road, no city or base stands on it and no other tile is there. A tile the onboarding asks for
    /// goes only to its own cell.
    /// </summary>
    public bool CanBePlacedAt(int xPos, int yPos)
    {
        MetaTileData tileData = tileBuilder.MetaTileDataAtWorldPos(xPos, yPos);

        if (tileData == null)
        {
            return false;
        }

        if (isOnBoardingTile)
        {
            return xPos == (int)onBoardingSpecificPlacementCoords.x && yPos == (int)onBoardingSpecificPlacementCoords.y &&
                grabTileMan.CanPlaceTileAtLocation(xPos, yPos, !wasOnMap, this);
        }

        if (!MetaMapManager.Instance.sectorHandler.IsSectorOpen(tileData.sector))
        {
            return false;
        }

        if (!validTileTypes.Contains(tileData.tileType))
        {
            return false;
        }

        if (CityBaseAt(xPos, yPos) != null)
        {
            return false;
        }

        return grabTileMan.CanPlaceTileAtLocation(xPos, yPos, !wasOnMap, this);
    }

    /// <summary>
    /// The held tile is let go over the map: it goes down on the cell under it if it may, else back to the cell it
    /// was picked up from, or, if it came out of the inventory, back into the inventory.
    /// </summary>
    public void CheckPlacementValidity(bool dataLoaded)
    {
        int xPos = Mathf.RoundToInt(transform.position.x);
        int yPos = Mathf.RoundToInt(transform.position.z);

        if (CanBePlacedAt(xPos, yPos))
        {
            PlaceTileOnMap(xPos, yPos, dataLoaded);
        }
        else if (wasOnMap)
        {
            PlaceTileOnMap((int)lastPlacedGridCoords.x, (int)lastPlacedGridCoords.y, dataLoaded);
        }
        else
        {
            ReturnTileToInventory();
        }
    }

    /// <summary>
    /// Puts the tile down on the cell (x, y) and links it to the tiles and cities beside it. dataLoaded: the tile
    /// comes from the saved map, not from the player's hand.
    /// </summary>
    public void PlaceTileOnMap(int xPos, int yPos, bool dataLoaded)
    {
        currentXPos = xPos;
        currentYPos = yPos;
        lastPlacedGridCoords = new Vector2(xPos, yPos);

        grabTileAnimation.CancelAllAnimations();
        transform.position = new Vector3(xPos, setY, yPos);
        transform.rotation = pointerHandler.startRot;
        gameObject.SetLayer(LayerMask.NameToLayer("Default"), true);

        if (dataLoaded)
        {
            transform.localScale = startScale;
        }
        else
        {
            grabTileAnimation.DoTileScalingAnimation(transform.localScale, startScale);
        }

        grabTileMan.CheckForValidConnections(this);

        northCityBase = CityBaseAt(xPos, yPos + 1);
        southCityBase = CityBaseAt(xPos, yPos - 1);
        eastCityBase = CityBaseAt(xPos + 1, yPos);
        westCityBase = CityBaseAt(xPos - 1, yPos);

        // roads that start at a city beside this tile
        ConnectToCityBase(Direction.Up, northCityBase);
        ConnectToCityBase(Direction.Down, southCityBase);
        ConnectToCityBase(Direction.Right, eastCityBase);
        ConnectToCityBase(Direction.Left, westCityBase);

        // roads of every city that end at a tile beside this one
        for (int i = 0; i < tileBuilder.allCitySpawns.Length; i++)
        {
            if (northConnection != null)
            {
                tileBuilder.allCitySpawns[i].AddTileFromTile(northConnection, this, Direction.Up);
            }
            if (southConnection != null)
            {
                tileBuilder.allCitySpawns[i].AddTileFromTile(southConnection, this, Direction.Down);
            }
            if (eastConnection != null)
            {
                tileBuilder.allCitySpawns[i].AddTileFromTile(eastConnection, this, Direction.Right);
            }
            if (westConnection != null)
            {
                tileBuilder.allCitySpawns[i].AddTileFromTile(westConnection, this, Direction.Left);
            }
        }

        if (!dataLoaded)
        {
            tileBuilder.CheckAllConnectionsToMain();
        }

        grabTileMan.TilePlaced(this, dataLoaded);
        grabTileAnimation.UpdateLineAppearance();

        if (!dataLoaded)
        {
            ptGrabber.TileReleased(this);
        }
    }

    private void ConnectToCityBase(Direction side, CityBaseTileHandler cityBase)
    {
        if (cityBase != null && OpensTo(side))
        {
            cityBase.NewConnection(this, side);
        }
    }

    private bool OpensTo(Direction side)
    {
        for (int i = 0; i < allConnectionDirections.Count; i++)
        {
            if (allConnectionDirections[i].directionIn == side || allConnectionDirections[i].directionOut == side)
            {
                return true;
            }
        }

        return false;
    }

    private CityBaseTileHandler CityBaseAt(int xPos, int yPos)
    {
        for (int i = 0; i < tileBuilder.allCitySpawns.Length; i++)
        {
            Vector3 cityPos = tileBuilder.allCitySpawns[i].transform.position;

            if (Mathf.RoundToInt(cityPos.x) == xPos && Mathf.RoundToInt(cityPos.z) == yPos)
            {
                return tileBuilder.allCitySpawns[i];
            }
        }

        return null;
    }
    #endregion

    #region Connections
    /// <summary>
    /// A city's road has reached this tile.
    /// </summary>
    public void ConnectionActivated(string cityBaseID)
    {
        if (!connectedLocationIDs.Contains(cityBaseID))
        {
            connectedLocationIDs.Add(cityBaseID);
        }
    }

    /// <summary>
    /// Takes the tile out of every road: the cities' roads end before it and the tiles beside it let go of it.
    /// </summary>
    public void ClearConnections()
    {
        for (int i = 0; i < tileBuilder.allCitySpawns.Length; i++)
        {
            tileBuilder.allCitySpawns[i].RemoveConnection(this);
        }

        if (northCityBase != null)
        {
            northCityBase.ClearConnection(this);
        }
        if (southCityBase != null)
        {
            southCityBase.ClearConnection(this);
        }
        if (eastCityBase != null)
        {
            eastCityBase.ClearConnection(this);
        }
        if (westCityBase != null)
        {
            westCityBase.ClearConnection(this);
        }

        if (northConnection != null)
        {
            northConnection.southConnection = null;
            northConnection = null;
        }
        if (southConnection != null)
        {
            southConnection.northConnection = null;
            southConnection = null;
        }
        if (eastConnection != null)
        {
            eastConnection.westConnection = null;
            eastConnection = null;
        }
        if (westConnection != null)
        {
            westConnection.eastConnection = null;
            westConnection = null;
        }

        northCityBase = null;
        southCityBase = null;
        eastCityBase = null;
        westCityBase = null;

        connectedLocationIDs.Clear();
        connectedToMain = false;
        connectedToBase = false;

        tileEarnsFrom_East_To_North = EarningDirectionStatus.Unconnected;
        tileEarnsFrom_East_To_South = EarningDirectionStatus.Unconnected;
        tileEarnsFrom_East_To_West = EarningDirectionStatus.Unconnected;
        tileEarnsFrom_North_To_South = EarningDirectionStatus.Unconnected;
        tileEarnsFrom_West_To_North = EarningDirectionStatus.Unconnected;
        tileEarnsFrom_West_To_South = EarningDirectionStatus.Unconnected;

        grabTileAnimation.UpdateLineAppearance();
    }
    #endregion

    #region Leaving The Map
    /// <summary>
    /// The held tile is let go over the inventory: it goes back in as one more stored tile.
    /// </summary>
    public void ReturnTileToInventory()
    {
        grabTileMan.ReturnTileToInventory_Animated(this);
        MetaMapManager.Instance.tileInventory.inventoryUI.tileReturnScript.DeactivateHeldInventoryTile();
        ptGrabber.TileReleased(this);

        Destroy(gameObject);
    }

    /// <summary>
    /// The held tile is let go over the upgrader: it stays there until it is traded or picked up again.
    /// </summary>
    public void SendToUpgrader()
    {
        MetaMapManager.Instance.tileInventory.inventoryUI.tileReturnScript.DeactivateHeldInventoryTile();
        ptGrabber.AddToUpgrader(this);
        ptGrabber.TileReleased(this);
    }
    #endregion
}
