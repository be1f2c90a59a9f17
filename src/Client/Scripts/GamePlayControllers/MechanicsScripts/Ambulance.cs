using UnityEngine;

public class Ambulance : MonoBehaviour
{
}
