/*
 * Shows one purchasable bundle offer, lays out up to three of its reward items, counts down to the
 * special offer's end, and grants the contents once a purchase completes. SetupBundleDeal stores
 * the bundle reference that AttemptPurchaseBundleDeal, Update, FinalisePurchaseOfBundle and the
 * purchase coroutine all check first, so a null bundle hides the panel and makes those calls do
 * nothing. Items are tried in a fixed order (box, tile pack, hard currency, soft currency, skin),
 * and the first three present are placed using the single, double or triple X values.
 * FinalisePurchaseOfBundle grants rewards, ends the offer and disables the buy button, then
 * VisualPurchaseUpdateCR plays the reward visuals and re-enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class SingleStoreBundleUI : MonoBehaviour
{
    public MetaRewardsUIHandler rewardsUI;
    /// <summary>
    /// Set only by SetupBundleDeal; while null, Update shows no timer and the purchase methods
    /// return without acting.
    /// </summary>
    private ResourceBundleData bundleDataRef;

    [Header("Bundle UI")]
    public TextMeshProUGUI bundleName;
    public TextMeshProUGUI bundlePriceText;

    [Header("UI Elements")]
    public float singlePrizeXValue;
    public float[] doublePrizeXValues;
    public GameObject doublePrizePlusObj;
    public float[] triplePrizeXValues;
    public GameObject triplePrizePlusObj;
    [Space]
    public GameObject hardCurrencyObj;
    public Image hardCurrencyImage;
    public TextMeshProUGUI hardCurrencyValue;
    public GameObject softCurrencyObj;
    public Image softCurrencyImage;
    public TextMeshProUGUI softCurrencyValue;
    public GameObject boxItemObj;
    public TextMeshProUGUI boxNameText;
    public Image boxImage;
    public GameObject tileItemObj;
    [SerializeField]
    private Button _purchaseBundle;
    [SerializeField]
    private Tile _tile;
    [SerializeField]
    private List<Tile> _bundleTiles = new List<Tile>();
    public TextMeshProUGUI tileItemNumText;
    [SerializeField]
    private TextMeshProUGUI _bundleOfferText;
    [SerializeField]
    private TextMeshProUGUI _bundleTimerText;
    /// <summary>
    /// The Vector2 layout fields hold two ends of a range. setupBundleTiles blends between them by
    /// how full the first tile row is.
    /// </summary>
    [SerializeField]
    private Vector2 _xSeperation;
    [SerializeField]
    private float _ySeperation;
    [SerializeField]
    private Vector2 _yOffset;
    [SerializeField]
    private Vector2 _xOffset;
    [SerializeField]
    private Vector2 _scalePerTile;
    [SerializeField]
    private float _TestscalePerTile;
    [SerializeField]
    private int _tilesPerRow;
    public GameObject skinItemObj;
    public Image skinImage;
    public TextMeshProUGUI skinItemNumText;
    [Header("Animation")]
    [SerializeField]
    private SprintUIAnimationScript _bundleOffAnimation;

    public void SetupBundleDeal(ResourceBundleData bundleRef)
    {
        bundleDataRef = bundleRef;

        if (bundleDataRef == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Puts the off-animation rect back at X 0 and keeps its Y. This undoes any horizontal
        // offset left by an earlier off-animation, so the panel appears in place again.
        _bundleOffAnimation.thisRectTransform.anchoredPosition = new Vector2(0, _bundleOffAnimation.thisRectTransform.anchoredPosition.y);

        bundleName.text = bundleDataRef.GetName;
        bundlePriceText.text = SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetPriceForProductID(bundleDataRef.GetBundleID);
            
        // Holds the item objects shown, in the order they were picked. Its count caps the items at
        // three and decides which layout is used, and its order decides which slot each item gets.
        List<GameObject> activeItemObjs = new List<GameObject>();

        if (!string.IsNullOrEmpty(bundleDataRef.GetBox))
        {

            boxItemObj.SetActive(true);
            activeItemObjs.Add(boxItemObj);


            // The box name comes from the JSON box data, while the sprite comes from the rewards
            // manager's display data for the same box ID.
            ResourceBoxesData boxData = StickJsonData.Boxes.GetData<ResourceBoxesData>(bundleDataRef.GetBox);
            boxNameText.text = boxData.BoxName;
            BoxDisplayData displayData = SpeedwayGameManager.Instance.rewardsMan.GetBoxDisplayData(bundleDataRef.GetBox);
            boxImage.sprite = displayData.largeSprite;
        }
        else
        {
            boxItemObj.SetActive(false);
        }

        // A box is always added first, so these count checks only matter later. For example, with
        // a box, tiles and hard currency already shown, soft currency and skin stay hidden even if
        // the bundle holds them.
        if (activeItemObjs.Count < 3 && !string.IsNullOrEmpty(bundleDataRef.GetTile))
        {
            tileItemObj.SetActive(true);
            setupBundleTiles(bundleDataRef.GetTile);

            activeItemObjs.Add(tileItemObj);
        }
        else
        {
            tileItemObj.SetActive(false);
        }

        if (activeItemObjs.Count < 3 && bundleDataRef.GetHardCurrency > 0)
        {
            hardCurrencyObj.SetActive(true);
            hardCurrencyValue.text = bundleDataRef.GetHardCurrency.ToString();
            activeItemObjs.Add(hardCurrencyObj);
        }
        else
        {
            hardCurrencyObj.SetActive(false);
        }

        if (activeItemObjs.Count < 3 && bundleDataRef.GetSoftCurrency > 0)
        {
            softCurrencyObj.SetActive(true);
            softCurrencyValue.text = RewardManager.ValueToAbbreviatedValue(bundleDataRef.GetSoftCurrency);
            activeItemObjs.Add(softCurrencyObj);
        }
        else
        {
            softCurrencyObj.SetActive(false);
        }

        if (activeItemObjs.Count < 3 && !string.IsNullOrEmpty(bundleDataRef.GetSkinOdds))
        {
            ResourceSkinOddsData skinOddsData = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(bundleDataRef.GetSkinOdds);

            // The skin is shown and counted only if a display entry's skinID matches the odds
            // data; otherwise it stays hidden and frees the slot.
            SkinPartDisplayData skinPartToFind = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == skinOddsData.SkinID);
            if (skinPartToFind != null)
            {
                skinItemObj.SetActive(true);
                skinImage.sprite = skinPartToFind.itemRef.skinPartSprite;
                skinItemNumText.text = skinOddsData.Amount.ToString();

                activeItemObjs.Add(skinItemObj);
            }
            else
            {
                skinItemObj.SetActive(false);
            }
            
        }
        else
        {
            skinItemObj.SetActive(false);
        }

              
        // With zero items, none of the branches run, so positions and plus signs are left as they
        // were.
        if (activeItemObjs.Count == 1)
        {
            RectTransform rt = activeItemObjs[0].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(singlePrizeXValue ,rt.anchoredPosition.y);
            doublePrizePlusObj.SetActive(false);
            triplePrizePlusObj.SetActive(false);
        }
        else if (activeItemObjs.Count == 2)
        {
            RectTransform rt = activeItemObjs[0].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(doublePrizeXValues[0], rt.anchoredPosition.y);
            rt = activeItemObjs[1].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(doublePrizeXValues[1], rt.anchoredPosition.y);
            doublePrizePlusObj.SetActive(true);
            triplePrizePlusObj.SetActive(false);
        }
        else if(activeItemObjs.Count == 3)
        {
            // With three items, the first one picked goes to the middle value [1] and the second
            // to [0]. For example, box, tiles and hard currency put the box at [1], the tiles at
            // [0] and the currency at [2].
            RectTransform rt = activeItemObjs[0].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(triplePrizeXValues[1], rt.anchoredPosition.y);
            rt = activeItemObjs[1].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(triplePrizeXValues[0], rt.anchoredPosition.y);
            rt = activeItemObjs[2].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(triplePrizeXValues[2], rt.anchoredPosition.y);
            doublePrizePlusObj.SetActive(false);
            triplePrizePlusObj.SetActive(true);
        }
    }

    /// <summary>
    /// Only starts the store purchase for the bundle ID; nothing is granted here.
    /// </summary>
    public void AttemptPurchaseBundleDeal()
    {

        if (bundleDataRef != null)
        {
            SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.BuyProductID(bundleDataRef.GetBundleID);
        }
    }

    void Update()
    {
        if(bundleDataRef != null)
        {
            // TimeSpan.ToString gives "hh:mm:ss.fffffff" when under a day and "d.hh:mm:ss.fffffff"
            // when a day or more, and splitting on '.' and ':' turns each into parts. So
            // "05:12:30.12" shows as "05h 12m 30s", and "2.05:12:30.12" shows as "2d 05h 12m".
            string[] splitTime = (StickPlayerPrefs.GetDate("SpecialOfferEndDate") - DateTime.Now).ToString().Split('.', ':');
            if((StickPlayerPrefs.GetDate("SpecialOfferEndDate") - DateTime.Now).TotalMinutes < 1440)
            {
                _bundleTimerText.text = splitTime[0] + "h " + splitTime[1] + "m " + splitTime[2] + "s";   
            }
            else
            {
                _bundleTimerText.text = splitTime[0] + "d " + splitTime[1] + "h " + splitTime[2] + "m";
            }


            // Once the end date has passed, this runs on every frame for as long as the
            // "HasEndedOffer" flag stays false, opening the store page each time.
            if(StickPlayerPrefs.GetDate("SpecialOfferEndDate") < DateTime.Now)
            {
                if(StickPlayerPrefs.GetBool("HasEndedOffer") == false)
                    MetaMapManager.Instance.mapUIMan.OpenStorePage();
            }
        }
    }

    public void BundlePurchaseFailed()
    {

    }

    /// <summary>
    /// setupBundleTiles indexes this fixed pool by position, so a tile pack is expected to hold at
    /// most 15 tile IDs.
    /// </summary>
    private void setupTiles()
    {
        for (int i = 0; i < 15; i++)
        {
            Tile tempTile = Instantiate(_tile, tileItemObj.transform);
            _bundleTiles.Add(tempTile);
        }
    }

    /// <summary>
    /// Loads the pack's tile IDs, creates the pool on first use, hides the unused pool entries and
    /// initialises one preview per ID. It then arranges the previews in centred rows of
    /// _tilesPerRow.
    /// </summary>
    private void setupBundleTiles(string tileBundle)
    {
        ResourceTilePackData bundleTiles = StickJsonData.TilePacks.GetData<ResourceTilePackData>(tileBundle);
        int amountOfTiles = bundleTiles.TileIDs.Length;

        if (_bundleTiles.Count == 0)
        {
            setupTiles();
        }

        for (int i = amountOfTiles; i < _bundleTiles.Count; i++)
        {
            _bundleTiles[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < bundleTiles.TileIDs.Length; i++)
        {
            _bundleTiles[i].Initialise(bundleTiles.TileIDs[i]);
            _bundleTiles[i].gameObject.SetActive(true);
        }

        int thisRow = 0;
        int column = 0;
        float xSpace;

        // Mathf.Lerp clamps t to 0..1, so any pack of a full row or more uses the .y ends. For
        // example, 2 tiles with 5 per row gives t = 0.4.
        float xSeperation = Mathf.Lerp(_xSeperation.x, _xSeperation.y, (float)amountOfTiles / _tilesPerRow);
        float scalePerTile = Mathf.Lerp(_scalePerTile.x, _scalePerTile.y, (float)amountOfTiles / _tilesPerRow);
        float xOffSet = Mathf.Lerp(_xOffset.x, _xOffset.y, (float)amountOfTiles/ _tilesPerRow);
        float yOffSet = Mathf.Lerp(_yOffset.x, _yOffset.y, (float)amountOfTiles / _tilesPerRow);

        // A row of n tiles spans n-1 separations, and half of that span is subtracted later to
        // centre the row on X 0.
        if (amountOfTiles < _tilesPerRow)
        {

            xSpace = xSeperation * (amountOfTiles - 1);
        }
        else
        {
            xSpace = xSeperation * (_tilesPerRow - 1);
        }

        for (int i = 0; i < amountOfTiles; i++)
        {
            // A new row starts every _tilesPerRow tiles and moves down by _ySeperation. A shorter
            // last row gets its own width so it stays centred. For example, 7 tiles, 5 per row and
            // a separation of 100 give X values -200..200, then -50 and 50.
            if (i % _tilesPerRow == 0 && i != 0)
            {
                thisRow += 1;
                column = 0;

                if (amountOfTiles - i < _tilesPerRow)
                {
                    xSpace = xSeperation * (amountOfTiles - i - 1);
                }
            }

            float firstPos = (0 - (xSpace / 2)) + (xSeperation * column);

            _bundleTiles[i].SetPosition(new Vector2(firstPos + xOffSet, -_ySeperation * thisRow + yOffSet));
            _bundleTiles[i].SetScale(new Vector3(scalePerTile, scalePerTile, 1));
            column += 1;
        }
    }



    /// <summary>
    /// Records the bundle as bought in player prefs under its ID. It then grants the hard and soft
    /// currency, the box, and each tile in the tile pack that the bundle holds.
    /// </summary>
    public void FinalisePurchaseOfBundle()
    {
        if(bundleDataRef != null)
        {
            StickPlayerPrefs.SetBool("StickSprintPurchasedBundle_" + bundleDataRef.GetBundleID, true);


            if (bundleDataRef.GetHardCurrency > 0)
            {
                SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, bundleDataRef.GetHardCurrency, "PurchaseBundle", bundleDataRef.GetBundleID);
            }

            if (bundleDataRef.GetSoftCurrency > 0)
            {
                SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Soft_Currency, bundleDataRef.GetSoftCurrency, "PurchaseBundle", bundleDataRef.GetBundleID);
            }

            if (!string.IsNullOrEmpty(bundleDataRef.GetBox))
            {
                SpeedwayGameManager.Instance.rewardsMan.AddReward_StoreBox(bundleDataRef.GetBox);
            }

            if (!string.IsNullOrEmpty(bundleDataRef.GetTile))
            {
                ResourceTilePackData bundleTiles = StickJsonData.TilePacks.GetData<ResourceTilePackData>(bundleDataRef.GetTile);
                for (int i = 0; i < bundleTiles.TileIDs.Length; i++)
                {
                    SpeedwayGameManager.Instance.roadTileMan.AddNewTile(bundleTiles.TileIDs[i]);
                }
            }

            // Ends the special offer through the tile store's offer conditions, passing true.
            MetaMapManager.Instance.mapUIMan.storePageV2Panel.m_tileStoreRef.SpecialOffersConditions.EndSpecialOffer(true);

            // The buy button stays disabled until VisualPurchaseUpdateCR reaches its end.
            _purchaseBundle.interactable = false;

            StartCoroutine(VisualPurchaseUpdateCR());
        }
    }

    private IEnumerator VisualPurchaseUpdateCR()
    {
        if (bundleDataRef != null)
        {
            // Reloads the bundle from the JSON data by its ID instead of reading the held
            // reference.
            ResourceBundleData openBundle = StickJsonData.Bundles.GetData<ResourceBundleData>(bundleDataRef.GetBundleID);


            // Each currency popup waits 0.5 s and each tile animation waits 0.1 s, so the rewards
            // appear one after another.
            if (openBundle.GetHardCurrency > 0)
            {
                rewardsUI.ShowRewardsUIForCurrency(RewardType.Hard_Currency, openBundle.GetHardCurrency, new Vector2(498, 1024), true);
                yield return new WaitForSeconds(0.5f);
            }

            if (openBundle.GetSoftCurrency > 0)
            {
                rewardsUI.ShowRewardsUIForCurrency(RewardType.Soft_Currency, openBundle.GetSoftCurrency, new Vector2(498, 1024), true);
                yield return new WaitForSeconds(0.5f);
            }

            if (!string.IsNullOrEmpty(openBundle.GetTile))
            {
                ResourceTilePackData tiles = StickJsonData.TilePacks.GetData<ResourceTilePackData>(openBundle.GetTile);
                for (int i = 0; i < tiles.TileIDs.Length; i++)
                {
                    // Uses the pooled previews laid out by setupBundleTiles, so index i is the
                    // same tile as in the pack.
                    _bundleTiles[i].PlayAnimation();
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return new WaitForSeconds(0.5f);

            bool resetPage = false;
            // && binds tighter than ||, so the off-animation plays when the bundle can't be bought
            // again, or when it can and "SpecialOfferShows" has reached GetNumbShows. For example,
            // a repeatable bundle with 3 shows and only 2 so far resets the store page instead.
            if(openBundle.GetRepeatPurchase && openBundle.GetNumbShows <= StickPlayerPrefs.GetInt("SpecialOfferShows") || !openBundle.GetRepeatPurchase)
            {
                _bundleOffAnimation.BeginAnimation();


                // Waits three quarters of the animation before moving the parent rects over the
                // full animation time.
                yield return new WaitForSeconds(_bundleOffAnimation.animationTimer * 0.75f);

                StartCoroutine(MetaMapManager.Instance.mapUIMan.storePageV2Panel.m_tileStoreRef.MoveParentRects(_bundleOffAnimation.animationTimer));
            }
            else
            {
                resetPage = true;
            }


            // Finishes both currency token displays, runs gacha rewarding for the box, then spends
            // one of that box through the rewards manager, after FinalisePurchaseOfBundle added it
            // via AddReward_StoreBox.
            if (!string.IsNullOrEmpty(openBundle.GetBox))
            {
                rewardsUI.TokensComplete(RewardType.Hard_Currency);
                rewardsUI.TokensComplete(RewardType.Soft_Currency);
                rewardsUI.HandleGachaRewarding(openBundle.GetBox);

                SpeedwayGameManager.Instance.rewardsMan.SpendReward(openBundle.GetBox, 1);
            }


            // Reopens the store page only when the panel was not animated away.
            if(resetPage)
                MetaMapManager.Instance.mapUIMan.OpenStorePage();

            _purchaseBundle.interactable = true;
        }
    }
}
