using UnityEngine;

public class GameHUDDisplay : MonoBehaviour
{
}
