using UnityEngine;

#if UNITY_ADS
using UnityEngine.Advertisements;
#endif

public static class UnityAdsManager
{
    static string _appID
    {
        get
        {
            return "YOUR_UNITY_ADS_GAME_ID";
        }
    }

    public static void Initialise()
    {
#if UNITY_ADS
        if (!Advertisement.isInitialized)
        {
            bool testMode;
            if (BuildInfo.IsReleaseBuild)
                testMode = false;
            else
                testMode = true;


        Advertisement.Initialize(_appID, testMode);
        Advertisement.debugMode = testMode;
        Debug.Log($"UnityAds => TestModeEnabled = {Advertisement.testMode}");
        Debug.Log($"UnityAds => Debug Mode = {Advertisement.debugMode}");
        }
#endif
    }
}
