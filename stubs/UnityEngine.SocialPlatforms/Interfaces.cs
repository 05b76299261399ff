// Stand-in for UnityEngine.SocialPlatforms' interfaces (Unity engine, not served by any registry): the shape BRIREVAN's LocalSocialPlatform implements.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>The calls Social hands on to the active platform.</summary>
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
	}

	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
	}

	public interface IAchievementDescription
	{
	}

	public interface IScore
	{
	}

	public interface ILeaderboard
	{
		bool loading { get; }
	}
}
