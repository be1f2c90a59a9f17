using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map edit panel: the inventory strip (one button per kind of stored tile, with its count), and the save and
/// revert buttons of the map edit. The store shows the strip alone (ShowInventoryUI).
/// </summary>
public class InventoryUI : SprintUIScreen
{
    [Header("Inventory Strip")]
    public ScrollRect scrollRect;
    public RectTransform buttonParent;
    public InventoryUIButton inventoryButtonPrefab;
    public float buttonSpacing = 180.0f;
    public float buttonSlideOffDistance = 250.0f;
    public InventoryTileReturn tileReturnScript;
    public UpgradeDragTile upgradeDragTile;

    [Header("Edit Buttons")]
    public Button saveButton;
    public Button revertButton;
    public TextMeshProUGUI revertCountText;
    public GameObject cannotSaveObj;
    public TextMeshProUGUI cannotSaveCityText;

    [System.NonSerialized]
    public GrabbableTile heldTileRef;
    [System.NonSerialized]
    public bool inEditView;
    [System.NonSerialized]
    public bool inUpgradeView;
    [System.NonSerialized]
    public bool popupRevertHelper;

    private List<InventoryUIButton> inventoryButtons = new List<InventoryUIButton>();
    private Dictionary<InventoryUIButton, Vector2> buttonTargets = new Dictionary<InventoryUIButton, Vector2>();
    private int revertChangeCount;
    private bool editButtonsOn = true;

    void Awake()
    {
        cannotSaveObj.SetActive(false);
    }

    void OnEnable()
    {
        saveButton.onClick.AddListener(SaveEditChanges);
        revertButton.onClick.AddListener(RevertEditChanges);
    }

    void OnDisable()
    {
        saveButton.onClick.RemoveAllListeners();
        revertButton.onClick.RemoveAllListeners();
    }

    #region Screen
    public override void EnableUIScreen()
    {
        base.EnableUIScreen();

        inEditView = true;
        saveButton.gameObject.SetActive(true);
        revertButton.gameObject.SetActive(true);
        RebuildUI();
    }

    public override void DisableUIScreen()
    {
        base.DisableUIScreen();

        inEditView = false;
    }

    /// <summary>
    /// Shows only the inventory strip (from the store), without the edit buttons; tiles can't be dragged out.
    /// </summary>
    public void ShowInventoryUI()
    {
        inEditView = false;
        saveButton.gameObject.SetActive(false);
        revertButton.gameObject.SetActive(false);
        cannotSaveObj.SetActive(false);
        RebuildUI();
    }
    #endregion

