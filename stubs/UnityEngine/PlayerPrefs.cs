// Stand-in for UnityEngine.PlayerPrefs: the keys are kept in PlayerPrefs.json under Application.persistentDataPath.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static JObject s_values;
        static string s_file;

        static JObject Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return s_values;
            }
        }

        static void Set(string key, JToken value)
        {
            Values[key] = value;
            Save();
        }

        static JToken Get(string key, JTokenType type)
        {
            JToken value;
            return Values.TryGetValue(key, out value) && value.Type == type ? value : null;
        }

        internal static System.Collections.Generic.Dictionary<string, string> Entries()
        {
            var entries = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var pair in Values) entries[pair.Key] = pair.Value.ToString();
            return entries;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return (int?)Get(key, JTokenType.Integer) ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return (string)Get(key, JTokenType.String) ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void Save()
        {
            JObject values = Values;
            File.WriteAllText(s_file, values.ToString());
        }
    }
}
