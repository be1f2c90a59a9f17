using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One opened box on the gacha panel: its currencies and the skin part it gave, with how many of that skin's parts are owned.
/// </summary>
public class SingleGachaItemUI : MonoBehaviour
{
    public TextMeshProUGUI softCurrentTokensValText;
    public TextMeshProUGUI hardCurrentTokensValText;
    public GameObject partObj;
    public Image partOwnedBar;
    public TextMeshProUGUI partOwnedText;
    public TextMeshProUGUI SkinExtraGoldText;

    [System.NonSerialized]
    public SkinPartDisplayData currentPartReward;

    public void Setup(GachaContents contents)
    {
        softCurrentTokensValText.text = contents.softCurrency.ToString();
        hardCurrentTokensValText.text = contents.hardCurrency.ToString();
        SkinExtraGoldText.gameObject.SetActive(false);

        currentPartReward = contents.partItem.Count > 0 ? contents.partItem[0] : null;
        partObj.SetActive(currentPartReward != null);
        if (currentPartReward != null)
        {
            partOwnedBar.fillAmount = (float)currentPartReward.currentNumber / currentPartReward.skinData.PartTotals;
            partOwnedText.text = currentPartReward.currentNumber + " / " + currentPartReward.skinData.PartTotals;
        }
    }
}
