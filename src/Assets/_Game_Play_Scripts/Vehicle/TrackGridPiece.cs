using UnityEngine;

public class TrackGridPiece : MonoBehaviour
{
}
