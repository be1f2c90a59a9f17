using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The persistent manager's box looks (RewardManager.boxDisplayData, an inspector list of BoxDisplayData
    /// assets on its prefab): the look each box is shown with in the slots, the results, the upsells and the store.</summary>
    static void BuildBoxDisplays()
    {
        SpeedwayGameManager.Instance.rewardsMan.boxDisplayData = new List<BoxDisplayData> { Resources.Load<BoxDisplayData>("Rewards/BoxDisplays/box_wood") };
    }
}
