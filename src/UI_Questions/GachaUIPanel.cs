using UnityEngine;

/// <summary>
/// The box opening (gacha) panel: shows what the opened box gave.
/// </summary>
public class GachaUIPanel : MonoBehaviour
{
    public SingleGachaItemUI singleGachaItemUI;

    private GachaContents currentGacha;

    public GachaContents GetCurrentGacha()
    {
        return currentGacha;
    }

    public void ShowGacha(GachaContents contents)
    {
        currentGacha = contents;
        singleGachaItemUI.Setup(contents);
    }
}
