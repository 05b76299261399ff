using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BRIREVAN
{
    /// <summary>
    /// Persistent settings: each key's text is a file of its own, named after the key with a
    /// ".txt" extension, in DataPath. FilenameFromKey gives the same file, so a value stored with
    /// SetString can also be read as a file (CampaignProgressFactory) and a file written under a
    /// key's name is deleted by Remove (the viewed tips lists).
    /// </summary>
    public static class Settings
    {
        private static string dataPath;

        /// <summary>
        /// Values set since the last Save.
        /// </summary>
        private static readonly Dictionary<string, string> unsaved = new Dictionary<string, string>();

        /// <summary>
        /// Folder of the settings files: Application.persistentDataPath unless the command line
        /// names another one (--settings-folder).
        /// </summary>
        public static string DataPath
        {
            get { return dataPath ?? Application.persistentDataPath; }
            set { dataPath = value; }
        }

        public static string FilenameFromKey(SettingsKey key, string extension = ".txt")
        {
            return FilenameFromKey(key.ToString(), extension);
        }

        /// <summary>
        /// Full path of the key's file; an empty extension names a file or folder without one.
        /// </summary>
        public static string FilenameFromKey(string key, string extension = ".txt")
        {
            return Path.Combine(DataPath, key + extension);
        }

        public static string GetString(SettingsKey key)
        {
            return GetString(key.ToString());
        }

        /// <summary>
        /// The stored text, or string.Empty when nothing is stored under the key.
        /// </summary>
        public static string GetString(string key)
        {
            string value;
            if (unsaved.TryGetValue(key, out value))
            {
                return value;
            }
            var filename = FilenameFromKey(key);
            return File.Exists(filename) ? File.ReadAllText(filename) : string.Empty;
        }

        public static void SetString(SettingsKey key, string value)
        {
            SetString(key.ToString(), value);
        }

        /// <summary>
        /// Stores the text; it is written to disk by the next Save.
        /// </summary>
        public static void SetString(string key, string value)
        {
            unsaved[key] = value;
        }

        /// <summary>
        /// Deletes the key's value and its file at once.
        /// </summary>
        public static void Remove(SettingsKey key)
        {
            Remove(key.ToString());
        }

        public static void Remove(string key)
        {
            unsaved.Remove(key);
            var filename = FilenameFromKey(key);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Writes every value set since the last Save to its file.
        /// </summary>
        public static void Save()
        {
            if (unsaved.Count == 0)
            {
                return;
            }
            Directory.CreateDirectory(DataPath);
            foreach (var entry in unsaved)
            {
                File.WriteAllText(FilenameFromKey(entry.Key), entry.Value ?? string.Empty);
            }
            unsaved.Clear();
        }
    }
}
