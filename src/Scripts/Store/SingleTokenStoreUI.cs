using UnityEngine;

public class SingleTokenStoreUI : MonoBehaviour
{
}
