/*
 * Saves objects to JSON files and loads them from files or Unity resources, using one shared
 * FullSerializer instance. Save reports problems by returning false instead of throwing. The two
 * load methods catch every error, log it, and, when createDefaultOnError is set and nothing was
 * read, fall back to a new instance made through the type's parameterless constructor. A missing
 * file is not treated as an error: it just leads to that fallback.
 */
using FullSerializer;
using System;
using System.IO;
using UnityEngine;

namespace BRIREVAN.Serializers
{
    public static class JsonIO
    {
        /// <summary>
        /// Shared by all three methods, so any converter or setting added to it applies to every
        /// save and load.
        /// </summary>
        public static readonly fsSerializer serializer = new fsSerializer();

        public static bool Save<T>(T value, string filename, bool prettyPrint = true)
        {
            Log.Debug($"JsonIO.Save(value: {value}, filename: {filename}, prettyPrint: {prettyPrint})");
            // serialize the data
            fsData data;
            // A failed result or one with warnings is reported as a failed save.
            fsResult r = serializer.TrySerialize(value, out data);
            // Warnings count as failure, so an object that serializes only with warnings is never
            // written to disk.
            if (r.Failed || r.HasWarnings)
            {
                Log.Error($"JsonIO.Save() failed with {r.ToString()}");
                return false;
            }

            string json;

            if (prettyPrint)
            {
                // json prettified
                json = fsJsonPrinter.PrettyJson(data);
            }
            else
            {
                json = fsJsonPrinter.CompressedJson(data);
            }

            // save the json string to disk
            try
            {
                // WriteAllText replaces an existing file. IO errors, such as a missing directory,
                // are caught and turned into a false result.
                File.WriteAllText(filename, json);
            }
            catch (Exception e)
            {
                Log.Error($"JsonIO.Save() failed with {e.ToString()}");
                return false;
            }

            return true;
        }


        public static T Load<T>(string filename, bool createDefaultOnError = true)
        {
            Log.Debug($"JsonIO.Load(filename: {filename}, createDefaultOnError {createDefaultOnError})");
            T instance = default(T);

            try
            {
                if (!File.Exists(filename))
                {
                    Log.Debug($"JsonIO.Load() failed to find filename {filename}, returning default instance");
                }
                else
                {
                    // read file contents
                    string json = File.ReadAllText(filename);

                    // deserialize to object
                    fsData data;

                    fsResult r = fsJsonParser.Parse(json, out data);
                    // Converting a failed result into an exception sends parse and deserialize
                    // failures through the same catch as file errors.
                    if (r.Failed) throw r.AsException;
                    r = serializer.TryDeserialize(data, ref instance);
                    if (r.Failed) throw r.AsException;
                }
            }
            catch (Exception e)
            {
                Log.Error($"JsonIO.Load() failed with {e.ToString()}");
            }

            // For a value type T the instance is never null, so no default is created. A
            // deserialized non-null object is kept even if it is only partly filled.
            if (instance == null && createDefaultOnError)
            {
                Log.Debug($"JsonIO.Load() creating default instance due to loading failure");
                try
                {
                    // Activator.CreateInstance needs a public parameterless constructor. If there
                    // is none, the error is logged and null is returned.
                    instance = (T)Activator.CreateInstance(typeof(T));
                }
                catch (Exception e)
                {
                    Log.Error($"JsonIO.Load() failed to create default instance with {e.ToString()}");
                }
            }

            return instance;
        }


        /// <summary>
        /// Unity's Resources.Load takes a path relative to a Resources folder, without the file
        /// extension. A missing asset is logged and then handled like a failed load.
        /// </summary>
        public static T LoadFromResource<T>(string resource, bool createDefaultOnError = true)
        {
            Log.Debug($"JsonIO.Load(resource: {resource}, createDefaultOnError {createDefaultOnError})");
            T instance = default(T);

            try
            {
                TextAsset textAsset = (TextAsset)Resources.Load(resource, typeof(TextAsset));
                if (textAsset != null)
                {
                    string json = textAsset.text;
                    fsData data;

                    fsResult r = fsJsonParser.Parse(json, out data);
                    if (r.Failed) throw r.AsException;
                    r = serializer.TryDeserialize(data, ref instance);
                    if (r.Failed) throw r.AsException;
                }
                else
                {
                    Log.Error($"JsonIO.Load() failed to load TextAsset");
                }

            }
            catch (Exception e)
            {
                Log.Error($"JsonIO.Load() failed with {e.ToString()}");
            }

            // This is the same fallback as in Load, but here it is logged as a warning.
            if (instance == null && createDefaultOnError)
            {
                Log.Warning($"JsonIO.Load() creating default instance due to loading failure");
                try
                {
                    instance = (T)Activator.CreateInstance(typeof(T));
                }
                catch (Exception e)
                {
                    Log.Error($"JsonIO.Load() failed to create default instance with {e.ToString()}");
                }
            }

            return instance;
        }

    }
}
