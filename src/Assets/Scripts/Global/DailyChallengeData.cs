/*
 * Serializable pair of sprint and track resources for a daily challenge.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyChallengeData
{
    
    public ResourceSprintData dc_SprintData;

    public ResourceTrackData dc_TrackData;

}
