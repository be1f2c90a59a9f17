using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The box opening (gacha) panel: shows what the opened box gave, until the player closes it.
/// </summary>
public class GachaUIPanel : MonoBehaviour
{
    public SingleGachaItemUI singleGachaItemUI;
    public Button closeGachaButton;

    private GachaContents currentGacha;

    private void Awake()
    {
        closeGachaButton.onClick.AddListener(CloseGacha);
    }

    public GachaContents GetCurrentGacha()
    {
        return currentGacha;
    }

    public void ShowGacha(GachaContents contents)
    {
        currentGacha = contents;
        singleGachaItemUI.Setup(contents);

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obMapMan != null)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckGachaOpened();
        }
    }

    /// <summary>The player closes the opened box: back to the map screen it was opened from.</summary>
    public void CloseGacha()
    {
        MetaMapUIManager mapUIMan = MetaMapManager.Instance.mapUIMan;
        mapUIMan.gachaPanel.DisableUIScreen();
        mapUIMan.CloseGacha();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obMapMan != null)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckGachaClosed();
        }
    }
}
