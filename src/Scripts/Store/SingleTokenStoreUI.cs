using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the store's currency lists: a hard currency pack bought with real money (IAP), or a soft currency
/// pack bought with hard currency.
/// </summary>
public class SingleTokenStoreUI : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI labelText;
    public Image tokenImage;
    public Button purchaseButton;

    [System.NonSerialized] public ResourceHardCurrencyData hardRef;
    [System.NonSerialized] public ResourceSoftCurrencyData softRef;

    public void SetupTokenStoreUI(ResourceHardCurrencyData hardData, Sprite tokenSprite)
    {
        hardRef = hardData;
        softRef = null;

        nameText.text = hardData.Name;
        amountText.text = hardData.Currency.ToString();
        labelText.text = hardData.Label;
        priceText.text = SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetPriceForProductID(hardData.CurrencyID, string.Empty);
        tokenImage.sprite = tokenSprite;

        purchaseButton.onClick.RemoveAllListeners();
        purchaseButton.onClick.AddListener(PurchaseButtonClicked);
    }

    public void SetupSoftTokens(ResourceSoftCurrencyData softData, Sprite tokenSprite)
    {
        softRef = softData;
        hardRef = null;

        nameText.text = softData.SoftCurrencyName;
        amountText.text = softData.SoftCurrencyReceived.ToString();
        labelText.text = softData.SoftCurrencyLabel;
        priceText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(RewardType.Hard_Currency) + softData.HardCurrencyCost;
        tokenImage.sprite = tokenSprite;

        purchaseButton.onClick.RemoveAllListeners();
        purchaseButton.onClick.AddListener(PurchaseButtonClicked);
    }

    public void PurchaseButtonClicked()
    {
        RewardManager rewardsMan = SpeedwayGameManager.Instance.rewardsMan;

        if (hardRef != null)
        {
            rewardsMan.AttemptToPurchaseTokens(this);
        }
        else if (softRef != null)
        {
            if (rewardsMan.hardCurrencyVal < softRef.HardCurrencyCost)
            {
                MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(RewardType.Hard_Currency);
                return;
            }

            rewardsMan.SpendReward(RewardType.Hard_Currency, softRef.HardCurrencyCost, "Store", softRef.SoftCurrencyId);
            rewardsMan.AddReward(RewardType.Soft_Currency, softRef.SoftCurrencyReceived, "Store", softRef.SoftCurrencyId);
            MetaMapManager.Instance.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Soft_Currency, softRef.SoftCurrencyReceived, CurrencyFromPos(), true);
        }
    }

    /// <summary>The bought hard currency flies in from this item.</summary>
    public void SuccessfulTokenPurchaseMade()
    {
        MetaMapManager.Instance.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Hard_Currency, hardRef.Currency, CurrencyFromPos(), true);
    }

    Vector2 CurrencyFromPos()
    {
        return new Vector2(498f, 1024f);
    }
}
