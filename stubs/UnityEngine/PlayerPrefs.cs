// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not served by any registry): a key/value store read from JSON in persistentDataPath/PlayerPrefs.json (the program only reads it).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        public static string GetString(string key, string defaultValue = "")
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            var values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(file)) : null;
            return values != null && values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }
    }
}
