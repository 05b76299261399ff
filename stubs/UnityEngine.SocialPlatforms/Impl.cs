// Stand-in for UnityEngine.SocialPlatforms.Impl (Unity engine, not served by any registry): plain data holders with their Set* mutators.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile : IUserProfile
	{
		public string id { get; private set; } = "0";
		public string userName { get; private set; } = "Uninitialized";

		public void SetUserID(string id) { this.id = id; }

		public void SetUserName(string name) { userName = name; }

		public override string ToString() { return id + " - " + userName; }
	}

	public class LocalUser : UserProfile, ILocalUser
	{
		public bool authenticated { get; private set; }
		public bool underage { get; private set; }
		public IUserProfile[] friends { get; private set; } = new IUserProfile[0];

		/// <summary>
		/// Authenticates through the active platform, as Social.localUser does.
		/// </summary>
		public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }

		public void SetAuthenticated(bool value) { authenticated = value; }

		public void SetUnderage(bool value) { underage = value; }

		public void SetFriends(IUserProfile[] friends) { this.friends = friends; }
	}

	/// <summary>
	/// Unity's Achievement also has ReportProgress, which hands the progress to the active
	/// platform; this stub has no such method.
	/// </summary>
	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get; private set; }
		public bool hidden { get; private set; }
		public DateTime lastReportedDate { get; private set; }

		public Achievement() : this("unknown", 0.0, false, false, DateTime.MinValue) { }

		public Achievement(string id, double percentCompleted, bool completed, bool hidden, DateTime lastReportedDate)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
			this.completed = completed;
			this.hidden = hidden;
			this.lastReportedDate = lastReportedDate;
		}

		public void SetCompleted(bool value) { completed = value; }

		public void SetHidden(bool value) { hidden = value; }

		public void SetLastReportedDate(DateTime date) { lastReportedDate = date; }

		public override string ToString() { return id + " - " + percentCompleted + " - " + completed + " - " + hidden + " - " + lastReportedDate; }
	}

	public class AchievementDescription : IAchievementDescription
	{
		public string id { get; set; }
		public string title { get; private set; }
		public Texture2D image { get; private set; }
		public string achievedDescription { get; private set; }
		public string unachievedDescription { get; private set; }
		public bool hidden { get; private set; }
		public int points { get; private set; }

		public AchievementDescription(string id, string title, Texture2D image, string achievedDescription, string unachievedDescription, bool hidden, int points)
		{
			this.id = id;
			this.title = title;
			this.image = image;
			this.achievedDescription = achievedDescription;
			this.unachievedDescription = unachievedDescription;
			this.hidden = hidden;
			this.points = points;
		}

		public override string ToString() { return id + " - " + title; }
	}

	/// <summary>
	/// Unity's Score also has ReportScore, which hands the score to the active platform; this stub
	/// has no such method.
	/// </summary>
	public class Score : IScore
	{
		public string leaderboardID { get; set; }
		public long value { get; set; }
		public string userID { get; private set; }
		public DateTime date { get; private set; }
		public string formattedValue { get; private set; }
		public int rank { get; private set; }

		public Score(string leaderboardID, long value, string userID, DateTime date, string formattedValue, int rank)
		{
			this.leaderboardID = leaderboardID;
			this.value = value;
			this.userID = userID;
			this.date = date;
			this.formattedValue = formattedValue;
			this.rank = rank;
		}

		public override string ToString() { return "Rank: '" + rank + "' Value: '" + value + "' Category: '" + leaderboardID + "' PlayerID: '" + userID + "' Date: '" + date; }
	}

	/// <summary>
	/// Nothing here loads in the background, so a board is never loading.
	/// </summary>
	public class Leaderboard : ILeaderboard
	{
		public string id { get; set; } = "Invalid";
		public string title { get; private set; } = "Invalid";
		public IScore[] scores { get; private set; } = new IScore[0];
		public bool loading { get; private set; }

		public void SetTitle(string title) { this.title = title; }

		public void SetScores(IScore[] scores) { this.scores = scores; }

		public override string ToString() { return "ID: '" + id + "' Title: '" + title + "' Scores: " + scores.Length; }
	}
}
