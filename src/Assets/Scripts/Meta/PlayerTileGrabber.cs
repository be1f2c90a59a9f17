using UnityEngine;

public class PlayerTileGrabber : MonoBehaviour
{
}
