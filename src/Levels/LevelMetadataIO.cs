/*
 * Reads level metadata from disk and lists the workshop metadata files that Load can then read.
 */
using BRIREVAN.Events;
using System;
using System.Collections.Generic;
using System.Linq;


namespace BRIREVAN.Levels
{
	/// <summary>
	/// Static methods and constants for reading/writing level metadatas.
	/// </summary>
    public static class LevelMetadataIO
    {
        /// <summary>
        /// Load metadata from the supplied fully-qualified filename.
        /// </summary>
        /// <param name="filename"></param>
        public static LevelMetadata Load(string filename)
        {
            Log.Debug($"LevelMetadataIO.Load(filename: {filename})");

            LevelMetadata metadata = null;

            // A missing file returns null without logging anything.
            if (System.IO.File.Exists(filename))
            {
                string json = System.IO.File.ReadAllText(filename);

                // An empty file is logged and also yields null.
                if (!String.IsNullOrEmpty(json))
                {
                    try
                    {
                        // Malformed JSON is handled inside Deserialize, so this returns an
                        // instance at its defaults with a new Id instead of null.
                        metadata = new LevelMetadata(json);
                    }
                    catch (Exception e) { Log.Error($"LevelMetadataIO.Load() failed: {e.Message}"); }
                }
                else
                {
                    Log.Error($"LevelMetadataIO.Load() file contents missing");
                }
            }

            return metadata;
        }

        /// <summary>
        /// Find all level metadata filenames in the user workshop directory.
        /// </summary>
        public static List<string> FindLevelWorkshopFilenames()
        {
            Log.Debug($"LevelMetadataIO.FindLevelWorkshopFilenames()");

            List<string> list;

            string workshopPath = Settings.FilenameFromKey(SettingsKey.Workshop, string.Empty);                

            if (System.IO.Directory.Exists(workshopPath))
            {
                // Searches every subfolder for files named exactly metadata.txt.
                list = System.IO.Directory.GetFiles(workshopPath, "metadata.txt", System.IO.SearchOption.AllDirectories).ToList();
            }
            else
            {
                // A missing folder is expected and yields an empty list, never null.
                Log.Debug($"LevelMetadataIO.FindLevelWorkshopFilenames() did not find the user Workshop folder. Returning an empty list. This is normal.");

                // return an empty list
                list = new List<string>();
            }

            return list;
        }        
    }
}
