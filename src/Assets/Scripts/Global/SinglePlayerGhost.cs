/*
 * Serializable pairing of a track id with a recorded ghost run.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SinglePlayerGhost
{
    public int trackID;
    public GhostData ghostData;
}
