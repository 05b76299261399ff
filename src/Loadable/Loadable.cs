/*
 * Builds a GameObject's children from a JSON description stored as a TextAsset in Resources, and
 * writes its current children back in the same format. Load finds the asset under the product's
 * folder, else under Base, and hashes a fresh serialization of the current children. Only when the
 * stored hash or product does not match does it destroy the children with Unload and rebuild them
 * with Deserialize. The JSON holds the product, an optional CRC hash and one resources entry per
 * child. Each entry has the child's prefab name, transform and its own serialized data.
 * Deserialize instantiates each named prefab with the same product-then-Base lookup.
 */
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using System.Collections.Generic;

using UnityEngine;

namespace BRIREVAN.Loadable
{
    using LitJson;
    using BRIREVAN.Extensions.LitJson;
    using BRIREVAN.Products;

    public class Loadable : BehaviourBase, IJsonSerializable, ILoadable
    {
        public string serializedProduct;  // which product can load this (e.g. Zen)
        public string assetName;          // an asset with this name can be loaded from product specific asset folder e.g. 'GameBoard', 'LevelStars_Zen', etc

        #region Lifecycle
        protected virtual void Awake()
        {
            // Loads only in play mode, so the object's children are not replaced while editing.
            if (Application.isPlaying) 
            {
                Load();
            }
        }
        #endregion Lifecycle

        #region ILoadable
        public bool Load()
        {
            List<string> assetNames = new List<string>();
            TextAsset prefabDescription = null;
            string path = string.Empty;
            bool loaded = false;

            // Each product Resources folder can override assets by name.
            assetNames.Add($"{Product.ProductCode.ToString()}/{assetName}");
            assetNames.Add($"Base/{assetName}");

            try
            {
                // The first path that yields a TextAsset wins, so a product asset shadows the Base
                // asset of the same name; path keeps the one used, for the log.
                foreach (var asset in assetNames)
                {
                    path = asset;

                    prefabDescription = Resources.Load(path, typeof(TextAsset)) as TextAsset;
                    if (prefabDescription != null)
                    {
                        break;
                    }
                }

                if (prefabDescription != null)
                {
                    // Check the hashes: if loaded hash is different from json hash then reload.
                    string jsonUnhashed = DoSerialize(null, true); // json with no hash value assigned
                    string hash = jsonUnhashed.CRC().ToString(); // hash of unhashed json...
                    // The current children are serialized pretty-printed and without a hash, the
                    // same form Serialize hashes. A description saved with Serialize(true) from
                    // identical children therefore validates, and nothing is reloaded. A different
                    // hash, a different product or unreadable JSON all lead to a reload.
                    if (!ValidateHash(hash, prefabDescription.text))
                    {
                        Log.Debug($"Loadable.Load() loading JSON from {path}, json.Hash={hash}", gameObject);
                        // Existing children are destroyed first, so the deserialized ones replace
                        // them rather than join them.
                        Unload();
                        Deserialize(prefabDescription.text);
                        // loaded is true whenever a reload ran, even if Deserialize instantiated
                        // nothing.
                        loaded = true;
                    }
                }
                else
                {
                    Log.Verbose($"Loadable.Load() for product={Product.ProductCode.ToString()} nothing loaded for 'assetName={assetName}'. No JSON resource found. This is normal.");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged, and Load returns false unless the reload had already
                // finished.
                Log.Error($"Loadable.Load() failed with {ex.ToString()}");
            }

            ApplicationHelper.UnloadUnusedAssets(); // should not be here

            return loaded;
        }

        public void Unload()
        {
            var childrenToKill = new List<Transform>();
            // Children are collected before destroying, because DestroyImmediate removes each one
            // from transform at once and would shift the indices of a loop over childCount.
            for (int i = 0; i < transform.childCount; i++)
            {
                childrenToKill.Add(transform.GetChild(i));
            }
            foreach (var child in childrenToKill)
            {
                DestroyImmediate(child.gameObject);
            }

            ApplicationHelper.UnloadUnusedAssets(); // should not be here
        }

        public void Save()
        {
            // Maybe not supported. Barely getting the use case down for load :p
        }

        protected virtual void OnDestroy()
        {
            if (Application.isPlaying) // OnDestroy() is also call in editor whenever a script recompiles. Don't want to UnloadUnusedAssets while editing!
            {
                ApplicationHelper.UnloadUnusedAssets(); // should not be here
            }
        }
        #endregion ILoadable

        #region IJsonSerializable
        public string Serialize(bool prettyPrint = true)
        {
            // Two passes: the hash is the CRC of the JSON without a hash property, and it is then
            // written into a second serialization. A reader can recompute it by serializing
            // without the hash, as Load does.
            string jsonUnhashed = DoSerialize(null, prettyPrint); // json with no hash value assigned
            string hash = jsonUnhashed.CRC().ToString(); // hash of unhashed json...
            string jsonWithHash = DoSerialize(hash, prettyPrint); // now that we have a hash, plug it into json and return it.
            return jsonWithHash;
        }

        public JsonWriter Writer(JsonWriter writer)
        {
            writer.WritePropertyName("resources");
            writer.WriteArrayStart();
            // One resources entry per direct child, in child order; the child's name becomes the
            // asset name Deserialize loads a prefab by.
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                writer.WriteObjectStart();
                writer.WritePropertyName("asset");
                writer.Write(child.name);

                // UI children keep only name and data; Deserialize resets their layout to defaults
                // when the transform is absent.
                if (child.GetComponent<RectTransform>() != null)
                {
                    // RectTransforms are not written
                }
                else
                {
                    writer.WriteTransform(child);
                }

                JsonData jsonData = null;
                var serializable = child.GetComponent(typeof(IJsonSerializable)) as IJsonSerializable;
                if (serializable != null)
                {
                    string childData = serializable.Serialize(true);
                    // The child's JSON string is parsed and written as a nested object under data,
                    // not as a string; an empty result writes no data property.
                    if (!string.IsNullOrEmpty(childData))
                    {
                        jsonData = JsonMapper.ToObject(childData);
                        writer.WritePropertyName("data");
                        JsonMapper.ToJson(jsonData, writer);
                    }
                }

                writer.WriteObjectEnd();
            }
            writer.WriteArrayEnd();
            return writer;
        }

