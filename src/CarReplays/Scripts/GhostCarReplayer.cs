using UnityEngine;

public class GhostCarReplayer : MonoBehaviour
{
}
