/*
 * Holds one serializable online score entry: sprint and track IDs, user and device identity, a
 * personal-best time, start flags, appearance IDs and its replay points.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OnlineScoreFormat
{
    public int uniqueSprintID;
    public int trackID;
    public string userID;
    public string userName;
    public string deviceID;
    public string deviceModel;
    public float pbTime;
    public bool leftStart;
    public bool rightStart;
    public string textureID;
    public string raceNum;
    public int colourID;
    public List<SimpleReplayDataPoint> pbDataPoints = new List<SimpleReplayDataPoint>();
}
