using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup of a box slot: start unlocking the box, or fast-track it open for hard currency.
/// </summary>
public class BoxSlotPopupUI : MonoBehaviour
{
    public TextMeshProUGUI boxNameText;
    public TextMeshProUGUI unlockTimeText;
    public TextMeshProUGUI fastTrackCostText;
    public Image boxImage;
    public Button unlockButton;
    public Button fastTrackButton;
    public Button closeButton;

    [System.NonSerialized] public BoxSlotUIElement currentSlot;

    void Awake()
    {
        unlockButton.onClick.AddListener(BeginUnlockingPopup);
        fastTrackButton.onClick.AddListener(FastTrackOpeningBox);
        closeButton.onClick.AddListener(ClosePopup);
    }

    public void OpenPopup(BoxSlotUIElement slot)
    {
        currentSlot = slot;
        RewardManager rewardsMan = SpeedwayGameManager.Instance.rewardsMan;
        BoxSlot boxSlot = rewardsMan.boxSlots[slot.slotIndex];

        boxNameText.text = boxSlot.boxData.BoxName;
        if (boxSlot.boxDisplay != null)
        {
            boxImage.sprite = boxSlot.boxDisplay.largeSprite;
        }

        if (boxSlot.isUnlocking)
        {
            unlockTimeText.text = SpeedwayTime.SecondsToHMSString((int)rewardsMan.GetTimeToBoxUnlock_New(slot.slotIndex).TotalSeconds);
        }
        else
        {
            unlockTimeText.text = SpeedwayTime.SecondsToHMSString((int)(boxSlot.boxData.UnlockTimer * 60f));
        }

        // One box unlocks at a time.
        unlockButton.gameObject.SetActive(!boxSlot.isUnlocking && !rewardsMan.CheckIfBoxSlotIsUnlocking());
        fastTrackCostText.text = rewardsMan.GetCurrencyIconString(RewardType.Hard_Currency) + rewardsMan.GetBoxUnlockCost_New(slot.slotIndex);
        fastTrackButton.gameObject.SetActive(boxSlot.boxData.AllowFastTrack || boxSlot.isUnlocking);

        gameObject.SetActive(true);
    }

    public void BeginUnlockingPopup()
    {
        SpeedwayGameManager.Instance.rewardsMan.BeginUnlockingBox(currentSlot.slotIndex);
        currentSlot.UpdateSlot();
        ClosePopup();
    }

    public void FastTrackOpeningBox()
    {
        RewardManager rewardsMan = SpeedwayGameManager.Instance.rewardsMan;
        int cost = rewardsMan.GetBoxUnlockCost_New(currentSlot.slotIndex);

        if (cost > rewardsMan.hardCurrencyVal)
        {
            ClosePopup();
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(RewardType.Hard_Currency);
            return;
        }

        rewardsMan.FastTrackAvailableBoxInSlot_New(currentSlot.slotIndex);
        currentSlot.UpdateSlot();
        ClosePopup();
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
