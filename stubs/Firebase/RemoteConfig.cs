// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the old static API): a fetch completes with no new
// values, so GetValue answers the defaults that the game set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public struct ConfigValue
    {
        readonly string m_text;

        internal ConfigValue(string text) { m_text = text; }

        public string StringValue { get { return m_text ?? ""; } }

        public bool BooleanValue
        {
            get
            {
                string text = StringValue.Trim().ToLowerInvariant();
                return text == "true" || text == "1" || text == "yes" || text == "on";
            }
        }

        public double DoubleValue
        {
            get
            {
                double value;
                return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }

        public long LongValue
        {
            get
            {
                long value;
                if (long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
                return (long)DoubleValue;
            }
        }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> s_defaults = new Dictionary<string, string>();

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (s_defaults)
                foreach (KeyValuePair<string, object> entry in defaults)
                    s_defaults[entry.Key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Nothing new was fetched, so nothing is activated.</summary>
        public static bool ActivateFetched() { return false; }

        public static Task FetchAsync(TimeSpan cacheExpiration) { return Task.CompletedTask; }

        public static ConfigValue GetValue(string key)
        {
            string text;
            lock (s_defaults) s_defaults.TryGetValue(key, out text);
            return new ConfigValue(text);
        }
    }
}
