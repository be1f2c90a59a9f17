using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The garage panel: opens the map's garage and steps it from skin to skin (buttons or swipes on a pedestal), and
/// equips the skin on show: the player's own, or one whose parts are all collected.
/// </summary>
public class GarageMenuPanelUI : SprintUIScreen
{
    public MenuGarageManager menuGarageMan;
    public TextMeshProUGUI skinNameText;
    public Button leftButton;
    public Button rightButton;
    public Button equipButton;
    public TextMeshProUGUI skinStatusText;

    /// <summary>The scene's event system, which the pedestals' swipe input goes through.</summary>
    public EventSystem m_EventSystem
    {
        get { return EventSystem.current; }
    }

    public void Initialise()
    {
        leftButton.onClick.AddListener(MoveGarageLeft);
        rightButton.onClick.AddListener(MoveGarageRight);
        equipButton.onClick.AddListener(EquipSkin);
        gameObject.SetActive(false);
    }

    public override void EnableUIScreen()
    {
        base.EnableUIScreen();
        menuGarageMan.OpenMenuGarage();
        UpdateSkinName();
    }

    public override void DisableUIScreen()
    {
        base.DisableUIScreen();
        menuGarageMan.CloseMenuGarage();
    }

    public void MoveGarageLeft()
    {
        menuGarageMan.MoveLeft();
        UpdateSkinName();
    }

    public void MoveGarageRight()
    {
        menuGarageMan.MoveRight();
        UpdateSkinName();
    }

    public void EquipSkin()
    {
        menuGarageMan.EquipCurrentSkin();
        UpdateSkinName();
    }

    void UpdateSkinName()
    {
        ResourceSkinsData skinData = StickJsonData.Skins.GetData<ResourceSkinsData>(menuGarageMan.CurrentSkinID);
        skinNameText.text = skinData != null ? skinData.Name : string.Empty;

        //equipped, can be equipped (owned, or all of its parts collected), or the parts collected so far
        string skinID = menuGarageMan.CurrentSkinID;
        SprintPlayerProfile profile = SpeedwayGameManager.Instance.sprintPlayerProfile;
        bool equipped = profile.currentVehicleSkinID == skinID;
        bool canEquip = !equipped && (profile.ownedVehicleSkinIDs.Contains(skinID) || menuGarageMan.PartsComplete(skinID));
        SkinPartDisplayData parts = SpeedwayGameManager.Instance.rewardsMan.GetSkinDisplayData(skinID);

        if (equipped)
        {
            skinStatusText.text = "Equipped";
        }
        else if (canEquip)
        {
            skinStatusText.text = "Equip";
        }
        else
        {
            skinStatusText.text = parts != null ? parts.currentNumber + " / " + parts.skinData.PartTotals : string.Empty;
        }
        equipButton.interactable = canEquip;
    }
}
