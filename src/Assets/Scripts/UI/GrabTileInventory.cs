using UnityEngine;

/// <summary>
/// The player's stock of road tiles that are not on the map: tiles are taken out of it to be placed and put back
/// when they are returned, and the inventory strip of the edit panel shows it.
/// </summary>
public class GrabTileInventory : MonoBehaviour
{
    public InventoryUI inventoryUI;

    /// <summary>
    /// Shows the stored tiles in the inventory strip.
    /// </summary>
    public void LoadInventory()
    {
        inventoryUI.RebuildUI();
    }

    /// <summary>
    /// The player drags a tile out of the inventory: a new tile is made under the finger and held.
    /// </summary>
    public void GrabTileFromInventory(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfType)
    {
        MetaMapManager.Instance.grabTileMan.CreateNewTile(roadType, surfType);
    }

    public void RemoveTileFromInventory(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfType)
    {
        GrabTilePieceItem item = MetaMapManager.Instance.grabTileMan.GetTilePieceItemOfTypes(surfType, roadType);
        item.numberOfStoredTiles--;
        item.placedTiles++;

        InventoryUIButton button = inventoryUI.GetButtonOfTypes(surfType, roadType);
        if (button != null)
        {
            button.SubtractItem();
        }
    }

    /// <summary>
    /// A tile goes back into the inventory; with showReturn it flies into its button from the finger.
    /// </summary>
    public void AddTileToInventory(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfType, bool showReturn)
    {
        GrabTilePieceItem item = MetaMapManager.Instance.grabTileMan.GetTilePieceItemOfTypes(surfType, roadType);
        item.numberOfStoredTiles++;
        item.placedTiles--;

        InventoryUIButton button = inventoryUI.GetButtonOfTypes(surfType, roadType);
        if (button == null)
        {
            inventoryUI.RebuildUI();
        }
        else if (showReturn)
        {
            button.InventoryReturned(Input.mousePosition);
        }
        else
        {
            button.AddItem();
        }
    }

    /// <summary>
    /// A tile taken out of the inventory into the upgrader has been used up there.
    /// </summary>
    public void DeleteTileFromUpgrade(string tileID)
    {
        GrabTilePieceItem item = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(tileID);
        item.totalTiles--;
        item.placedTiles--;
    }
}
