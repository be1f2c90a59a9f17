using UnityEngine;

namespace Track
{
    public class CrashOverride : MonoBehaviour
    {
    }
}
