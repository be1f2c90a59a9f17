using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's hand in map edit mode: it takes hold of one road tile at a time (pressed on the map or dragged out
/// of the inventory), moves it with the finger and lets it go when the finger lifts. It also holds the looks of the
/// tiles' road lines and of the connection animations.
/// </summary>
public class PlayerTileGrabber : MonoBehaviour
{
    [Header("Grabbing")]
    public bool canGrabTilesOnMap = true;
    [System.NonSerialized]
    public bool holdingTile;
    [System.NonSerialized]
    public GrabbableTile heldTile;
    private GrabTilePointerHandler heldTileHandler;
    private bool grabberActive;
    private List<GrabbableTile> upgraderTiles = new List<GrabbableTile>();

    [Header("Held Tile Scale")]
    public Vector3 zoomedInTileScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 zoomedOutTileScale = new Vector3(1.6f, 1.6f, 1.6f);

    [Header("Placement Indicators")]
    public GameObject validPlacementIndicatorObj;
    public GameObject invalidPlacementIndicatorObj;
    public float indicatorY = 0.05f;
    private bool indicatorsShown;
    private bool hoverPlacementValid;

    [Header("Line Materials")]
    public Material unconnectedMat;
    public Material connectedMat;
    public Material disconnectedMat;
    public Material idleEarningMat;
    public Material possibleIdleEarningMat;
    public Material colouredLineMat;

    [Header("Line Heights")]
    public float standardLineY = 0.02f;
    public float earningLineY = 0.03f;
    public float errorLineY = 0.03f;
    public float animatedLineY = 0.04f;

    [Header("Connection Animation")]
    public int aniRepeatCount = 2;
    public float colourAniTime = 0.1f;
    public float cityScaleTimer = 0.3f;
    public AnimationCurve cityScaleCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(0.5f, 1.0f, 0.0f, 0.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f));
    public Vector3 scaleToVector = new Vector3(1.2f, 0.15f, 1.2f);

    private void Awake()
    {
        HideIndicators();
    }

    private void Update()
    {
        if (holdingTile && heldTile != null)
        {
            if (Input.touchCount > 0)
            {
                heldTileHandler.DragTile();
            }
            else
            {
                heldTileHandler.TileDropped();
            }
        }
    }

    public void ActivatePlayerTileGrabber()
    {
        grabberActive = true;
    }

    public void DeactivatePlayerTileGrabber()
    {
        grabberActive = false;
        HideIndicators();
    }

    /// <summary>
    /// Takes hold of a tile: one pressed on the map (tileOnMap), or one just made from the inventory.
    /// </summary>
    public void SelectTile(GrabbableTile gt, bool tileOnMap)
    {
        if (!grabberActive || holdingTile)
        {
            return;
        }

        InventoryUI inventoryUI = MetaMapManager.Instance.tileInventory.inventoryUI;

        if (tileOnMap && !canGrabTilesOnMap && !inventoryUI.inUpgradeView)
        {
            return;
        }

        heldTile = gt;
        heldTileHandler = gt.GetComponent<GrabTilePointerHandler>();
        holdingTile = true;
        inventoryUI.heldTileRef = gt;

        MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);

        if (inventoryUI.inUpgradeView)
        {
            heldTileHandler.ThisTileGrabbedUpgrader();
        }
        else
        {
            heldTileHandler.ThisTileGrabbed(tileOnMap);

            if (tileOnMap)
            {
                // the tile has left the roads it was part of
                MetaMapManager.Instance.metaTileBuilder.CheckAllConnectionsToMain();
                RelinkEarners();
            }
        }
    }

    /// <summary>
    /// The held tile has been put down, returned or handed to the upgrader.
    /// </summary>
    public void TileReleased(GrabbableTile gt)
    {
        if (heldTile == gt)
        {
            heldTile = null;
            heldTileHandler = null;
        }

        holdingTile = false;
        HideIndicators();
        MetaMapManager.Instance.tileInventory.inventoryUI.LiveUpdateUI();

        if (MetaMapManager.Instance.tileInventory.inventoryUI.inEditView)
        {
            RelinkEarners();
        }
    }

    /// <summary>
    /// The roads have changed while editing: the bases' earners are linked again along the roads as they are now, and
    /// every tile's lines show which roads earn. The helmets go until the edit is saved or reverted.
    /// </summary>
    private void RelinkEarners()
    {
        IdleEarnManager idleMan = MetaMapManager.Instance.idleMan;
        idleMan.HelmetManager.DestroyAllHelmets();
        idleMan.LiveUpdateConnectionsForEarners();

        List<GrabbableTile> placedTiles = MetaMapManager.Instance.grabTileMan.allPlacedTiles;
        for (int i = 0; i < placedTiles.Count; i++)
        {
            bool shownBroken = placedTiles[i].idleEarnIndicators.Exists(x => x.earningState == LineConnectionState.Disconnected);
            placedTiles[i].grabTileAnimation.UpdateLineAppearance(shownBroken);
        }
    }

    public void AddToUpgrader(GrabbableTile gt)
    {
        if (!upgraderTiles.Contains(gt))
        {
            upgraderTiles.Add(gt);
        }
    }

    public void RemoveFromUpgrader(GrabbableTile gt)
    {
        upgraderTiles.Remove(gt);
    }

    /// <summary>
    /// The size of a held tile: larger the further the map camera is zoomed out.
    /// </summary>
    public Vector3 GetScaleForCurrentZoom()
    {
        MetaMapCameraController metaCam = MetaMapManager.Instance.metaCam;
        float zoomPercent = Mathf.InverseLerp(metaCam.MinZoomFOV, metaCam.MaxZoomFOV, metaCam.cam.fieldOfView);

        return Vector3.Lerp(zoomedInTileScale, zoomedOutTileScale, zoomPercent);
    }

    #region Placement Indicators
    public void ShowIndicators()
    {
        indicatorsShown = true;
        validPlacementIndicatorObj.SetActive(hoverPlacementValid);
        invalidPlacementIndicatorObj.SetActive(!hoverPlacementValid);
    }

    public void HideIndicators()
    {
        indicatorsShown = false;
        validPlacementIndicatorObj.SetActive(false);
        invalidPlacementIndicatorObj.SetActive(false);
    }

    /// <summary>
    /// The held tile is over a new map cell: the indicator moves there and shows whether the tile may go down.
    /// </summary>
    public void UpdateIndicators(MetaTileData tileData)
    {
        int xPos = (int)tileData.xCoord;
        int yPos = (int)tileData.yCoord;

        hoverPlacementValid = heldTile != null && heldTile.CanBePlacedAt(xPos, yPos);

        validPlacementIndicatorObj.transform.position = new Vector3(xPos, indicatorY, yPos);
        invalidPlacementIndicatorObj.transform.position = new Vector3(xPos, indicatorY, yPos);

        if (indicatorsShown)
        {
            ShowIndicators();
        }
    }
    #endregion
}
