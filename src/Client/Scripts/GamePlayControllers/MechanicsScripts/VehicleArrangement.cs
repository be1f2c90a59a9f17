using UnityEngine;

public class VehicleArrangement : MonoBehaviour
{
}
