using UnityEngine;

public class MenuGarageManager : MonoBehaviour
{
}
