/*
 * Holds a list of scenes and a list of resource names read from JSON, and derives flattened views
 * from them: every screen across all scenes, each scene's path, and each resource joined onto
 * ApplicationHelper.AppPath. Load reads a TextAsset through Unity's Resources and deserializes it
 * with Json.NET. If the asset is missing or parsing throws, it logs an error and returns null.
 * FindScene scans scenes in list order and returns the first whose screens contain the id, or
 * null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIREVAN
{
	using UI;

	public class ApplicationManifest
	{
		public List<SceneMetadata> Scenes { get; set; }

		/// <summary>
		/// Builds a new list on every read, so callers should cache it when iterating repeatedly.
		/// </summary>
		public List<ScreenMetadata> Screens => Scenes.SelectMany(s => s.Screens).ToList();

		public List<string> ScenePaths => Scenes.Select(s => s.Path).ToList();

		public List<string> Resources { get; set; }

		/// <summary>
		/// Yields null, not an empty list, when Resources was never set.
		/// </summary>
		public List<string> ResourcePaths => Resources?.Select(r => System.IO.Path.Combine(ApplicationHelper.AppPath, r)).ToList();

		// Init

		public ApplicationManifest()
		{
			Initialize();
		}

		public virtual void Initialize()
		{
			Scenes = new List<SceneMetadata>();
		}

		public SceneMetadata FindScene(ScreenId id)
		{
			SceneMetadata scene = null;

			foreach (SceneMetadata s in Scenes)
			{
				ScreenMetadata screen = s.Screens.Find(sc => sc.Id == id);
				if (screen != null)
				{
					scene = s;
					break;
				}
			}

			return scene;
		}

		public static ApplicationManifest Load(string filename=null)
		{
			Log.Debug($"ApplicationManifest.Load(filename: {filename})");

			ApplicationManifest manifest = null;

			if (filename == null) filename = $"{Products.Product.ProductCode}/ApplicationManifest";

			TextAsset txt = UnityEngine.Resources.Load(filename, typeof(TextAsset)) as TextAsset;
			if (txt != null)
			{
				try
				{
					manifest = JsonConvert.DeserializeObject<ApplicationManifest>(txt.text);
				}
				catch (Exception ex)
				{
					Log.Error($"ApplicationManifest.Load() failed to load ApplicationManifest filename={filename} with error {ex}");
				}
			}
			else
			{
				Log.Error($"ApplicationManifest.Load() failed to load ApplicationManifest filename={filename}");
			}

			return manifest;
		}

		public override string ToString()
		{
			return $"{base.ToString()}, Scenes.Count {Scenes.Count}";
		}
	}
}