    #region Edit Buttons
    public void SaveEditChanges()
    {
        GrabTilePieceManager grabTileMan = MetaMapManager.Instance.grabTileMan;

        if (grabTileMan.invalidBreakOccurred)
        {
            return;
        }

        grabTileMan.SaveAllChanges();
        CloseEditMode();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckEditSaved();
        }
    }

    public void RevertEditChanges()
    {
        MetaMapManager.Instance.grabTileMan.RevertChanges();
        CloseEditMode();
    }

    private void CloseEditMode()
    {
        MetaMapManager metaMapMan = MetaMapManager.Instance;

        metaMapMan.baseClickHandler.ActivateBaseClickHandler();
        metaMapMan.playerClicker.DeactivatePlayerTileGrabber();
        metaMapMan.metaTileBuilder.HideTileMap();
        SoundManager.Instance.PlayBgMusic(BGMusic.MenuLoop);
        metaMapMan.mapUIMan.OpenMainMenu(true, true);
    }

    /// <summary>
    /// Counts one more change on the revert button, or (false) clears the count.
    /// </summary>
    public void RevertIconChange(bool addChange)
    {
        if (addChange)
        {
            revertChangeCount++;
        }
        else
        {
            revertChangeCount = 0;
        }

        revertCountText.text = revertChangeCount.ToString();
        revertCountText.gameObject.SetActive(revertChangeCount > 0);
    }

    public void CanSaveDisplay()
    {
        saveButton.interactable = editButtonsOn;
        cannotSaveObj.SetActive(false);
    }

    /// <summary>
    /// The edit has cut a city or base off the main city: it can't be saved.
    /// </summary>
    public void CannotSaveDisplay(CityBaseTileHandler cityRef)
    {
        saveButton.interactable = false;
        cannotSaveObj.SetActive(true);
        cannotSaveCityText.text = cityRef.CityData.CityName;
    }

    public void TurnButtonsOff()
    {
        editButtonsOn = false;
        saveButton.interactable = false;
        revertButton.interactable = false;
    }

    public void TurnButtonsOn()
    {
        editButtonsOn = true;
        saveButton.interactable = !MetaMapManager.Instance.grabTileMan.invalidBreakOccurred;
        revertButton.interactable = true;
    }
    #endregion

    #region Inventory Strip
    public InventoryUIButton GetButtonOfTypes(GrabTileSurfaceTypes surfType, GrabTileRoadTypes roadType)
    {
        for (int i = 0; i < inventoryButtons.Count; i++)
        {
            if (inventoryButtons[i].surfType == surfType && inventoryButtons[i].roadType == roadType)
            {
                return inventoryButtons[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A tile has been dragged out of the strip: no other can be taken until it is let go.
    /// </summary>
    public void InventoryItemGrabbed()
    {
        for (int i = 0; i < inventoryButtons.Count; i++)
        {
            inventoryButtons[i].MakeNonInteractive();
        }
    }

    /// <summary>
    /// Makes the strip again, one button per kind of tile in stock.
    /// </summary>
    public void RebuildUI()
    {
        for (int i = 0; i < inventoryButtons.Count; i++)
        {
            Destroy(inventoryButtons[i].gameObject);
        }
        inventoryButtons.Clear();
        buttonTargets.Clear();

        List<GrabTilePieceItem> shownItems = GetShownItems();
        for (int i = 0; i < shownItems.Count; i++)
        {
            inventoryButtons.Add(CreateButton(shownItems[i], i));
        }
    }

    /// <summary>
    /// Keeps the strip in step while a tile is held: a button for every kind in stock and for the held kind, the
    /// others slide away and the rest slide into place.
    /// </summary>
    public void LiveUpdateUI()
    {
        List<GrabTilePieceItem> shownItems = GetShownItems();
        bool holdingTile = MetaMapManager.Instance.playerClicker.holdingTile;

        for (int i = inventoryButtons.Count - 1; i >= 0; i--)
        {
            InventoryUIButton button = inventoryButtons[i];

            if (!shownItems.Exists(x => x.thisSurfType == button.surfType && x.thisRoadType == button.roadType))
            {
                button.SlideAndDestroyButton(buttonTargets[button] - new Vector2(0.0f, buttonSlideOffDistance));
                buttonTargets.Remove(button);
                inventoryButtons.RemoveAt(i);
            }
        }

        List<InventoryUIButton> orderedButtons = new List<InventoryUIButton>();

        for (int i = 0; i < shownItems.Count; i++)
        {
            InventoryUIButton button = GetButtonOfTypes(shownItems[i].thisSurfType, shownItems[i].thisRoadType);

            if (button == null)
            {
                button = CreateButton(shownItems[i], i);
                inventoryButtons.Add(button);
            }
            else if (buttonTargets[button] != ButtonPosition(i))
            {
                buttonTargets[button] = ButtonPosition(i);
                button.SlideToNextPosition(ButtonPosition(i));
            }

            if (shownItems[i].numberOfStoredTiles <= 0)
            {
                button.MakeEmpty();
            }

            if (holdingTile)
            {
                button.MakeNonInteractive();
            }
            else
            {
                button.MakeInteractive();
            }

            orderedButtons.Add(button);
        }

        inventoryButtons = orderedButtons;
    }

    private List<GrabTilePieceItem> GetShownItems()
    {
        List<GrabTilePieceItem> shownItems = new List<GrabTilePieceItem>();
        List<GrabTilePieceItem> allItems = SpeedwayGameManager.Instance.roadTileMan.allTileItems;
        bool holdingTile = MetaMapManager.Instance.playerClicker.holdingTile && heldTileRef != null;

        for (int i = 0; i < allItems.Count; i++)
        {
            bool isHeldKind = holdingTile && heldTileRef.thisSurfaceType == allItems[i].thisSurfType && heldTileRef.thisTileType == allItems[i].thisRoadType;

            if (allItems[i].numberOfStoredTiles > 0 || isHeldKind)
            {
                shownItems.Add(allItems[i]);
            }
        }

        return shownItems;
    }

    private InventoryUIButton CreateButton(GrabTilePieceItem item, int index)
    {
        InventoryUIButton button = Instantiate(inventoryButtonPrefab, buttonParent);
        button.gameObject.SetActive(true);
        button.scrollRect = scrollRect;
        button.inventory = MetaMapManager.Instance.tileInventory;
        button.inventoryUI = this;
        button.buttonRT.anchoredPosition = ButtonPosition(index);
        button.SetupInventoryItem(item);

        if (MetaMapManager.Instance.playerClicker.holdingTile)
        {
            button.MakeNonInteractive();
        }

        buttonTargets[button] = ButtonPosition(index);

        return button;
    }

    private Vector2 ButtonPosition(int index)
    {
        return new Vector2(index * buttonSpacing, 0.0f);
    }
    #endregion
}
