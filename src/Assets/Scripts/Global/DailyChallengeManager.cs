/*
 * Scene component holding daily challenge data, with setup, crash and completion methods that
 * other code can call.
 */
using UnityEngine;

public class DailyChallengeManager : MonoBehaviour
{
    public DailyChallengeData dc_Data;

    public void SetupDailyChallenge()
    {

    }

    public void DailyChallengeCrashed()
    { 
    
    }

    public void DailyChallengeComplete()
    { 
    
    }
}
