using UnityEngine;

public class MetaRoadTileManager : MonoBehaviour
{
}
