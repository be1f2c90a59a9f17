using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One box slot of the main menu: empty, a locked box, a box unlocking with its time left, or a box ready to open.
/// </summary>
public class BoxSlotUIElement : MonoBehaviour
{
    public RectTransform thisRT;
    public Button slotButton;
    public GameObject emptyObj;
    public GameObject lockedObj;
    public GameObject unlockingObj;
    public GameObject readyObj;
    public Image boxImage;
    public TextMeshProUGUI boxNameText;
    public TextMeshProUGUI unlockTimeText;
    public SprintUIAnimationScript newBoxAnimation;

    [NonSerialized] public int slotIndex;
    BoxSlotsUI slotsUI;

    BoxSlot ThisSlot
    {
        get { return SpeedwayGameManager.Instance.rewardsMan.boxSlots[slotIndex]; }
    }

    public void Setup(BoxSlotsUI owner, int index)
    {
        slotsUI = owner;
        slotIndex = index;
        slotButton.onClick.RemoveAllListeners();
        slotButton.onClick.AddListener(() => slotsUI.SlotClicked(this));
        UpdateSlot();
    }

    public void UpdateSlot()
    {
        BoxSlot slot = ThisSlot;

        emptyObj.SetActive(!slot.hasBox);
        lockedObj.SetActive(slot.hasBox && !slot.isUnlocking && !slot.readyToOpen);
        unlockingObj.SetActive(slot.hasBox && slot.isUnlocking && !slot.readyToOpen);
        readyObj.SetActive(slot.hasBox && slot.readyToOpen);

        if (slot.hasBox)
        {
            boxNameText.text = slot.boxData.BoxName;
            if (slot.boxDisplay != null)
            {
                boxImage.sprite = slot.boxDisplay.smallSprite;
            }

            if (slot.isUnlocking && !slot.readyToOpen)
            {
                unlockTimeText.text = SpeedwayTime.SecondsToHMSString((int)SpeedwayGameManager.Instance.rewardsMan.GetTimeToBoxUnlock_New(slotIndex).TotalSeconds);
            }
            else if (!slot.readyToOpen)
            {
                unlockTimeText.text = SpeedwayTime.SecondsToHMSString((int)(slot.boxData.UnlockTimer * 60f));
            }
            else
            {
                unlockTimeText.text = string.Empty;
            }
        }
        else
        {
            boxNameText.text = string.Empty;
            unlockTimeText.text = string.Empty;
        }
    }

    void Update()
    {
        BoxSlot slot = ThisSlot;
        // RewardManager marks the box ready, and no longer unlocking, when its time comes: the slot shows it once.
        if (slot.hasBox && (slot.isUnlocking || slot.readyToOpen && !readyObj.activeSelf))
        {
            UpdateSlot();
        }
    }

    public void PlayNewBoxAnimation()
    {
        newBoxAnimation.BeginAnimation();
    }

    /// <summary>Opens the box in this slot: its contents are given and shown.</summary>
    public void OpenBox()
    {
        SpeedwayGameManager.Instance.rewardsMan.OpenAvailableBoxInSlot_New(slotIndex, false);
        UpdateSlot();
    }
}
