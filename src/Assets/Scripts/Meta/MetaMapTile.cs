using UnityEngine;

/// <summary>
/// The ground square of the map grid shown in edit mode, at the position of its MetaTileData.
/// </summary>
public class MetaMapTile : MonoBehaviour
{
    [System.NonSerialized] public MetaTileData tileData;
    public GameObject clearObj;
    public GameObject wetObj;

    public void Setup(MetaTileData data)
    {
        tileData = data;
        gameObject.name = "Tile " + data.xCoord + "_" + data.yCoord;
        transform.position = new Vector3(data.xCoord, 0f, data.yCoord);
        clearObj.SetActive(data.tileType != MetaTileTypes.Wet);
        wetObj.SetActive(data.tileType == MetaTileTypes.Wet);
    }
}
