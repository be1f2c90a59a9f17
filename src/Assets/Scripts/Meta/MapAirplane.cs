using UnityEngine;

/// <summary>
/// The map scene's airplane decoration, referenced by the MetaMapManager.
/// </summary>
public class MapAirplane : MonoBehaviour
{
}
