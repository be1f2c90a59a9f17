/*
 * Fills one daily-deal store slot from a ResourceDailyDealData. It locks the slot behind a player
 * level read from JSON constants for placements 4 to 9, and shows either a tile or a skin part
 * image. It then writes the cost label as MAX, SOLD OUT, or a currency icon plus an abbreviated
 * price. The click handler passes the stored data to the store UI's popup setup, so
 * SetupDailyDealItem must run first.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SingleDailyDealItemUI : MonoBehaviour
{
    public StoreUIV2 storeUI;

    [Space]
    public GameObject dealUnlockedObj;
    public GameObject dealLevelLockedObj;
    public TextMeshProUGUI dealLevelLockedText;
    public Button thisButton;
    [Space]
    [SerializeField] private Tile tile;    
    [SerializeField] private Image skinItemImage;
    [Space]
    public GameObject skinItemObj;
    [Space]
    public TextMeshProUGUI itemCostText;
    [Space]
    public GameObject unavailableObj;
    private ResourceDailyDealData thisDataRef;
    public void SetupDailyDealItem(ResourceDailyDealData dataRef)
    {
        thisDataRef = dataRef;

        // Placements outside 4 to 9 keep 0, which any level of zero or more meets, so those slots
        // stay unlocked.
        int placementReq = 0;

        switch (dataRef.Placement)
        {
            case 4:
                // int.Parse throws if the constant's text isn't a whole number.
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_4_unlock").Value);
                break;
            case 5:
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_5_unlock").Value);
                break;
            case 6:
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_6_unlock").Value);
                break;
            case 7:              
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_7_unlock").Value);                
                break;
            case 8:
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_8_unlock").Value);
                break;
            case 9:
                placementReq = int.Parse(StickJsonData.Constants.Get("shop_placement_9_unlock").Value);
                break;
            default:
                break;
        }

        if (placementReq <= SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel)
        {
            dealUnlockedObj.SetActive(true);
            dealLevelLockedObj.SetActive(false);
            thisButton.interactable = true;
        }        
        else
        {
            dealUnlockedObj.SetActive(false);
            dealLevelLockedObj.SetActive(true);
            dealLevelLockedText.text = string.Format("REACH \n LEVEL {0} \n TO UNLOCK", placementReq.ToString());
            thisButton.interactable = false;
        }


        // Only the skin branch can set this, so tile deals never show MAX.
        bool skinMaxed = false;

        if (thisDataRef.DealType == "tile")
        {
            tile.SetActive(true);
            skinItemObj.SetActive(false);

            tile.Initialise(dataRef.ItemID); 
        }       
        else if (thisDataRef.DealType == "skin")
        {
            tile.SetActive(false);
            skinItemObj.SetActive(true);

            SkinPartDisplayData displayData = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == thisDataRef.ItemID);

            // With no matching display data, the sprite stays as it was and the price path below
            // runs.
            if (displayData != null)
            {
                skinItemImage.sprite = displayData.itemRef.skinPartSprite;

                // Maxed once the owned count has reached the part total for that skin.
                if (displayData.currentNumber >= displayData.skinData.PartTotals)
                {
                    skinMaxed = true;
                }
            }
        }

        if (skinMaxed == true)
        {
            // The unavailable overlay isn't touched in this branch and keeps its previous state.
            itemCostText.text = string.Format("MAX");
        }
        else
        {
            // Stock is read from a key built from the placement, so placement 5 reads
            // AvailableStore5; a value of zero or less shows SOLD OUT.
            if (StickPlayerPrefs.GetInt("AvailableStore" + dataRef.Placement) <= 0)
            {
                itemCostText.text = string.Format("SOLD OUT");
                unavailableObj.SetActive(true);
            }
            else
            {
                itemCostText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(thisDataRef.CurrencyType) + RewardManager.ValueToAbbreviatedValue(dataRef.CurrencyPrice);
                unavailableObj.SetActive(false);
            }            
        }      
    }
    /// <summary>
    /// Opens the popup even for sold-out or maxed deals, since only the level lock makes the button
    /// non-interactable.
    /// </summary>
    public void DailyDealItemClicked()
    {      
        storeUI.TilePopupSetup(thisDataRef);
    }
}
