using UnityEngine;

public class VehicleMeshPainter : MonoBehaviour
{
}
