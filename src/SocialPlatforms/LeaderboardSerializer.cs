/*
 * Holds one leaderboard's id, title and scores, and converts them between Unity's Leaderboard,
 * LitJson text and this object. Every constructor calls Initialize first, so scores is an empty
 * list before anything is added. Deserialize appends to that list rather than replacing it.
 * Serialize writes only the id, the title and each score's own JSON; kind and caption are left
 * out.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SocialPlatforms.Impl;

using BRIREVAN.Leaderboards;

namespace BRIREVAN.SocialPlatforms {

	[Serializable]
	public class LeaderboardSerializer
	{
		public string id = string.Empty;
		public string title = string.Empty;
		public string caption = string.Empty;
		public LeaderboardKind kind;

		public List<ILeaderboardScore> scores;

		public LeaderboardSerializer()
		{
			Initialize();
		}
		public LeaderboardSerializer(string json)
		{
			Initialize();
			Deserialize(json);
		}

		public LeaderboardSerializer(Leaderboard leaderboard)
		{
			Initialize();
			id = leaderboard.id;
			title = leaderboard.title;
			// Each Unity score is wrapped in a LeaderboardScore; the leaderboard's kind is not
			// copied.
			foreach (Score s in leaderboard.scores) {
				scores.Add (new LeaderboardScore(s));
			}
		}

		public Leaderboard Leaderboard() {
			Leaderboard l = new Leaderboard();
			l.id = id;
			l.SetTitle (title);
			Score[] s = new Score[scores.Count];
			for (int i=0; i < scores.Count; ++i) {
				s[i] = scores[i].Score();
			}
			l.SetScores (s);
			return l;
		}

		public virtual void Initialize() {
			scores = new List<ILeaderboardScore>();
		}

		public string Serialize(bool prettyPrint = true) {
			Log.Debug(string.Format("LeaderboardSerializer.Serialize()"));
			JsonData[] jsonScores = new JsonData[scores.Count];
			for (int i=0; i < scores.Count; ++i) {
				string json = scores[i].Serialize(false);
				// Each score serializes itself without pretty printing and is parsed back to
				// JsonData, so it nests as a JSON object rather than as a quoted string.
				jsonScores[i] = JsonMapper.ToObject(json);
			}
			var fields = new { id = id, title = title, scores = jsonScores };
			JsonWriter jw = new JsonWriter();
			jw.PrettyPrint = prettyPrint;
			JsonMapper.ToJson(fields, jw);

			return jw.ToString();
		}

		public bool Deserialize(string json) {
			Log.Verbose(string.Format("LeaderboardSerializer.Deserialize({0})", json));
			bool retval = false;
			try {
				// An empty string skips all parsing and returns false without logging an error.
				if (json != String.Empty) {
					JsonData jd = JsonMapper.ToObject(json);
					if (jd.Keys.Contains("id")) {
						var jsonId = (string)jd["id"];
						// An unset id takes the one from the JSON. A set id must match it, so
						// loading leaderboard B's data into serializer A throws.
						if (string.IsNullOrEmpty(this.id)) {
							this.id = jsonId;
						}
						if (jsonId != this.id) {
							throw new System.InvalidOperationException("loading data for wrong leaderboard");
						}
					}
					else {
						throw new System.InvalidOperationException("leaderboard data doesn't contain an id field");
					}
					if (jd.Keys.Contains("scores")) {
						JsonData jscores = jd["scores"];
						for (int i=0; i < jscores.Count; ++i) {
							JsonData jscore = jscores[i];
							json = jscore.ToJson();
							scores.Add(new LeaderboardScore(json));
						}
					}
					retval = true;
				}
			}
			catch (Exception e) {
				// Any failure ends here and returns false, including a missing id, a wrong id or a
				// bad score. Scores added before a bad score stay in the list.
				Log.Error(string.Format("LeaderboardSerializer.Deserialize() failed with {0}", e.ToString()));
			}
			return retval;
		}
		
		public override string ToString ()
		{
			return string.Format("{0}, id {1}, title {2}, kind {3}, scores.Count {4}", base.ToString (), id, title, kind, scores.Count);
		}
	}
}
