using UnityEngine;

public class CameraSetup : MonoBehaviour
{
}
