using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace BRIREVAN {

	/// <summary>
	/// Prepares default settings for the application at startup.
	/// </summary>
	public class ApplicationGlobalConfig {
		/// <summary>
		/// Settings to apply during application start
		/// </summary>
		public static void Initialize() {
			// Used by every JsonConvert call without its own settings, so this must run before any
			// serialization. Enums are written by name and default values are omitted.
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings {
				TypeNameHandling = TypeNameHandling.Auto,
				DefaultValueHandling = DefaultValueHandling.Ignore,
				Converters = { new StringEnumConverter { CamelCaseText = false }, },
				ContractResolver = new CamelCasePropertyNamesContractResolver(),
				Formatting = Formatting.Indented,
			};

			DOTween.Init();
		} // func
	} // cls
} // ns
