// Stand-in for UnityEngine.Resources, ScriptableObject, TextAsset and JsonUtility. A resource is a JSON (or text)
// file under the game's Resources folder (src/Assets/Resources, copied beside the program); a ScriptableObject is
// read from it by its serialized field names, as Unity does. JsonUtility hands on to Newtonsoft.Json with Unity's
// field rules; in a data file, a field that holds an asset names its Resources path as a string.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            Object cached;
            if (s_loaded.TryGetValue(path, out cached) && cached != null && type.IsInstanceOfType(cached)) return cached;
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            s_loaded[path] = asset;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            SceneReferences.FillAsset(asset);
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in s_loaded.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToArray())
                s_loaded.Remove(key);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            EngineLoop.s_pendingOperations.Add(op);
            return op;
        }

        /// <summary>Scene objects (inactive ones too) and loaded assets of a type, in an array of that type.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in SceneManagement.SceneManager.AllSceneObjects())
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.m_components.Where(type.IsInstanceOfType));
            }
            found.AddRange(s_loaded.Values.Where(o => o != null && type.IsInstanceOfType(o)));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, s_settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return UnitySerialization.Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                Type type = ((FieldInfo)member).FieldType;
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type)) property.Converter = new AssetReferenceConverter();
                else if (element != null && typeof(Object).IsAssignableFrom(element)) property.ItemConverter = new AssetReferenceConverter();
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                    contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return contract;
            }
        }

        /// <summary>An asset field: a Resources path in the data, an instance id when written, as Unity writes it.</summary>
        sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
                serializer.Deserialize(reader);
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
        }
    }
}
