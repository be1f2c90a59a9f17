/*
 * Popup for buying one store box with in-game currency. BoxPopupSetup fills in the texts and
 * image, turns the cost red when it can't be afforded, and stores the box data that PurchaseBox
 * reads, so it must run before PurchaseBox. PurchaseBox checks the balance again, then either
 * spends the currency, runs gacha rewarding and hides the popup, or opens the panel for getting
 * more currency and leaves the popup open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreBoxPopUps : MonoBehaviour
{
    public StoreUIV2 storeUiRef;
    public TextMeshProUGUI boxPopupCostText;
    public Image boxPopupCurrencyIcon;
    public TextMeshProUGUI boxPopupDescriptionText;
    public TextMeshProUGUI boxNameText;
    private ResourceBoxesData currentBox;
    public Sprite[] boxSprites;
    public Image boxImage;

    public void BoxPopupSetup(string boxID, ResourceBoxesData p_boxData)
    {
        boxPopupCostText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(p_boxData.PriceCurrencyType) + p_boxData.CurrencyPrice.ToString();
        boxNameText.text = p_boxData.BoxName;
        boxPopupDescriptionText.text = p_boxData.StoreDescription;

        if (p_boxData.CurrencyPrice > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(p_boxData.PriceCurrencyType))
        {
            boxPopupCostText.color = new Color32(241, 3, 10, 255);
        }
        else
        {
            boxPopupCostText.color = Color.white;
        }

        // The sprite is looked up by the boxID argument, while the purchase later uses the BoxID
        // stored in p_boxData.
        boxImage.sprite = SpeedwayGameManager.Instance.rewardsMan.GetBoxDisplayData(boxID).largeSprite;
        currentBox = p_boxData;

        gameObject.SetActive(true);
    }

    public void PurchaseBox()
    {
        // The price is spent before gacha rewarding runs, and both are tagged with the stored
        // box's ID.
        if (SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(currentBox.PriceCurrencyType) >= currentBox.CurrencyPrice)
        {
            SpeedwayGameManager.Instance.rewardsMan.SpendReward(currentBox.PriceCurrencyType, currentBox.CurrencyPrice, "StoreBox", currentBox.BoxID);
            MetaMapManager.Instance.metaRewardsUI.HandleGachaRewarding(currentBox.BoxID);
            gameObject.SetActive(false);
        }
        else
        {
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(currentBox.PriceCurrencyType);
        }
    }

    public void ClosePopUp()
    {
        gameObject.SetActive(false);
    }
}
