using System;
using UnityEngine;

[Serializable]
public class DailyChallengeData
{
    
    public SprintData dc_SprintData;

    public TrackData dc_TrackData;

}
