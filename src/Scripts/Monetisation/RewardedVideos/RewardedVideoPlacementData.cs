using System;

[Serializable]
public class RewardedVideoPlacementData
{
    public ResourceRVideoData resourceRef;
    public DateTime lastWatchTime;

    //Logic to check if we can show this RVid
    public bool IsAvailable
    {
        get
        {
            // Timer is in minutes. Watched at 12:00 with Timer 30, the placement becomes available
            // once local time passes 12:30.
            if (lastWatchTime.AddMinutes(resourceRef.Timer) < DateTime.Now)
            {
                //Can show rvideo
                return true;
            }
            //Cannot show rvideo
            return false;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RewardedVideoPlacementData"/> class.
    /// </summary>
    public RewardedVideoPlacementData()
    {
    }

}
