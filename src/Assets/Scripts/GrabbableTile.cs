using UnityEngine;

public class GrabbableTile : MonoBehaviour
{
}
