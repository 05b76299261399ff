// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not served by any registry): a key/value store read from JSON in persistentDataPath/PlayerPrefs.json (the program only reads it; the Screen and QualitySettings stand-ins keep in it what the player keeps across runs).
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static string FileName => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static JObject Load()
        {
            return File.Exists(FileName) ? JObject.Parse(File.ReadAllText(FileName)) : new JObject();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Load().TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        internal static int GetInt(string key, int defaultValue)
        {
            return Load().TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }

        internal static void SetInt(string key, int value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllText(FileName, values.ToString(Formatting.Indented));
        }
    }
}
