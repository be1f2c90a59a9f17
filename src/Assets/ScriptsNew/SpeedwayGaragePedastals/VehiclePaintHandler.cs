using UnityEngine;

public class VehiclePaintHandler : MonoBehaviour
{
}
