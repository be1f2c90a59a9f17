using UnityEngine;

public class MenuRootHandler : MonoBehaviour
{
}
