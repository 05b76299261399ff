// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not served by any registry): a key/value store saved as JSON in persistentDataPath/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, JToken> s_Values;
        private static string s_File;

        private static Dictionary<string, JToken> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(file)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return s_Values;
            }
        }

        internal static void ClearCache() { s_Values = null; s_File = null; }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Float ? v.Value<float>() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            if (s_Values == null) return;
            File.WriteAllText(s_File, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
    }
}
