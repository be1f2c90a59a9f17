using UnityEngine;

public class MapAirplane : MonoBehaviour
{
}
