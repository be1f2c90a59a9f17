using UnityEngine;

public class BoxSlotsUI : MonoBehaviour
{
}
