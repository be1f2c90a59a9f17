// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the old static API): the server's values are the file
// remote-config.json in the folder $GAME_SERVER_DIR (a JSON object, key to value, that a run or a test writes). A
// fetch reads them, ActivateFetched makes them the answers, and GetValue falls back to the defaults that the game
// set; without the file a fetch brings no values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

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
        static readonly Dictionary<string, string> s_active = new Dictionary<string, string>();
        static Dictionary<string, object> s_fetched;

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (s_defaults)
                foreach (KeyValuePair<string, object> entry in defaults)
                    s_defaults[entry.Key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Makes the last fetch's values the answers, in place of those active before; false when nothing was fetched.</summary>
        public static bool ActivateFetched()
        {
            Dictionary<string, object> fetched = s_fetched;
            s_fetched = null;
            if (fetched == null) return false;
            lock (s_active)
            {
                s_active.Clear();
                foreach (KeyValuePair<string, object> entry in fetched)
                    s_active[entry.Key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            }
            return true;
        }

        /// <summary>Reads the server's values from $GAME_SERVER_DIR/remote-config.json, when the file is there.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string dir = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
            string file = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "remote-config.json");
            if (file != null && File.Exists(file))
                s_fetched = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
            return Task.CompletedTask;
        }

        public static ConfigValue GetValue(string key)
        {
            string text;
            lock (s_active)
                if (s_active.TryGetValue(key, out text)) return new ConfigValue(text);
            lock (s_defaults) s_defaults.TryGetValue(key, out text);
            return new ConfigValue(text);
        }
    }
}
