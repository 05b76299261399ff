// Stand-in for UnityEngine.Social and the default local platform (Unity engine, not served by any registry): Social hands every call to Social.Active.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		/// <summary>
		/// The platform every call goes to; until one is set it is the in-memory Local platform.
		/// </summary>
		public static ISocialPlatform Active
		{
			get { return active ?? (active = new Local()); }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's default platform: one local user, achievements kept in memory for the session
	/// (scores are taken but not kept: nothing here reads them back). Everything but Authenticate
	/// fails until the user is authenticated.
	/// </summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();
		readonly List<Achievement> achievements = new List<Achievement>();

		public ILocalUser localUser { get { return user; } }

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			var localUser = (LocalUser)user;
			localUser.SetAuthenticated(true);
			localUser.SetUserName(Environment.UserName);
			localUser.SetUserID("1000");
			callback?.Invoke(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!user.authenticated)
			{
				callback?.Invoke(false);
				return;
			}
			var achievement = achievements.Find(a => a.id == achievementID);
			if (achievement == null)
			{
				achievement = new Achievement(achievementID, 0, false, false, DateTime.Now);
				achievements.Add(achievement);
			}
			if (progress > achievement.percentCompleted)
			{
				achievement.percentCompleted = progress;
				achievement.SetCompleted(progress >= 100.0);
				achievement.SetLastReportedDate(DateTime.Now);
			}
			callback?.Invoke(true);
		}

		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(user.authenticated ? achievements.ToArray() : new Achievement[0]); }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback?.Invoke(user.authenticated);
		}

		/// <summary>
		/// There is no platform UI here.
		/// </summary>
		public void ShowAchievementsUI() { }

		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>
	/// Game Center exists only on Apple devices; here it is never the active platform.
	/// </summary>
	public class GameCenterPlatform : Local
	{
	}
}
