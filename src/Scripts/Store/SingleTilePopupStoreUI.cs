/*
 * Popup for one daily deal, either a road tile or a skin part. OpenTilePopup stores the deal and
 * calls UpdatePopupUI, and PurchaseTile calls UpdatePopupUI again after each buy so the remaining
 * count, preview copies and cost colour match the new state. The remaining stock is kept in player
 * prefs under "AvailableStore" plus the deal's placement and goes down by one per purchase.
 * CloseTilePopup clears the held references and refreshes the daily deals store.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class SingleTilePopupStoreUI : SprintUIScreen
{
    public StoreUIV2 storeUI;

    [Header("Tile item")]
    [SerializeField]
    private GameObject tilesContainer;
    [SerializeField]
    private Tile[] tiles;
    public TextMeshProUGUI tileNameText;
    [Space]
    public SingleStoreTileMoveStuff movingTile;


    [Header("Skin Item")]
    public GameObject skinItemObj;
    public Image[] skinPopupImages;
    public TextMeshProUGUI skinNameText;
    public Image skinCollectedBar;
    public TextMeshProUGUI skinCollectedText;
    public Image skinCollectedImage;
    public Button purchaseButton;
    [Space]
    public SprintUIAnimationScript skinItemAni;
    public Image skinItemAni_Image;



    [Header("Item costs")]
    public TextMeshProUGUI tileAvailableText;
    public TextMeshProUGUI tileButtonCostText;
    public Image tileButtonCurrencyIcon;

    private ResourceDailyDealData storeTileDataRef;
    private GrabTilePieceItem tileRef;
    private SkinPartDisplayData skinRef;

    public GameObject tilesAvailableObj;
    public GameObject tilesUnavailableObj;

    public void OpenTilePopup(ResourceDailyDealData storeTileData)
    {
        gameObject.SetActive(true);
        movingTile.gameObject.SetActive(false);
        storeTileDataRef = storeTileData;
        UpdatePopupUI();



    }

    private void UpdatePopupUI()
    {
        // A count of 0 swaps in the unavailable objects and turns the count text red; any other
        // value shows the available state.
        int availableCount = StickPlayerPrefs.GetInt("AvailableStore" + storeTileDataRef.Placement);

        if (availableCount == 0)
        {
            tilesAvailableObj.SetActive(false);
            tilesUnavailableObj.SetActive(true);
            tileAvailableText.color = new Color32(241, 3, 10, 255);
        }
        else
        {
            tilesAvailableObj.SetActive(true);
            tilesUnavailableObj.SetActive(false);
            tileAvailableText.color = Color.white;
        }
        tileAvailableText.text = StickPlayerPrefs.GetInt("AvailableStore" + storeTileDataRef.Placement).ToString();

        if (storeTileDataRef.DealType == "tile")
        {
            tilesContainer.SetActive(true);
            skinItemObj.SetActive(false);

            tileRef = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(storeTileDataRef.ItemID);
            purchaseButton.interactable = true;

            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Initialise(tileRef);
            }

            // tiles[0] is never hidden here, so the counts 1, 2 and 3 or more show one, two and
            // three copies. A negative count matches no branch and leaves them as they were. Needs
            // at least three entries in tiles.
            if (availableCount == 0)
            {
                tiles[1].SetActive(false);
                tiles[2].SetActive(false);
            }
            else
            {
                if (availableCount == 2)
                {
                    tiles[1].SetActive(true);
                    tiles[2].SetActive(false);
                }
                else if(availableCount >= 3)
                {
                    tiles[1].SetActive(true);
                    tiles[2].SetActive(true);
                }
                else if(availableCount == 1)
                {
                    tiles[1].SetActive(false);
                    tiles[2].SetActive(false);
                }
            }
            
            tileNameText.text = tileRef.RoadData.Name;
        }
        else if(storeTileDataRef.DealType == "skin")
        {
            tilesContainer.SetActive(false);
            skinItemObj.SetActive(true);
            //Do the skins part

            skinRef = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == storeTileDataRef.ItemID);

            // If the skin isn't owned, the bar shows parts collected over the total, so 3 of 10
            // gives 0.3 and "3/10"; if it is owned, the bar is full and reads "Max".
            if (!SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Contains(skinRef.skinData.SkinID))
            {
                skinCollectedBar.fillAmount = (float)skinRef.currentNumber / skinRef.skinData.PartTotals;
                skinCollectedText.text = skinRef.currentNumber + "/" + skinRef.skinData.PartTotals;
            }
            else
            {
                skinCollectedBar.fillAmount = 1;
                skinCollectedText.text = "Max";
            }

            // Buying a skin part is possible only while the parts collected are below the total.
            purchaseButton.interactable = skinRef.currentNumber < skinRef.skinData.PartTotals;


            skinCollectedImage.sprite = skinRef.itemRef.skinPartSprite;
            for (int i = 0; i < skinPopupImages.Length; i++)
            {
                skinPopupImages[i].sprite = skinRef.itemRef.skinPartSprite;
            }

            if (availableCount == 0)
            {
                skinPopupImages[1].transform.parent.gameObject.SetActive(false);
                skinPopupImages[2].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                if (availableCount == 2)
                {
                    skinPopupImages[1].transform.parent.gameObject.SetActive(true);
                    skinPopupImages[2].transform.parent.gameObject.SetActive(false);
                }
                else if(availableCount >= 3)
                {
                    skinPopupImages[1].transform.parent.gameObject.SetActive(true);
                    skinPopupImages[2].transform.parent.gameObject.SetActive(true);
                }
                else if(availableCount == 1)
                {
                    skinPopupImages[1].transform.parent.gameObject.SetActive(false);
                    skinPopupImages[2].transform.parent.gameObject.SetActive(false);
                }
            }      
            

            skinNameText.text = skinRef.skinData.Name;
        }

        // The cost turns red when the price is higher than the current balance of that currency.
        if (storeTileDataRef.CurrencyPrice > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(storeTileDataRef.CurrencyType))
        {
            tileButtonCostText.color = new Color32(241, 3, 10, 255);
        }
        else
        {
            tileButtonCostText.color = Color.white;
        }
        tileButtonCostText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(storeTileDataRef.CurrencyType) + storeTileDataRef.CurrencyPrice.ToString();
    }

    public void PurchaseTile()
    {
        // Checks the balance again at purchase time, because it may have changed since the popup
        // was drawn.
        if (SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(storeTileDataRef.CurrencyType) >= storeTileDataRef.CurrencyPrice)
        {
            // The spend is tagged as the deal ID and type, for example "12_tile".
            string iAPString = storeTileDataRef.DealID.ToString() + "_" + storeTileDataRef.DealType;
            SpeedwayGameManager.Instance.rewardsMan.SpendReward(storeTileDataRef.CurrencyType, storeTileDataRef.CurrencyPrice, "Daily Deal", iAPString);



            if(storeTileDataRef.DealType == "tile")
            {
                SpeedwayGameManager.Instance.roadTileMan.AddNewTile(tileRef);

                StickPlayerPrefs.SetInt("AvailableStore" + storeTileDataRef.Placement, StickPlayerPrefs.GetInt("AvailableStore" + storeTileDataRef.Placement) - 1);
                
                // Rebuilds the edit panel so it includes the new tile, then lowers the count on
                // the matching button. The flying tile calls AddItem on its inventory button when
                // it lands.
                storeUI.storePageRef.mapUIMan.editUIPanel.RebuildUI();

                storeUI.storePageRef.mapUIMan.editUIPanel.GetButtonOfTypes(tileRef.thisSurfType, tileRef.thisRoadType).SubtractItem();


                movingTile.CollectStoreItem(tileRef);

            }
            else if(storeTileDataRef.DealType == "skin")
            {
                SpeedwayGameManager.Instance.rewardsMan.AddSkinPart(storeTileDataRef.ItemID, 1);

                StickPlayerPrefs.SetInt("AvailableStore" + storeTileDataRef.Placement, StickPlayerPrefs.GetInt("AvailableStore" + storeTileDataRef.Placement) - 1);

                skinItemAni_Image.sprite = skinRef.itemRef.skinPartSprite;
                skinItemAni.BeginAnimation();

            }
            UpdatePopupUI();
        }
        else
        {
            // With too little currency, opens the panel for getting more of that currency and
            // closes this popup.
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(storeTileDataRef.CurrencyType);
            CloseTilePopup();
        }
    }

    /// <summary>
    /// Closes through the store UI and rebuilds the daily deals before clearing the references and
    /// deactivating.
    /// </summary>
    public void CloseTilePopup()
    {
        storeUI.ClosePopup();
        storeUI.SetupDailyDealsStore();
        storeTileDataRef = null;
        tileRef = null;
        gameObject.SetActive(false);
        DisableUIScreen();
    }


}
