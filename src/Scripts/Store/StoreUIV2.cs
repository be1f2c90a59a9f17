/*
 * Drives the scrolling store page: it fills each section (special bundle, daily deals, boxes, tile
 * packs, soft and hard currency) from loaded data and then stacks the section parents from top to
 * bottom inside the scroll content. The tile-pack and currency builders spawn their items once,
 * guarded by flags. The currency builders also record their section heights, which
 * UpdateScrollRectSize reads along with bundleShown and tilePacksShown, so the setup methods need
 * to run before it. Tile, box and pack popups are opened through this class, and Escape closes the
 * first open popup in a fixed order, or the store page when none is open. ContentsScroller and
 * MoveParentRects are coroutines that animate positions across frames.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

//Store Manager for New Store UI
public class StoreUIV2 : MonoBehaviour
{
    //Quick References
    public StorePageV2 storePageRef;

    /// <summary>
    /// Seconds ContentsScroller takes to reach its target; timer / scrollDuration is the lerp
    /// fraction, so with zero the loop never runs and the content does not move.
    /// </summary>
    public float scrollDuration;
    public RectTransform scrollPanelContentRT;
    /// <summary>
    /// UpdateScrollRectSize puts the first section at half the content height minus this value,
    /// treating sizeDelta.y / 2 as the top edge.
    /// </summary>
    public float firstStoreItemStartY;

    /// <summary>
    /// Added only to the content height, so it gives empty space below the last section without
    /// moving any section.
    /// </summary>
    public float extraBottomStorePadding;
    
    [Header("Bundles")]
    public RectTransform bundleStorePlacementParent;
    public SingleStoreBundleUI singleBundleUI;
    /// <summary>
    /// Counted in the content height only when bundleShown is true; MoveParentRects also uses it to
    /// work out how far to slide the parent rects.
    /// </summary>
    public float bundleStoreYLength;
    /// <summary>
    /// Set by SetupStoreBundles; it decides whether the bundle height is counted and whether the
    /// tile section starts below the bundle or at the top.
    /// </summary>
    bool bundleShown = false;

    /// <summary>
    /// Rects that MoveParentRects slides upward together.
    /// </summary>
    [SerializeField] private List<RectTransform> _parentRects = new List<RectTransform>(){};
    
    [Header("Tiles")]
    //Tile Store
    public TextMeshProUGUI dailyDealResetTimeText;
    public RectTransform tileStorePlacementParent;
    /// <summary>
    /// One element per daily deal slot; SetupDailyDealsStore reads activeDailyDeals at the same
    /// index, so that list needs at least this many entries.
    /// </summary>
    public SingleDailyDealItemUI[] dailyDealItemUIs;
    public SingleTilePopupStoreUI tileShopPopup;
    public float dailyStoreYLength;
    
    
    [Header("Boxes")]
    public RectTransform boxesStorePlacementParent;
    public StoreBoxUIElement boxElement_Daily;
    public StoreBoxUIElement boxElement_1;
    public StoreBoxUIElement boxElement_2;
    public StoreBoxUIElement boxElement_3;
    public StoreBoxPopUps boxesPopupOBJ;
    ResourceBoxesData titaniumBoxData;
    ResourceBoxesData carbonBoxData;
    ResourceBoxesData masterBoxData;
    public float boxesStoreYLength;

    [Header("Tile Packs")] public GameObject tilePackParentObj;
    public RectTransform packsStorePlacementParent;
    public StorePackUIElement packUIPrefab;
    /// <summary>
    /// Spawned pack rows; Count gives the slot index for the next row's position and decides
    /// whether the pack section is shown.
    /// </summary>
    List<StorePackUIElement> allPackUIs = new List<StorePackUIElement>();
    /// <summary>
    /// Makes SetupTilePackStore run its spawn loop once, so repeat calls do not duplicate rows.
    /// </summary>
    bool packSetupDone = false;
    public Transform packParentTransform;
    public float packStartY;
    public float yPerPack;
    public TileBundlePopupStoreUI tilePackPopup;
    public float packsStoreYLength;
    bool tilePacksShown = false;

    [Header("Soft Currency")]
    public RectTransform softCurrencyStorePlacementParent;
    public Transform softCurrencyItemParent;
    public SingleTokenStoreUI softCurrencyUIPrefab;
    public Sprite[] softTokenSprites;
    /// <summary>
    /// Guard so SpawnSoftCurrencyStore builds its items once.
    /// </summary>
    bool softBuilt = false;
    public float softCurrency_startY;
    public float softCurrency_yPerItem;
    public float softCurrencyStore_StartY;
    /// <summary>
    /// Counts only the soft items actually shown; it drives item positions, the soft section height
    /// and the hard section offset.
    /// </summary>
    int softSpawnCount = 0;
    public float softCurrencyStoreY_StartLength;
    /// <summary>
    /// Derived by SpawnSoftCurrencyStore as the start length plus one softCurrency_yPerItem per
    /// shown item.
    /// </summary>
    public float softCurrencyStoreYLength;
    
    [Header("Hard Currency")]
    public RectTransform hardCurrencyStorePlacementParent;
    public Transform hardCurrencyItemParent;
    public SingleTokenStoreUI hardCurrencyUIPrefab;
    public Sprite[] hardTokenSprites;
    bool hardBuilt = false;
    public float hardCurrency_startY;
    public float hardCurrency_yPerItem;
    public float hardCurrencyStore_StartY;
    int hardSpawnCount = 0;
    public float hardCurrencyStoreY_StartLength;
    /// <summary>
    /// Derived by SpawnHardCurrencyStore the same way from hardSpawnCount.
    /// </summary>
    public float hardCurrencyStoreYLength;

    /// <summary>
    /// Created on the first SetupStoreBundles call and reused after that.
    /// </summary>
    public SpecialOffersConditions SpecialOffersConditions { get; private set; } = null;

    private void Update()
    {
        // TotalSeconds is truncated to whole seconds before formatting, e.g. 3725.9 becomes 3725,
        // and the text is refreshed every frame.
        dailyDealResetTimeText.text = SpeedwayTime.SecondsToHMSString((int)SpeedwayGameManager.Instance.timeToNextDay.TotalSeconds);

        // Escape closes the tile popup first, then the box popup, then the pack popup, so only one
        // closes per press.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (tileShopPopup.gameObject.activeInHierarchy)
            {
                tileShopPopup.CloseTilePopup();
            }
            else if (boxesPopupOBJ.gameObject.activeInHierarchy)
            {
                boxesPopupOBJ.ClosePopUp();
            }
            else if (tilePackPopup.gameObject.activeInHierarchy)
            {
                tilePackPopup.PopupClosed();
            }
            else
            {
                // The store page itself is closed only when none of the three popups is active.
                MetaMapManager.Instance.mapUIMan.CloseStorePage();
            }
        }
    }

    /// <summary>
    /// Picks the current special offer and shows it in the bundle slot.
    /// </summary>
    public void SetupStoreBundles()
    {
        if (SpecialOffersConditions == null)
        {
            SpecialOffersConditions = new SpecialOffersConditions();
        }

        ResourceBundleData availableBundle = SpecialOffersConditions.GetBundleData();
        
        // The bundle UI receives the result even when it is null; bundleShown only records whether
        // an offer was found.
        singleBundleUI.SetupBundleDeal(availableBundle);
        if (availableBundle == null)
        {
            bundleShown = false;
        }
        else
        {
            bundleShown = true;
        }
    }

    /// <summary>
    /// Fills each daily deal slot from the active deals and refreshes the reset countdown at once,
    /// without waiting for the next Update.
    /// </summary>
    public void SetupDailyDealsStore()
    {
        for (int i = 0; i < dailyDealItemUIs.Length; i++)
        {
            dailyDealItemUIs[i].SetupDailyDealItem(SpeedwayGameManager.Instance.rewardsMan.activeDailyDeals[i]);
        }

        dailyDealResetTimeText.text = SpeedwayTime.SecondsToHMSString((int)SpeedwayGameManager.Instance.timeToNextDay.TotalSeconds);
    }

    /// <summary>
    /// For deals of type "tile", swaps the main menu for the edit panel with its inventory visible
    /// before the popup opens; other deal types only hide the helper.
    /// </summary>
    public void TilePopupSetup(ResourceDailyDealData dailyDealRef)
    {
        storePageRef.mapUIMan.helperPanel.HideHelper();

        if (dailyDealRef.DealType == "tile")
        {
            storePageRef.mapUIMan.mainMenuPanel.DisableUIScreen();
            storePageRef.mapUIMan.editUIPanel.EnableUIScreen();
            storePageRef.mapUIMan.editUIPanel.ShowInventoryUI();
        }

        tileShopPopup.OpenTilePopup(dailyDealRef);
    }

    /// <summary>
    /// Matches each box entry by BoxID against four fixed IDs; other IDs are ignored, and if an ID
    /// appears twice the later entry wins.
    /// </summary>
    public void SetupBoxesStore()
    {
        for (int i = 0; i < StickJsonData.Boxes.DataCount; i++)
        {
            var resourceBoxesData = StickJsonData.Boxes.GetData<ResourceBoxesData>(i);

            if (resourceBoxesData.BoxID == "box_Daily")
            {
                boxElement_Daily.SetupBoxElement(resourceBoxesData);
            }
            else if (resourceBoxesData.BoxID == "box_store_01")
            {
                boxElement_1.SetupBoxElement(resourceBoxesData);
            }else if (resourceBoxesData.BoxID == "box_store_02")
            {
                boxElement_2.SetupBoxElement(resourceBoxesData);
            }else if (resourceBoxesData.BoxID == "box_store_03")
            {
                boxElement_3.SetupBoxElement(resourceBoxesData);
            }
            
        }
    }

    public void OpenBoxPopup(ResourceBoxesData boxData)
    {
        // Box popups do not open while the permanent onboarding flag is set.
        if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            boxesPopupOBJ.BoxPopupSetup(boxData.BoxID , boxData); 
        }
    }

    /// <summary>
    /// Restores the main menu only when the store was opened from it, then hides all three popups
    /// whichever one was open, and finally lets the helper panel re-check this store screen.
    /// </summary>
    public void ClosePopup()
    {
        if (storePageRef.mapUIMan.isFromMainMenu)
        {
            storePageRef.mapUIMan.mainMenuPanel.EnableUIScreen();
        }
        storePageRef.mapUIMan.mainMenuPanel.offScreenIndicators.gameObject.SetActive(false);

        storePageRef.mapUIMan.editUIPanel.DisableUIScreen();

        tileShopPopup.gameObject.SetActive(false);
        boxesPopupOBJ.gameObject.SetActive(false);
        tilePackPopup.gameObject.SetActive(false);
        
        storePageRef.mapUIMan.helperPanel.CheckHelperForActivatedScreen(storePageRef.screenID);
    }

    /// <summary>
    /// Spawns a row for each tile pack in group 1; other groups are skipped.
    /// </summary>
    public void SetupTilePackStore()
    {
        if (!packSetupDone)
        {
            for (int i = 0; i < StickJsonData.TilePacks.DataCount; i++)
            {
                ResourceTilePackData bundleData = StickJsonData.TilePacks.GetData<ResourceTilePackData>(i);

                if (bundleData.GroupID == 1)
                {
                    StorePackUIElement newBundle = Instantiate(packUIPrefab, packParentTransform);
                    newBundle.gameObject.SetActive(true);
                    // Rows stack downward by their count so far, e.g. packStartY 0 and yPerPack
                    // 150 put the third row at -300.
                    newBundle.thisRT.anchoredPosition = new Vector3(0, packStartY - (yPerPack * allPackUIs.Count), 0);
                    newBundle.SetupBundleUIElement(bundleData, this);
                    allPackUIs.Add(newBundle);
                }
            }

            // With no group 1 packs the pack section is hidden, and UpdateScrollRectSize then
            // leaves out its height.
            if (allPackUIs.Count > 0)
            {
                tilePacksShown = true;
                tilePackParentObj.SetActive(true);
            }
            else
            {
                tilePacksShown = false;
                tilePackParentObj.SetActive(false);
            }

            packSetupDone = true;
        }
    }

    /// <summary>
    /// Moves only the y of the content parent to p_endYPos and keeps x. Vector2.Lerp clamps the
    /// fraction to 1, so the last frame lands exactly on the target. It uses scaled delta time.
    /// </summary>
    public IEnumerator ContentsScroller(float p_endYPos)
    {

        Vector2 startYPos = new Vector2(storePageRef.contentParent.anchoredPosition.x, storePageRef.contentParent.anchoredPosition.y);
        Vector2 endYPos = new Vector2(storePageRef.contentParent.anchoredPosition.x, p_endYPos);

        float timer = 0;

        while (timer < scrollDuration)
        {
            timer += Time.deltaTime;
            storePageRef.contentParent.anchoredPosition = Vector2.Lerp(startYPos, endYPos, timer / scrollDuration);
            yield return null;
        }

    }
    
    
    /// <summary>
    /// Spawns a row for each soft currency entry marked to show in the store, then records the
    /// section height.
    /// </summary>
    public void SpawnSoftCurrencyStore()
    {
        if (!softBuilt)
        {
            for (int i = 0; i < StickJsonData.SoftCurrency.DataCount; i++)
            {
                ResourceSoftCurrencyData tokenShopOption = StickJsonData.SoftCurrency.GetData<ResourceSoftCurrencyData>(i);

                if (tokenShopOption.SoftCurrencyShowInStore)
                {
                    SingleTokenStoreUI newTokenStoreUI = Instantiate(softCurrencyUIPrefab, softCurrencyItemParent);
                    // Positions use softSpawnCount rather than i, so skipped entries leave no gap:
                    // with startY 0 and 120 per item, shown entries 0 and 2 land at 0 and -120.
                    newTokenStoreUI.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, softCurrency_startY - (softCurrency_yPerItem * softSpawnCount));
                    newTokenStoreUI.gameObject.SetActive(true);
                    // The sprite is chosen by data index i, falling back to the last sprite when i
                    // passes the array end, e.g. 3 sprites and i = 5 gives sprites[2].
                    var foundSprite = softTokenSprites[softTokenSprites.Length-1];
                    if (i < softTokenSprites.Length)
                    {
                        foundSprite = softTokenSprites[i];
                    }
                    newTokenStoreUI.SetupSoftTokens(tokenShopOption, foundSprite);
                    softSpawnCount++;
                }
            }

            // e.g. a start length of 200, 4 shown items and 120 per item give a length of 680.
            softCurrencyStoreYLength = softCurrencyStoreY_StartLength + (softSpawnCount * softCurrency_yPerItem);
            softBuilt = true;
        }
    }
    
    /// <summary>
    /// Same pattern as the soft store, for hard currency entries with ShowInStore set.
    /// </summary>
    public void SpawnHardCurrencyStore()
    {
        if (!hardBuilt)
        {
            for (int i = 0; i < StickJsonData.HardCurrency.DataCount; i++)
            {
                ResourceHardCurrencyData tokenShopOption = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(i);

                if (tokenShopOption.ShowInStore)
                {
                    SingleTokenStoreUI newTokenStoreUI = Instantiate(hardCurrencyUIPrefab, hardCurrencyItemParent);
                    newTokenStoreUI.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, hardCurrency_startY - (hardCurrency_yPerItem * hardSpawnCount));
                    newTokenStoreUI.gameObject.SetActive(true);
                    var foundSprite = hardTokenSprites[hardTokenSprites.Length-1];
                    if (i < hardTokenSprites.Length)
                    {
                        foundSprite = hardTokenSprites[i];
                    }
                    newTokenStoreUI.SetupTokenStoreUI(tokenShopOption, foundSprite);
                    hardSpawnCount++;
                }
            }
            // Offsets the hard section down by the soft rows already spawned, so it reflects them
            // only if SpawnSoftCurrencyStore ran first; UpdateScrollRectSize later overwrites this
            // y.
            hardCurrencyStorePlacementParent.anchoredPosition = new Vector2(0, hardCurrencyStore_StartY - (softSpawnCount * softCurrency_yPerItem));
            hardCurrencyStoreYLength = hardCurrencyStoreY_StartLength + (hardSpawnCount * hardCurrency_yPerItem);
            hardBuilt = true;
        }
    }

    //After items updated for store
    public void UpdateScrollRectSize()
    {
        //Calc Y size using parents
        float yDeltaSize = dailyStoreYLength + boxesStoreYLength + softCurrencyStoreYLength + hardCurrencyStoreYLength + extraBottomStorePadding;

        // The optional bundle and tile-pack heights are added only when those sections are shown.
        if (bundleShown)
        {
           yDeltaSize += bundleStoreYLength; 
        }
        if (tilePacksShown)
        {
            yDeltaSize += packsStoreYLength;
        }
        
        // Only the height changes; the content keeps its width.
        scrollPanelContentRT.sizeDelta = new Vector2(scrollPanelContentRT.sizeDelta.x, yDeltaSize);

        float adjusterPlacement = 0;
        
        //Set Parent Y Anchors
        if (bundleShown)
        {
            // The bundle sits at the top edge and the cursor moves down by its length, so the tile
            // section starts below it.
            bundleStorePlacementParent.anchoredPosition = new Vector2(bundleStorePlacementParent.anchoredPosition.x, (scrollPanelContentRT.sizeDelta.y / 2) - firstStoreItemStartY);
            adjusterPlacement = bundleStorePlacementParent.anchoredPosition.y - bundleStoreYLength;
        }
        else
        {
            // Without a bundle, the tile section takes the top position.
            adjusterPlacement = (scrollPanelContentRT.sizeDelta.y / 2) - firstStoreItemStartY;
        }
        
        // Each section is placed at the cursor, which then drops by that section's length: e.g.
        // height 2000, firstStoreItemStartY 100, no bundle puts tiles at 900 and, with
        // dailyStoreYLength 500, boxes at 400.
        tileStorePlacementParent.anchoredPosition = new Vector2(tileStorePlacementParent.anchoredPosition.x, adjusterPlacement);
        adjusterPlacement = tileStorePlacementParent.anchoredPosition.y - dailyStoreYLength;
        
        boxesStorePlacementParent.anchoredPosition = new Vector2(boxesStorePlacementParent.anchoredPosition.x, adjusterPlacement);
        adjusterPlacement = boxesStorePlacementParent.anchoredPosition.y - boxesStoreYLength;

        // Skipped when there are no packs, so the soft section moves up into the pack section's
        // space.
        if (tilePacksShown)
        {
            packsStorePlacementParent.anchoredPosition =
                new Vector2(packsStorePlacementParent.anchoredPosition.x, adjusterPlacement);
            adjusterPlacement = packsStorePlacementParent.anchoredPosition.y - packsStoreYLength;
        }
        
        softCurrencyStorePlacementParent.anchoredPosition = new Vector2(softCurrencyStorePlacementParent.anchoredPosition.x,adjusterPlacement);
        adjusterPlacement = softCurrencyStorePlacementParent.anchoredPosition.y - softCurrencyStoreYLength;
        
        // Hard currency is placed last, so its length affects only the total content height.
        hardCurrencyStorePlacementParent.anchoredPosition = new Vector2(hardCurrencyStorePlacementParent.anchoredPosition.x, adjusterPlacement);
    }

    /// <summary>
    /// Over the first half of duration, slides every parent rect up by bundleStoreYLength - 200
    /// (e.g. 500 gives 300). Unscaled time keeps it moving while timeScale is 0, and Mathf.Lerp
    /// clamps, so the last frame reaches the end.
    /// </summary>
    public IEnumerator MoveParentRects(float duration)
    {
        List<float> startingPos = new List<float>();
        List<float> endPos = new List<float>();
        
        for (int i = 0; i < _parentRects.Count; i++)
        {
            startingPos.Add(_parentRects[i].anchoredPosition.y);
            endPos.Add(_parentRects[i].anchoredPosition.y + bundleStoreYLength - 200);
        }
        
        var timer = 0f;
        while (timer < duration / 2)
        {
            timer += Time.unscaledDeltaTime;
            for (int i = 0; i < _parentRects.Count; i++)
            {
  
                _parentRects[i].anchoredPosition = new Vector2(_parentRects[i].anchoredPosition.x, Mathf.Lerp(startingPos[i] ,endPos[i], timer / (duration / 2)));
            }
            
            yield return null;
        }
    }
    
}
