using System.Collections;
using UnityEngine;

/// <summary>
/// The inventory strip's tile pictures that go with a held tile: the picture under the finger while the held tile
/// is over the strip, and the picture that flies into a button when a tile goes back into the inventory.
/// </summary>
public class InventoryTileReturn : MonoBehaviour
{
    public Tile tilePrefab;
    public float returnAnimationTime = 0.25f;

    private Tile heldInventoryTile;

    private void Update()
    {
        if (heldInventoryTile != null && heldInventoryTile.gameObject.activeSelf)
        {
            heldInventoryTile.transform.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Shows the held tile as an inventory picture under the finger.
    /// </summary>
    public void MakeHeldInventoryTile(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfType)
    {
        if (heldInventoryTile == null)
        {
            heldInventoryTile = Instantiate(tilePrefab, transform);
        }

        heldInventoryTile.Initialise(MetaMapManager.Instance.grabTileMan.GetTilePieceItemOfTypes(surfType, roadType));
        heldInventoryTile.SetActive(true);
        heldInventoryTile.transform.position = Input.mousePosition;
    }

    public void DeactivateHeldInventoryTile()
    {
        if (heldInventoryTile != null)
        {
            heldInventoryTile.SetActive(false);
        }
    }

    /// <summary>
    /// A tile picture flies from the screen position into the button, which then counts one more tile.
    /// </summary>
    public void ActivateReturnToInventory(InventoryUIButton button, Vector3 screenPos, GrabTilePieceItem item)
    {
        Tile returningTile = Instantiate(tilePrefab, transform);
        returningTile.Initialise(item);
        returningTile.SetActive(true);
        returningTile.transform.position = screenPos;

        StartCoroutine(ReturnToInventoryCR(returningTile, button, screenPos));
    }

    IEnumerator ReturnToInventoryCR(Tile returningTile, InventoryUIButton button, Vector3 screenPos)
    {
        Vector3 endPos = button.transform.position;
        float timer = 0.0f;

        while (timer < returnAnimationTime)
        {
            timer += Time.deltaTime;
            returningTile.transform.position = Vector3.Lerp(screenPos, endPos, timer / returnAnimationTime);
            yield return null;
        }

        Destroy(returningTile.gameObject);

        if (button != null)
        {
            button.AddItem();
            button.ObjectReturns();
        }
    }
}
