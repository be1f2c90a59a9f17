/*
 * Serializable data pairing two integer axis values with a track piece prefab.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTrackPiece
{
    public int hAxis, vAxis;
    public TrackPieceBase associatedPrefab;
}
