// Stand-in for the Unity engine: PlayerPrefs, kept in <data folder>/PlayerPrefs.json and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath))
                return;
            foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(FilePath)))
            {
                if (p.Value.Type == JTokenType.Integer)
                    values[p.Key] = p.Value.Value<int>();
                else if (p.Value.Type == JTokenType.Float)
                    values[p.Key] = p.Value.Value<float>();
                else
                    values[p.Key] = p.Value.Value<string>();
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var o = new JObject();
            foreach (KeyValuePair<string, object> p in values)
                o[p.Key] = JToken.FromObject(p.Value);
            File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            // Unity writes prefs to disk only on Save or on quit; here each change is written at
            // once.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }
}
