// Stand-in for UnityEngine.AndroidJavaClass and AndroidJavaObject: the Android device that the player runs on.
// It answers the few Java calls that the scripts make (the Unity activity and its launch intent, which carries no
// extras, and Google Play services, which are available); any other call is logged and answers a default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaObject(string className) { m_className = className; }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(m_className + "." + methodName); }

        protected static T Answer<T>(string member)
        {
            switch (member)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return (T)(object)new AndroidJavaObject("android.app.Activity");
                case "android.app.Activity.getIntent": return (T)(object)new AndroidJavaObject("android.content.Intent");
                case "android.content.Intent.hasExtra": return (T)(object)false;
                case "com.google.android.gms.common.GoogleApiAvailability.getInstance":
                    return (T)(object)new AndroidJavaObject("com.google.android.gms.common.GoogleApiAvailability");
                case "com.google.android.gms.common.GoogleApiAvailability.isGooglePlayServicesAvailable": return (T)(object)0;
            }
            Debug.LogWarning("AndroidJavaObject: no answer for " + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaClass(string className) : base(className) { m_className = className; }

        public T GetStatic<T>(string fieldName) { return Answer<T>(m_className + "." + fieldName); }

        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(m_className + "." + methodName); }
    }
}
