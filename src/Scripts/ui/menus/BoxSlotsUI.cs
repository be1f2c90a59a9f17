using UnityEngine;

/// <summary>
/// The main menu's box slots: one slot UI per box slot of the RewardManager, showing an empty slot, a locked box,
/// a box unlocking (with its time left) or a box ready to open, and the popup to unlock or fast-track a box.
/// </summary>
public class BoxSlotsUI : MonoBehaviour
{
    public BoxSlotUIElement boxSlotPrefab;
    public RectTransform slotParent;
    public float xPerSlot = 250f;
    public BoxSlotPopupUI boxPopup;

    public BoxSlotUIElement[] allBoxSlots = new BoxSlotUIElement[0];

    bool slotsInteractive = true;

    void Awake()
    {
        boxPopup.gameObject.SetActive(false);
    }

    void BuildSlots()
    {
        BoxSlot[] boxSlots = SpeedwayGameManager.Instance.rewardsMan.boxSlots;
        if (allBoxSlots.Length == boxSlots.Length)
        {
            return;
        }

        for (int i = 0; i < allBoxSlots.Length; i++)
        {
            Destroy(allBoxSlots[i].gameObject);
        }

        allBoxSlots = new BoxSlotUIElement[boxSlots.Length];
        float startX = -((boxSlots.Length - 1) * xPerSlot) / 2f;
        for (int i = 0; i < boxSlots.Length; i++)
        {
            BoxSlotUIElement slot = Instantiate(boxSlotPrefab, slotParent);
            slot.gameObject.SetActive(true);
            slot.gameObject.name = "BoxSlot " + i;
            slot.thisRT.anchoredPosition = new Vector2(startX + i * xPerSlot, 0f);
            slot.Setup(this, i);
            allBoxSlots[i] = slot;
        }
        // The popup's slot until the player opens one: on a relaunch the onboarding unlocks slot 0's box unopened.
        boxPopup.currentSlot = allBoxSlots[0];
    }

    public void OpenBoxSlots()
    {
        gameObject.SetActive(true);
        BuildSlots();

        for (int i = 0; i < allBoxSlots.Length; i++)
        {
            allBoxSlots[i].UpdateSlot();
        }
        BoxSlotsInteractive(slotsInteractive);
    }

    public void CloseBoxSlots()
    {
        boxPopup.ClosePopup();
        gameObject.SetActive(false);
    }

    /// <summary>Shows the box just won arriving in its slot.</summary>
    public void DoFreshBoxUpdate()
    {
        BuildSlots();

        for (int i = 0; i < allBoxSlots.Length; i++)
        {
            allBoxSlots[i].UpdateSlot();
            if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[i].newestBox)
            {
                allBoxSlots[i].PlayNewBoxAnimation();
            }
        }
    }

    public void BoxSlotsInteractive(bool interactive)
    {
        slotsInteractive = interactive;
        BuildSlots();

        for (int i = 0; i < allBoxSlots.Length; i++)
        {
            allBoxSlots[i].slotButton.interactable = interactive;
        }
    }

    public void SlotClicked(BoxSlotUIElement slot)
    {
        BoxSlot boxSlot = SpeedwayGameManager.Instance.rewardsMan.boxSlots[slot.slotIndex];
        if (!boxSlot.hasBox)
        {
            return;
        }

        if (boxSlot.readyToOpen)
        {
            slot.OpenBox();
        }
        else
        {
            boxPopup.OpenPopup(slot);
        }
    }
}
