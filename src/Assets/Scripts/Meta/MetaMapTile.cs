using UnityEngine;

/// <summary>
/// A cell of the meta map as built in the scene (MetaTileBuilder.GetMetaTile gives the one of a MetaTileData).
/// </summary>
public class MetaMapTile : MonoBehaviour
{
}
