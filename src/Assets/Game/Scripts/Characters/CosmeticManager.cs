using UnityEngine;

public class CosmeticManager : MonoBehaviour
{
}
