/*
 * Collects launch data for a level. LaunchFromUrl splits a URL into path segments, and on Android,
 * Start reads the launching intent's "arguments" extra through the Java bridge.
 */
using System.Collections.Generic;
using UnityEngine;

public class SprintAndroidLauncher : MonoBehaviour
{
    string urlData;
    List<string> levelData = new List<string>();
    public List<string> testLevelDataForPCOnly = new List<string>();

    public bool hasData=false;
    public bool hasAlreadyLaunched=false;
    
    public void DebugTester()
    {
    }

    public void LaunchFromUrl(string url)
    {
        // Clearing first means each call replaces the previous segments. A URL like "city/level"
        // yields two entries and sets hasData. A single segment leaves hasData as it was, since
        // nothing here resets it to false.
        levelData.Clear();
        string[] values = url.Split('/');
        foreach (var val in values)
        {
            levelData.Add(val);
        }
        if(levelData.Count > 1)
        {
            hasData = true;
        }
    }

    void Start()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        string returnString = string.Empty;

        //Get the intent
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
        bool hasString = intent.Call<bool>("hasExtra", "arguments");
        if (hasString)
        {
            // Get the extras (if any)
            AndroidJavaObject extras = intent.Call<AndroidJavaObject>("getExtras");
            returnString = extras.Call<string>("getString", "arguments");
        }
    }

    public void onDeeplink(string deeplink)
    {
    }

}
