/*
 * One tile-pack row in the store list, spawned and given its data and store reference by
 * StoreUIV2.SetupTilePackStore. Clicking it switches to the edit panel with the inventory shown
 * and opens the pack popup with the same data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorePackUIElement : MonoBehaviour
{
    public StoreUIV2 storeUI;
    private ResourceTilePackData dataRef;
    public RectTransform thisRT;
    public TextMeshProUGUI bundleNameText;
    [SerializeField]
    Tile[] tiles;
    public TextMeshProUGUI bundleCostText;
    public Image bundleCurrencyIcon;

    public void SetupBundleUIElement(ResourceTilePackData bundleData, StoreUIV2 storeRef)
    {
        storeUI = storeRef;
        dataRef = bundleData;

        gameObject.SetActive(true);
        bundleNameText.text = bundleData.PackName;
        bundleCostText.text = bundleData.CurrencyPrice.ToString();
        bundleCurrencyIcon.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(bundleData.CurrencyType);

        for (int i = 0; i < tiles.Length; i++)
        {
            if (i >= bundleData.TileIDs.Length)
            {
                // Hides the tile's parent, so the whole slot disappears for packs with fewer tiles
                // than slots.
                tiles[i].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                tiles[i].Initialise(bundleData.TileIDs[i]);
            }
        }
    }

    public void PackButtonClicked()
    {
        storeUI.storePageRef.mapUIMan.mainMenuPanel.DisableUIScreen();
        storeUI.storePageRef.mapUIMan.editUIPanel.EnableUIScreen();
        storeUI.storePageRef.mapUIMan.editUIPanel.ShowInventoryUI();


        storeUI.tilePackPopup.OpenTilePackPopup(dataRef);
    } 
}
