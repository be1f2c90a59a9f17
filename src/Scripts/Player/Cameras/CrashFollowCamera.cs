using UnityEngine;

public class CrashFollowCamera : MonoBehaviour
{
}
