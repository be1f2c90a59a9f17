using UnityEngine;

public class GrabTileInventory : MonoBehaviour
{
}
