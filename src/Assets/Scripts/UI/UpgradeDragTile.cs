using UnityEngine;

/// <summary>
/// Makes the tile that is dragged out of the inventory into the upgrader, and puts it in the player's hand.
/// </summary>
public class UpgradeDragTile : MonoBehaviour
{
    public void CreateUpgradeTile(GrabTilePieceItem item)
    {
        MetaMapManager metaMapMan = MetaMapManager.Instance;

        GameObject newObj = Instantiate(item.associatedObj, metaMapMan.grabTileMan.transform);

        float zPosCameraScreenDistance = Camera.main.WorldToScreenPoint(newObj.transform.position).z;
        Vector3 mousePosInWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zPosCameraScreenDistance));
        newObj.transform.position = new Vector3(Mathf.Round(mousePosInWorld.x), 0, Mathf.Round(mousePosInWorld.z));
        newObj.SetActive(true);

        GrabbableTile newTile = newObj.GetComponent<GrabbableTile>();
        newTile.grabTileMan = metaMapMan.grabTileMan;
        newTile.tileBuilder = metaMapMan.metaTileBuilder;
        newTile.ptGrabber = metaMapMan.playerClicker;
        newTile.tileID = item.stringID;

        metaMapMan.playerClicker.SelectTile(newTile, false);
    }
}
