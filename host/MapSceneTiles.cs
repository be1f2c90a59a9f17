using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The map's tile edit panel (InventoryUI): the inventory strip and its button prefab, whose tile pictures
    /// stack to show how many tiles of that kind are stored.</summary>
    static void BuildMapTiles()
    {
        var editPanel = new GameObject("editUIPanel", typeof(RectTransform), typeof(InventoryUI));
        var buttonParent = new GameObject("buttonParent", typeof(RectTransform));
        buttonParent.transform.SetParent(editPanel.transform, false);
        editPanel.GetComponent<InventoryUI>().buttonParent = (RectTransform)buttonParent.transform;

        var buttonPrefab = new GameObject("inventoryButtonPrefab", typeof(RectTransform), typeof(InventoryUIButton));
        buttonPrefab.transform.SetParent(editPanel.transform, false);
        buttonPrefab.SetActive(false);
        var button = buttonPrefab.GetComponent<InventoryUIButton>();
        button.buttonRT = (RectTransform)buttonPrefab.transform;
        var tiles = new Tile[3];
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i] = new GameObject("tile_" + (i + 1), typeof(RectTransform), typeof(Tile)).GetComponent<Tile>();
            tiles[i].transform.SetParent(buttonPrefab.transform, false);
        }
        Set(button, "tiles", tiles);
        editPanel.GetComponent<InventoryUI>().inventoryButtonPrefab = button;
    }
}
