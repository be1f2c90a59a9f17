using UnityEngine;

public class APISDKManager : MonoBehaviour
{
}