        protected virtual string DoSerialize(string hash = null, bool prettyPrint = true)
        {
            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = prettyPrint;
            writer.WriteObjectStart();
            writer.WritePropertyName("product");
            writer.Write(serializedProduct);
            // Only a null hash omits the property.
            if (hash != null)
            {
                writer.WritePropertyName("hash");
                writer.Write(hash);
            }

            // Writer appends the resources array to this same writer before the outer object is
            // closed.
            writer = Writer(writer);

            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public bool Deserialize(string json)
        {
            bool loaded = false;

            string path = string.Empty;
            List<string> assetNames = new List<string>();
            try
            {
                // Malformed JSON, or an exception part-way through, ends the loop via the catch.
                // Instances created before that point stay under this object, and loaded keeps its
                // value.
                JsonData data = JsonMapper.ToObject(json);
                JsonData resources = data["resources"];
                for (int i = 0; i < resources.Count; i++)
                {
                    JsonData resource = resources[i];

                    GameObject prefab = null;
                    GameObject instance = null;

                    // Entries without an asset name are skipped.
                    if (resource.Keys.Contains("asset") && resource["asset"] != null)
                    {
                        string assetName = (string)resource["asset"];

                        // Each product Resources folder can override assets by name.
                        assetNames.Clear();
                        assetNames.Add($"{Product.ProductCode.ToString()}/{assetName}");
                        assetNames.Add($"Base/{assetName}");

                        // Same lookup as Load: the product's prefab of that name wins over the
                        // Base one.
                        foreach (var asset in assetNames)
                        {
                            path = asset;

                            prefab = Resources.Load(path) as GameObject;
                            if (prefab != null)
                            {
                                break;
                            }
                        }

                        if (prefab != null)
                        {
                            instance = Object.Instantiate(prefab);

                            // Kept inactive while its transform and data are set; it is activated
                            // once they are done.
                            instance.SetActive(false);

                            // worldPositionStays is true, but the local values set below overwrite
                            // position, scale and rotation whenever the entry provides them.
                            instance.transform.SetParent(transform, true);
                            // Reuses the asset name, so a later Serialize writes the same name and
                            // the prefab can be found again; Instantiate alone would append
                            // "(Clone)".
                            instance.name = assetName;

                            // transform position, scale
                            if (resource.Keys.Contains("transform") && resource["transform"] != null)
                            {
                                if (resource["transform"].Keys.Contains("position") && resource["transform"]["position"] != null)
                                {
                                    instance.transform.localPosition = new Vector3((float)resource["transform"]["position"]["x"], (float)resource["transform"]["position"]["y"], (float)resource["transform"]["position"]["z"]);
                                }
                                if (resource["transform"].Keys.Contains("scale") && resource["transform"]["scale"] != null)
                                {
                                    instance.transform.localScale = new Vector3((float)resource["transform"]["scale"]["x"], (float)resource["transform"]["scale"]["y"], (float)resource["transform"]["scale"]["z"]);
                                }
                                if (resource["transform"].Keys.Contains("rotation") && resource["transform"]["rotation"] != null)
                                {
                                    // The four stored components are used directly as x, y, z and
                                    // w.
                                    instance.transform.localRotation = new Quaternion((float)resource["transform"]["rotation"]["x"], (float)resource["transform"]["rotation"]["y"], (float)resource["transform"]["rotation"]["z"], (float)resource["transform"]["rotation"]["w"]);
                                }
                            }
                            else
                            {
                                // RectTransform "transform" is new in 5.3. Fixup here:
                                var rt = instance.GetComponent<RectTransform>();
                                if (rt != null)
                                {
                                    // UI elements are reset to the parent's origin with zero size
                                    // delta and unit scale.
                                    rt.localPosition = Vector3.zero;
                                    rt.sizeDelta = Vector2.zero;
                                    rt.anchoredPosition = Vector2.zero;
                                    rt.localScale = Vector3.one;
                                }
                                else
                                {
                                    // Other objects are placed at the parent's origin with unit
                                    // scale, keeping the rotation they were instantiated with.
                                    instance.transform.localPosition = Vector3.zero;
                                    instance.transform.localScale = Vector3.one;
                                }
                            }

                            // child data
                            if (resource.Keys.Contains("data") && resource["data"] != null)
                            {
                                var serializable = instance.GetComponent(typeof(IJsonSerializable)) as IJsonSerializable;
                                if (serializable != null)
                                {
                                    // The child gets its data back as a JSON string, matching what
                                    // its Serialize returned in Writer.
                                    serializable.Deserialize(JsonMapper.ToJson(resource["data"])); // grab the json string of the data and pass it to deserializer.
                                }
                            }

                            instance.SetActive(true);
                            // loaded becomes true once any prefab is instantiated; a missing
                            // prefab only logs an error, and the loop continues.
                            loaded = true;
                        }
                        else
                        {
                            Log.Error($"Loadable.Deserialize() for product={Product.ProductCode.ToString()} failed to load 'assetName={this.assetName}'. Prefab resource missing.");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Loadable.Deserialize() failed with {ex.ToString()}");
            }

            return loaded;
        }
        #endregion IJsonSerializable

        #region Utilities
        public bool ValidateHash(string hash, string json)
        {
            bool validated = false;

            try
            {
                JsonData data = JsonMapper.ToObject(json);

                string hashValue = (string)data["hash"];
                string product = (string)data["product"];
                // Returns true only when the stored product equals the running product code and
                // the stored hash is non-empty and equals hash. Any parse or cast failure is
                // logged and counts as not validated.
                if (product != Product.ProductCode.ToString())
                {
                    Log.Debug($"Loadable.ValidateHash() product mismatch");
                }
                else if (hashValue != string.Empty && hash == hashValue)
                {
                    validated = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Loadable.ValidateHash() failed with {ex.ToString()}");
            }

            return validated;
        }
        #endregion Utilities
    }
}
