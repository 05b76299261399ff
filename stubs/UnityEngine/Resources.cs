// Stand-in for UnityEngine.Resources (Unity engine, not served by any registry): text assets from a Resources folder beside the program, prefabs and other assets
// from factories the host registers, ScriptableObject/MonoBehaviour assets filled from a JSON file of their fields, blank placeholders for art and sound.
#pragma warning disable SYSLIB0050 // IsNotSerialized and IsSerializable are how Unity tells serialized fields apart
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<string, Func<Object>> s_Factories = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        /// <summary>The Resources folder (default: AppContext.BaseDirectory/Resources).</summary>
        public static string Root { get => s_Root; set { s_Root = value; s_Cache.Clear(); } } // another folder: nothing loaded from the last one stays
        private static string s_Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host hook: the prefab at that path is built by this factory (once, as a template outside the scene).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => Register(path, build);

        /// <summary>Host hook: any asset at that path (a prefab, a Sprite, a ScriptableObject...) is made by this factory, once.</summary>
        public static void Register(string path, Func<Object> build)
        {
            path = Norm(path);
            s_Factories[path] = build;
            foreach (var key in s_Cache.Keys.Where(k => k.Item1 == path).ToList()) s_Cache.Remove(key);
        }

        internal static void ClearCache() => s_Cache.Clear();

        private static string Norm(string path) => path.Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = Norm(path);
            Type type = systemTypeInstance ?? typeof(Object);
            if (s_Cache.TryGetValue((path, type), out Object cached) && cached != null) return cached;
            Object asset = LoadUncached(path, type);
            if (asset != null) s_Cache[(path, type)] = asset;
            return asset;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string name = path.Contains('/') ? path.Substring(path.LastIndexOf('/') + 1) : path;

            if (s_Factories.TryGetValue(path, out Func<Object> factory))
            {
                Object made = Engine.BuildAsset(factory);
                if (made != null) made.name = name; // an asset is named after its file
                if (made != null && type.IsInstanceOfType(made)) return made;
                if (made is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                if (made != null) return null; // a factory that makes nothing leaves the path to its file
            }

            string file = FindFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                if (file == null) return null;
                return new TextAsset(File.ReadAllText(file)) { name = name };
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                string json = JsonFile(path);
                if (json == null) return null;
                var so = ScriptableObject.CreateInstance(type, o => Populate(o, json));
                so.name = name;
                return so;
            }

            if (typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
            {
                string json = JsonFile(path);
                if (json == null) return null;
                return Engine.BuildAsset(() =>
                {
                    var go = new GameObject(name);
                    Component c = go.AddComponent(type);
                    Populate(c, json);
                    return c;
                });
            }

            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(Material)) return new Material { name = name };
            return null;
        }

        private static string FindFile(string path)
        {
            foreach (string ext in s_TextExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        private static string JsonFile(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".asset" })
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return File.ReadAllText(f);
            }
            return null;
        }

        /// <summary>Fills an object's serialized fields (public or [SerializeField]) from JSON, as Unity deserializes an asset.</summary>
        internal static void Populate(object target, string json)
        {
            JsonConvert.PopulateObject(json, target, new JsonSerializerSettings { ContractResolver = new FieldResolver() });
        }

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                            list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>Everything at that path: the asset itself, registered assets under the folder, and the text files in the folder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            var found = new List<Object>();
            foreach (string key in s_Factories.Keys.ToList())
                if (string.Equals(key, path, StringComparison.OrdinalIgnoreCase) || key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) || path == "")
                {
                    Object o = Load(key, systemTypeInstance);
                    if (o != null) found.Add(o);
                }
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir) && (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)))
                foreach (string f in Directory.GetFiles(dir).OrderBy(f => f))
                    if (s_TextExtensions.Contains(Path.GetExtension(f)))
                        found.Add(Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(TextAsset)));
            return found.Where(o => o != null).Distinct().ToArray();
        }

        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }

        public string text { get; }

        public override string ToString() => text;
    }
}
