using UnityEngine;

public static partial class Scenes
{
    /// <summary>The map's tile edit panel (InventoryUI) with its inventory strip, whose button prefab stacks three tile
    /// pictures to show how many tiles of that kind are stored.</summary>
    static void BuildMapTiles()
    {
        var editPanel = new GameObject("editUIPanel", typeof(RectTransform)).AddComponent<InventoryUI>();
        editPanel.screenID = "edit";

        var button = EngineLoop.NewPrefab("inventoryButtonPrefab", typeof(RectTransform), typeof(InventoryUIButton)).GetComponent<InventoryUIButton>();
        button.buttonRT = (RectTransform)button.transform;
        var tiles = new Tile[3];
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i] = new GameObject("tile_" + (i + 1), typeof(RectTransform)).AddComponent<Tile>();
            tiles[i].transform.SetParent(button.transform, false);
        }
        Set(button, "tiles", tiles);
        editPanel.inventoryButtonPrefab = button;
    }
}
