using UnityEngine;

public class GachaUIPanel : MonoBehaviour
{
}
