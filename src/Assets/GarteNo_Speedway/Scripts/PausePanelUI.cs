using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race's pause panel: its menu button leaves the race for the map.
/// </summary>
public class PausePanelUI : MonoBehaviour
{
    public Button menuButton;

    private void Start()
    {
        menuButton.onClick.AddListener(ReturnToMap);
    }

    void ReturnToMap()
    {
        SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
    }
}
