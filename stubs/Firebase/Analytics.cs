// Stand-in for Firebase Analytics (Firebase.Analytics): the events and user properties that would be sent to
// Firebase are kept in memory for the run.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly string Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Stand-in only: the events logged in this run, oldest first.</summary>
        public static readonly List<KeyValuePair<string, Parameter[]>> LoggedEvents = new List<KeyValuePair<string, Parameter[]>>();
        /// <summary>Stand-in only: the user properties set in this run.</summary>
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            LoggedEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
        }

        public static void SetUserProperty(string name, string property)
        {
            UserProperties[name] = property;
        }
    }
}
