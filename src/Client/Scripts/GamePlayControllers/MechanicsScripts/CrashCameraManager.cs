using UnityEngine;

public class CrashCameraManager : MonoBehaviour
{
}
