using UnityEngine;

public class BetterCameraFollow : MonoBehaviour
{
}
