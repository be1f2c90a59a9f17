using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The garage panel: opens the map's garage and steps it from skin to skin (buttons or swipes on a pedestal).
/// </summary>
public class GarageMenuPanelUI : SprintUIScreen
{
    public MenuGarageManager menuGarageMan;
    public TextMeshProUGUI skinNameText;
    public Button leftButton;
    public Button rightButton;

    /// <summary>The scene's event system, which the pedestals' swipe input goes through.</summary>
    public EventSystem m_EventSystem
    {
        get { return EventSystem.current; }
    }

    public void Initialise()
    {
        leftButton.onClick.AddListener(MoveGarageLeft);
        rightButton.onClick.AddListener(MoveGarageRight);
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

    void UpdateSkinName()
    {
        ResourceSkinsData skinData = StickJsonData.Skins.GetData<ResourceSkinsData>(menuGarageMan.CurrentSkinID);
        skinNameText.text = skinData != null ? skinData.Name : string.Empty;
    }
}
