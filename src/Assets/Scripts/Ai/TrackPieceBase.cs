using UnityEngine;

public class TrackPieceBase : MonoBehaviour
{
}
