/*
 * Serializable record of one run: track, finish time, start lane and replay samples.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GhostData
{
    public int uniqueTrackId;
    public float finishTime;
    public GameStartLane startLane;

    public SimpleReplayDataPoint[] dataPoints;
}
