/*
 * Popup for buying a tile pack. OpenTilePackPopup fills in the name, price, currency icon and tile
 * previews and marks the price red when the player cannot afford it. PurchaseButtonClicked either
 * sends the player to get more currency, or spends the price, adds the pack's tiles and runs a
 * staggered collect animation before closing. PopupClosed hands back to StoreUIV2.ClosePopup and
 * clears the pack reference.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileBundlePopupStoreUI : MonoBehaviour
{
    public StoreUIV2 storeUI;
    public TextMeshProUGUI bundleNameText;
    /// <summary>
    /// Preview slots; slots past the pack's tile count are hidden.
    /// </summary>
    [SerializeField] Tile[] tiles;
    public TextMeshProUGUI bundleCostText;
    public Image bundleCurrencyIcon;
    public SingleStoreTileMoveStuff[] movingTiles;
    public GameObject[] storeTileParents;
    public float inbetweenTileAni;
    /// <summary>
    /// Set on open and cleared in PopupClosed; the purchase and animation read it.
    /// </summary>
    ResourceTilePackData packDataRef;

    public void OpenTilePackPopup(ResourceTilePackData tilePackData)
    {
        packDataRef = tilePackData;
        gameObject.SetActive(true);
        bundleNameText.text = tilePackData.PackName;
        
        // Compares the price with the player's balance in the pack's currency to colour the price
        // text.
        if(tilePackData.CurrencyPrice > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(packDataRef.CurrencyType))
        {
            bundleCostText.color = new Color32(241,3,10,255);
        }
        else
        {
            bundleCostText.color = Color.white;
        }

        bundleCostText.text = tilePackData.CurrencyPrice.ToString();

        bundleCurrencyIcon.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(tilePackData.CurrencyType);
        for (int i = 0; i < tiles.Length; i++)
        {
            if (i >= tilePackData.TileIDs.Length)
            {
                tiles[i].SetActive(false); 
            }
            else
            {
                tiles[i].Initialise(tilePackData.TileIDs[i]);
            }
        }

        // Resets what a previous purchase animation changed: the moving tiles are hidden and the
        // static tile parents are shown again.
        for (int i = 0; i < movingTiles.Length; i++)
        {
            movingTiles[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < storeTileParents.Length; i++)
        {
            storeTileParents[i].SetActive(true);
        }

        storeUI.storePageRef.mapUIMan.helperPanel.HideHelper();
    }


    public void PurchaseButtonClicked()
    {
        // When the player cannot afford it, this opens the go-to-store panel for that currency and
        // closes the popup without spending.
        if (packDataRef.CurrencyPrice > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(packDataRef.CurrencyType))
        {
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(packDataRef.CurrencyType);   
            PopupClosed();
        }
        else
        {
            // Spends first, then adds each pack tile and rebuilds the edit UI before the animation
            // starts.
            SpeedwayGameManager.Instance.rewardsMan.SpendReward(packDataRef.CurrencyType, packDataRef.CurrencyPrice, "TilePack", packDataRef.PackID);

            for (int i = 0; i < packDataRef.TileIDs.Length; i++)
            {
                //Add the tiles to the purchased tileList
                SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.AddNewPresetTile(packDataRef.TileIDs[i]);
            }

            storeUI.storePageRef.mapUIMan.editUIPanel.RebuildUI();
            StartCoroutine(PurchaseTileAnimations());
        }
    }

    /// <summary>
    /// First lowers the count on the matching edit-panel button for each bought tile. Then, for
    /// each tile, it hides its static slot and starts its collect animation, waiting
    /// inbetweenTileAni between tiles.
    /// </summary>
    IEnumerator PurchaseTileAnimations()
    {
        for (int i = 0; i < movingTiles.Length; i++)
        {
            if (i >= packDataRef.TileIDs.Length)
            {
                continue;
            }
            GrabTilePieceItem tileRef = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(packDataRef.TileIDs[i]);
            storeUI.storePageRef.mapUIMan.editUIPanel.GetButtonOfTypes(tileRef.thisSurfType, tileRef.thisRoadType).SubtractItem();
        }

        for (int i = 0; i < movingTiles.Length; i++)
        {
            if (i >= packDataRef.TileIDs.Length)
            {
                tiles[i].SetActive(false);
            }
            else
            {
                GrabTilePieceItem tileRef = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(packDataRef.TileIDs[i]);
                storeTileParents[i].SetActive(false);
                movingTiles[i].CollectStoreItem(tileRef);
                yield return new WaitForSeconds(inbetweenTileAni);
            }

        }
        // Waits one more collect animation length after the last tile starts, then closes.
        if(movingTiles[0] != null)
        {
            yield return new WaitForSeconds(movingTiles[0].collectTileAnimation.animationTimer);
        }

        PopupClosed();
    }

    public void PopupClosed()
    {
        storeUI.ClosePopup();
        packDataRef = null;
        gameObject.SetActive(false); 
    }
}
