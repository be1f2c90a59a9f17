/*
 * Turns a press and hold on a tile into a selection, then moves the grabbed tile with the pointer
 * and decides where it goes when released. OnPointerDown arms a hold timer that Update checks, and
 * a hold that stays within 15 pixels selects the tile through the grabber. Once the tile is
 * grabbed, ThisTileGrabbed or ThisTileGrabbedUpgrader sets the inInventory and inUpgrader flags.
 * DragTile then moves, wobbles and classifies the tile by screen height on each call, and
 * TileDropped routes it to the inventory, a map placement check or the upgrader. Setup must run
 * first to fix the rotation limits, the edit mesh reference and the drag offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GrabTilePointerHandler : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Wobble limit in degrees on either side of the start yaw; animRotSpeed is the turn speed in
    /// degrees per second.
    /// </summary>
    [SerializeField]
    private float animRotAngle = 20.0f;
    [SerializeField]
    private float animRotSpeed = 20.0f;

    private GrabbableTile thisGT;
    /// <summary>
    /// True while the wobble turns toward maxLeftRot.
    /// </summary>
    private bool doLeft;
    [System.NonSerialized]
    public Quaternion startRot;
    private Quaternion maxLeftRot;
    private Quaternion maxRightRot;

    /// <summary>
    /// Last rounded map cell under the dragged tile, so lookups run only when the cell changes.
    /// </summary>
    private Vector2 currentHoverOverCoords = Vector2.zero;

    [System.NonSerialized]
    public bool inInventory;
    private bool inUpgrader;

    /// <summary>
    /// Hold-to-select state: set on pointer down, and cleared on release, on selection, or once the
    /// hold time passes.
    /// </summary>
    private bool isDown;
    private float downTimer;
    [SerializeField]
    private float requiredHoldDownTime = 0.2f;
    private Vector2 mousePos;

    /// <summary>
    /// Rotation limits are the current yaw plus or minus animRotAngle. The drag offset is set to
    /// -0.1 on x when this object's x is below, and to 0.1 on z when its z is above, the
    /// transformed bounds centre of the edit mesh's first child renderer; that child must have a
    /// Renderer.
    /// </summary>
    public void Setup(GrabbableTile gt)
    {
        thisGT = gt;
        startRot = transform.rotation;
        maxLeftRot = Quaternion.Euler(transform.eulerAngles - new Vector3(0.0f, animRotAngle, 0.0f));
        maxRightRot = Quaternion.Euler(transform.eulerAngles + new Vector3(0.0f, animRotAngle, 0.0f));
        m_editTileGameobject = thisGT.mesh_editMode.transform;
        if (this.gameObject.transform.position.x < this.gameObject.transform.TransformPoint(m_editTileGameobject.transform.GetChild(0).GetComponent<Renderer>().bounds.center).x)
        {
            offSetPos.x = -0.1f;
        }
        if (this.gameObject.transform.position.z > this.gameObject.transform.TransformPoint(m_editTileGameobject.transform.GetChild(0).GetComponent<Renderer>().bounds.center).z)
        {
            offSetPos.z = 0.1f;
        }
    }

    /// <summary>
    /// In the editor only pointer id -1, the left mouse button, arms the hold; on mobile it arms
    /// only when at most one finger is down. Other platforms never arm it.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (Application.isEditor)
        {
            if (eventData.pointerId == -1)
            {
                isDown = true;
                downTimer = 0.0f;
                mousePos = Input.mousePosition;
            }
        }
        else if (Application.isMobilePlatform)
        {
            if (Input.touchCount <= 1)
            {
                downTimer = 0.0f;
                isDown = true;
                mousePos = Input.mousePosition;
            }
        }
    }

    /// <summary>
    /// Example with requiredHoldDownTime 0.2: on the first frame past 0.2 s, a pointer within 15
    /// pixels of where it went down selects the tile and anything farther gives up, while a release
    /// before then cancels. Only that one frame's distance counts.
    /// </summary>
    private void Update()
    {
        if (isDown)
        {
            if (Application.isEditor)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    isDown = false;
                }
            }
            else if (Application.isMobilePlatform)
            {
                if (Input.touchCount == 0)
                {
                    isDown = false;
                }
            }

            if (isDown)
            {
                downTimer += Time.deltaTime;
                if (downTimer > requiredHoldDownTime && Vector3.Distance(mousePos, Input.mousePosition) < 15)
                {
                    thisGT.ptGrabber.SelectTile(thisGT, true);
                    isDown = false;
                }
                else if (downTimer > requiredHoldDownTime)
                {
                    isDown = false;
                }
            }
        }
    }

    /// <summary>
    /// Leaves inInventory and inUpgrader true, so DragTile takes the upgrader branch and a drop
    /// goes back to the inventory until the pointer rises above the inventory band.
    /// </summary>
    public void ThisTileGrabbedUpgrader()
    {
        if (inUpgrader)
        {
            thisGT.ptGrabber.RemoveFromUpgrader(thisGT);
        }

        thisGT.EnterEditMode();

        doLeft = true;
        inInventory = true;
        inUpgrader = true;
    }

    private Transform m_editTileGameobject;
    private float screenHeight { get { return Screen.height; } }
    private float screenWidth { get { return Screen.width; } }
    /// <summary>
    /// Added to the edit mesh position on each grab and reset by TileDropped; its values also shift
    /// the drag pointer, in pixels.
    /// </summary>
    private Vector3 offSetPos = Vector3.zero;
    /// <summary>
    /// Called with tileOnMap true for a tile lifted from the map and false for one taken from the
    /// inventory. A map tile snaps to its last placed cell before the pickup tween, and that cell
    /// primes the hover cell so the first drag does not look it up again.
    /// </summary>
    public void ThisTileGrabbed(bool tileOnMap)
    {
        if (tileOnMap == false)
        {
            thisGT.EnterEditMode();
        }
        if (offSetPos != Vector3.zero)
        {
            m_editTileGameobject.localPosition += offSetPos;
        }
        gameObject.SetLayer(LayerMask.NameToLayer("Water"), true);
        thisGT.ClearConnections();

        if (tileOnMap)
        {
            thisGT.grabTileMan.TilePickedUp(thisGT);
        }

        if (tileOnMap)
        {
            thisGT.ptGrabber.ShowIndicators();
            // Grid x and y map to world x and z, matching how DragTile rounds world x and z back
            // into cells.
            var temp = transform.position;
            temp.x = thisGT.lastPlacedGridCoords.x;
            temp.z = thisGT.lastPlacedGridCoords.y;
            transform.position = temp;
            currentHoverOverCoords.x = thisGT.lastPlacedGridCoords.x;
            currentHoverOverCoords.y = thisGT.lastPlacedGridCoords.y;
            thisGT.grabTileAnimation.DoTilePickupAnimation();
            thisGT.wasOnMap = true;
        }
        else
        {
            thisGT.grabTileAnimation.DoTilePickupAnimation();
        }

        doLeft = true;
        // An inventory tile starts in inventory mode, so HoveringOverUI hides its mesh and shows
        // the held inventory tile at once.
        inInventory = !tileOnMap;
        if (inInventory)
        {
            HoveringOverUI();
        }
    }

    /// <summary>
    /// Places the tile under the pointer at the depth of its point at setY, keeping its current
    /// height.
    /// </summary>
    public void DragTile()
    {
		Vector3 currentPos = transform.position;
		Vector3 setHeightPos = new Vector3(currentPos.x, thisGT.setY, currentPos.z);
        Camera cam = Camera.main;
        float distance = cam.WorldToScreenPoint(setHeightPos).z;
		Vector3 mousePos = Application.isEditor ? Input.mousePosition : (Vector3)Input.GetTouch(0).position;
        // Shifts the pointer left by an eighth of the screen width and up by a tenth of its height
        // so the tile sits beside the finger; on a 1080 by 1920 screen that is 135 and 192 pixels.
        mousePos.x -= screenWidth / 8 - offSetPos.x;
        mousePos.y += screenHeight / 10 + offSetPos.z;
		Vector3 newPos = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, distance));
        thisGT.grabTileAnimation.UpdateTilePosition(new Vector3(newPos.x, currentPos.y, newPos.z));


        // Turns toward one limit at animRotSpeed degrees per second and switches side once the
        // rotation at the start of the call equals that limit.
        Quaternion currentRot = transform.rotation;
        if (doLeft)
        {
            transform.rotation = Quaternion.RotateTowards(currentRot, maxLeftRot, Time.deltaTime * animRotSpeed);
            if (currentRot == maxLeftRot)
            {
                doLeft = false;
            }
        }
        else
        {
            transform.rotation = Quaternion.RotateTowards(currentRot, maxRightRot, Time.deltaTime * animRotSpeed);
            if (currentRot == maxRightRot)
            {
                doLeft = true;
            }
        }

        // The bands use the shifted y: at or below 10% of the height the tile is dropped into the
        // inventory, up to 32.5% it hovers over the inventory, and higher it is over the map.
        // Because y was raised by a tenth of the height, the drop band needs a raw pointer y of at
        // most -offSetPos.z. On a 1920 pixel screen the inventory band covers raw y up to 432
        // minus offSetPos.z.
        if (inUpgrader == false)
        {
            if (mousePos.y <= Screen.height * 0.1f)
            {
                if (!inInventory)
                {
                    inInventory = true;
                    HoveringOverUI();
                }
                TileDropped();
            }
            else if (mousePos.y <= Screen.height * 0.325f)
            {
                if (!inInventory)
                {
                    inInventory = true;
                    HoveringOverUI();
                }
            }
            else if(inInventory)
            {
                inInventory = false;
                HoveringOverMap();
            }

            if (inInventory)
            {
                MetaMapManager.Instance.tileInventory.inventoryUI.LiveUpdateUI();
            }
            else
            {
                // Rounds the world position to the nearest cell. When the cell changes and has
                // tile data, that tile becomes currentTile and the indicators update; a cell
                // without data keeps the previous ones.
                Vector2 newCoords = new Vector2((int)Mathf.Round(newPos.x), (int)Mathf.Round(newPos.z));
                if (currentHoverOverCoords != newCoords)
                {
                    currentHoverOverCoords = newCoords;
                    MetaTileData thisTile = thisGT.tileBuilder.MetaTileDataAtWorldPos((int)newCoords.x, (int)newCoords.y);
                    MetaMapTile mTile = thisGT.tileBuilder.GetMetaTile(thisTile);
                    if (thisTile != null)
                    {
                        if (mTile != thisGT.currentTile)
                        {
                            thisGT.currentTile = mTile;
                        }
                        thisGT.ptGrabber.UpdateIndicators(thisTile);
                    }
                }
            }
        }
        else
        {
            // Upgrader drags use the same bands but never look up map cells.
            if (mousePos.y <= Screen.height * 0.1f)
            {
                if (!inInventory)
                {
                    inInventory = true;
                    HoveringOverUI();
                }
                TileDropped();
            }
            else if (mousePos.y <= Screen.height * 0.325f)
            {
                if (!inInventory)
                {
                    inInventory = true;
                    HoveringOverUI();
                }
            }
            else if (inInventory)
            {
                inInventory = false;
                HoveringOverMap();
            }

            if (inInventory)
            {
                MetaMapManager.Instance.tileInventory.inventoryUI.LiveUpdateUI();
            }
        }
    }

    /// <summary>
    /// Passes true to the camera mover call unless the tile is in the upgrader or the permanent
    /// onboarding flag is set. It clears the held tile reference and currentTile and resets the
    /// edit mesh offset. The tile then goes, in this priority, to the inventory, to a placement
    /// check or to the upgrader.
    /// </summary>
    public void TileDropped()
    {
        if (inUpgrader == false && SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm == false)
        {
            MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(true);
        }
        thisGT.currentTile = null;
        m_editTileGameobject.transform.localPosition = Vector3.zero;
        MetaMapManager.Instance.tileInventory.inventoryUI.heldTileRef = null;
        if (inInventory)
        {
			m_editTileGameobject.transform.localPosition = Vector3.zero;
            thisGT.ReturnTileToInventory();
        }
        else if (!inUpgrader)
        {
            thisGT.CheckPlacementValidity(false);
        }
        else
        {
            thisGT.SendToUpgrader();
        }
    }

    /// <summary>
    /// Map mode: shows the edit mesh at grabbedY, removes the held inventory tile and shows the
    /// placement indicators.
    /// </summary>
    public void HoveringOverMap()
    {
        thisGT.mesh_editMode.SetActive(true);
        transform.position = new Vector3(transform.position.x, thisGT.grabbedY, transform.position.z);
        MetaMapManager.Instance.tileInventory.inventoryUI.tileReturnScript.DeactivateHeldInventoryTile();
        MetaMapManager.Instance.tileInventory.inventoryUI.LiveUpdateUI();
        thisGT.ptGrabber.ShowIndicators();
    }

    /// <summary>
    /// Inventory mode: hides the edit mesh and lines, lowers the tile to inventoryY and makes a
    /// held inventory tile of its types; when no button exists for those types, the inventory UI is
    /// refreshed first.
    /// </summary>
    public void HoveringOverUI()
    {
        thisGT.mesh_editMode.SetActive(false);
        thisGT.grabTileAnimation.HideLines();
        transform.position = new Vector3(transform.position.x, thisGT.inventoryY, transform.position.z);

        InventoryUIButton btn = MetaMapManager.Instance.tileInventory.inventoryUI.GetButtonOfTypes(thisGT.thisSurfaceType, thisGT.thisTileType);
        if (btn != null)
        {
            MetaMapManager.Instance.tileInventory.inventoryUI.tileReturnScript.MakeHeldInventoryTile(thisGT.thisTileType, thisGT.thisSurfaceType);
        }
        else
        {
            MetaMapManager.Instance.tileInventory.inventoryUI.LiveUpdateUI();
            MetaMapManager.Instance.tileInventory.inventoryUI.tileReturnScript.MakeHeldInventoryTile(thisGT.thisTileType, thisGT.thisSurfaceType);
        }

        thisGT.ptGrabber.HideIndicators();
    }
}
