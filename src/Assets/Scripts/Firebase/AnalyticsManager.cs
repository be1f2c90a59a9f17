using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events to Firebase Analytics, with the time the game has spent in the foreground.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    private static AnalyticsManager instance;

    private float foregroundTime;
    private float savedForegroundTime;

    public static AnalyticsManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject analyticsObject = new GameObject("AnalyticsManager");
                instance = analyticsObject.AddComponent<AnalyticsManager>();
                DontDestroyOnLoad(analyticsObject);
            }
            return instance;
        }
    }

    private void Update()
    {
        foregroundTime += Time.unscaledDeltaTime;
    }

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool writeToConsole = false)
    {
        List<Parameter> firebaseParameters = parameters.Select(p => new Parameter(p.Key, p.Value)).ToList();
        firebaseParameters.Add(new Parameter("engagement_time_msec", ((long)(foregroundTime * 1000f)).ToString()));
        FirebaseAnalytics.LogEvent(eventName, firebaseParameters.ToArray());

        if (writeToConsole)
        {
            Debug.Log("Analytics: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public void SetPlatformUserProperty()
    {
        FirebaseAnalytics.SetUserProperty("platform", Application.platform.ToString());
    }

    /// <summary>
    /// Keeps the foreground time when the game goes behind an ad; LoadForegroundTimer puts it back after.
    /// </summary>
    public void SaveForegroundTimer()
    {
        savedForegroundTime = foregroundTime;
    }

    public void LoadForegroundTimer()
    {
        foregroundTime = savedForegroundTime;
    }
}
