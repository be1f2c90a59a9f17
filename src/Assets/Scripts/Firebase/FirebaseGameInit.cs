/*
 * Reports whether Google Play Services is present, and IsFirebaseAvailable returns that same
 * answer. The first read of IsPlayServicesAvailable runs a native Android check and caches the
 * result in static fields, and later reads return the cached value. In the editor the answer is
 * always true. Any exception during the native call gives false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;
using Newtonsoft.Json;

public class FirebaseGameInit : MonoBehaviour
{
    private static bool m_checkedForPlayServicesAvailable;
    private static bool m_isPlayServicesAvailable;

    /// <summary>
    /// Returns whether Google Play Services are available on the device.
    /// </summary>
    public static bool IsPlayServicesAvailable
    {
        get
        {
            if (!m_checkedForPlayServicesAvailable)
            {
                // The flag is set before the check, so the check runs at most once per process,
                // even when its result is false.
                m_checkedForPlayServicesAvailable = true;
                UpdateIsPlayServicesAvailableWithNativeCall();
            }
            return m_isPlayServicesAvailable;
        }
    }

    /// <summary>
    /// Returns whether Firebase is available on the device.
    /// IsPlayServicesAvailable is being used due to problems with FirebaseApp.CheckDependenciesAsync().
    /// </summary>
    public static bool IsFirebaseAvailable
    {
        get
        {
            return IsPlayServicesAvailable;
        }
    }

    private static void UpdateIsPlayServicesAvailableWithNativeCall()
    {

        if (Application.isEditor)
        {
            m_isPlayServicesAvailable = true;
            return;
        }

        try
        {
            AndroidJavaClass GoogleApiAvailability = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
            AndroidJavaObject googleApiInstance = GoogleApiAvailability.CallStatic<AndroidJavaObject>("getInstance");
            AndroidJavaClass u3dPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = u3dPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // Asks GoogleApiAvailability about the current Unity activity through JNI.
            int resultCode = googleApiInstance.Call<int>("isGooglePlayServicesAvailable", currentActivity);
            // Only code 0 counts as available. A result of 2, for example, gives false and is
            // logged as "False" with value "2".
            m_isPlayServicesAvailable = resultCode == 0; // ConnectionResult.SUCCESS

            Debug.LogFormat("IsPlayServicesAvailableNativeCall: {0}", resultCode);
            // The analytics event is skipped when no AnalyticsManager instance exists yet.
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEventWithParameters("FirebaseInit", new Dictionary<string, string>
                {
                    { "IsPlayServicesAvailable", m_isPlayServicesAvailable.ToString() },
                    { "value", resultCode.ToString() }
                }, false);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            m_isPlayServicesAvailable = false; // Not Google Android Device.
        }
    }
}
