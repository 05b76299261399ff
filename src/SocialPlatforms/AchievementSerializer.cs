using System;
using System.Globalization;
using LitJson;
using UnityEngine.SocialPlatforms.Impl;

namespace BRIREVAN.SocialPlatforms {
	/// <summary>
	/// Progress of one achievement as it is saved in the settings, under the achievement's id.
	/// </summary>
	[Serializable]
	public class AchievementSerializer
	{
		// Fields
		public string id = string.Empty;
		public double percentCompleted = 0;
		public bool completed = false;
		public bool hidden = false;
		public DateTime lastReportedDate = DateTime.MinValue;

		/// <summary>
		/// Writer and parser date format.
		/// </summary>
		public static string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		// Class methods
		public AchievementSerializer()
		{
		}

		public AchievementSerializer(Achievement achievement)
		{
			id = achievement.id;
			percentCompleted = achievement.percentCompleted;
			completed = achievement.completed;
			hidden = achievement.hidden;
			lastReportedDate = achievement.lastReportedDate;
		}

		/// <summary>
		/// Built fresh from the current fields on each call.
		/// </summary>
		public Achievement Achievement()
		{
			return new Achievement(id, percentCompleted, completed, hidden, lastReportedDate);
		}

		public string Serialize(bool prettyPrint = true)
		{
			Log.Verbose(string.Format("AchievementSerializer.Serialize()"));
			var fields = new {
				id = id,
				percentCompleted = percentCompleted,
				completed = completed,
				hidden = hidden,
				lastReportedDate = lastReportedDate.ToString(dateTimeFormat, CultureInfo.InvariantCulture)
			};
			JsonWriter jw = new JsonWriter();
			jw.PrettyPrint = prettyPrint;
			JsonMapper.ToJson(fields, jw);

			return jw.ToString();
		}

		/// <summary>
		/// Returns false on an empty string or any failure, which is logged, not rethrown. The id
		/// must be set first; data saved for another id is refused.
		/// </summary>
		public bool Deserialize(string json)
		{
			Log.Verbose(string.Format("AchievementSerializer.Deserialize({0})", json));
			bool retval = false;
			try {
				if (!string.IsNullOrEmpty(json)) {
					JsonData jd = JsonMapper.ToObject(json);
					if (jd.Keys.Contains("id")) {
						// Thrown inside the try, so it only turns into a false return.
						if ((string)jd["id"] != this.id) {
							throw new System.InvalidOperationException("loading data for wrong achievement");
						}
					}
					else {
						throw new System.InvalidOperationException("achievement data doesn't contain an id field");
					}
					if (jd.Keys.Contains("percentCompleted")) {
						percentCompleted = ToDouble(jd["percentCompleted"]);
					}
					if (jd.Keys.Contains("completed")) {
						completed = (bool)jd["completed"];
					}
					if (jd.Keys.Contains("hidden")) {
						hidden = (bool)jd["hidden"];
					}
					if (jd.Keys.Contains("lastReportedDate")) {
						lastReportedDate = DateTime.ParseExact((string)jd["lastReportedDate"], dateTimeFormat, CultureInfo.InvariantCulture);
					}
					retval = true;
				}
			}
			catch (Exception e) {
				Log.Error(string.Format("AchievementSerializer.Deserialize() failed with {0}", e.ToString()));
			}
			return retval;
		}

		/// <summary>
		/// A whole percentage may come back from the JSON as an int or a long.
		/// </summary>
		static double ToDouble(JsonData data)
		{
			switch (data.GetJsonType()) {
				case JsonType.Int:
					return (int)data;
				case JsonType.Long:
					return (long)data;
				default:
					return (double)data;
			}
		}

		public override string ToString ()
		{
			return string.Format("AchievementSerializer: id={0}, percentCompleted={1}, completed={2}", id, percentCompleted, completed);
		}
	}
}
