using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BRIREVAN.Localization
{
	/// <summary>
	/// Looks texts up by key in the current language's table, the JSON object
	/// "&lt;ProductCode&gt;/Localization/&lt;LanguageCode&gt;/Texts" under Resources, which maps
	/// each key to its text. Other localized files sit beside it and are read with LoadRaw.
	/// </summary>
	public class LocalizedTextIO
	{
		private const string TextsFilename = "Texts";

		private static Dictionary<string, string> texts;
		private static LanguageCode textsLanguageCode;

		/// <summary>
		/// The text for the key's name, or the fallback when the table has none; null when
		/// neither exists.
		/// </summary>
		public static LocalizedText Text(LocalizationKey key, string fallback)
		{
			return Text(key.ToString(), fallback, true);
		}

		/// <summary>
		/// The text for the key. When the table has none, the fallback is used if useDefault is
		/// set and it is not null; otherwise the result is null.
		/// </summary>
		public static LocalizedText Text(string key, string fallback, bool useDefault = true)
		{
			string text;
			if (key != null && Texts.TryGetValue(key, out text))
			{
				return new LocalizedText(text);
			}
			if (useDefault && fallback != null)
			{
				return new LocalizedText(fallback);
			}
			Log.Verbose(string.Format("LocalizedTextIO.Text(key: {0}) no text found", key));
			return null;
		}

		/// <summary>
		/// The contents of the current language's resource of that name, or null if it is
		/// missing.
		/// </summary>
		public static string LoadRaw(string filename)
		{
			string resource = string.Format("{0}/Localization/{1}/{2}", Products.Product.ProductCode, LocalizationManager.LanguageCode, filename);
			TextAsset textAsset = Resources.Load(resource, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				Log.Warning(string.Format("LocalizedTextIO.LoadRaw() resource {0} not found", resource));
				return null;
			}
			return textAsset.text;
		}

		/// <summary>
		/// The table of the current language, read again when the language has changed. A
		/// missing or bad table gives an empty one, so every lookup falls back.
		/// </summary>
		private static Dictionary<string, string> Texts
		{
			get
			{
				if (texts == null || textsLanguageCode != LocalizationManager.LanguageCode)
				{
					textsLanguageCode = LocalizationManager.LanguageCode;
					texts = null;
					string json = LoadRaw(TextsFilename);
					if (json != null)
					{
						try
						{
							texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
						}
						catch (System.Exception e)
						{
							Log.Error(string.Format("LocalizedTextIO.Texts failed to read {0}: {1}", TextsFilename, e.Message));
						}
					}
					if (texts == null)
					{
						texts = new Dictionary<string, string>();
					}
				}
				return texts;
			}
		}
	}
}
