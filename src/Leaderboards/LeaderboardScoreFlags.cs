using System;

namespace BRIREVAN.Leaderboards
{
	/// <summary>
	/// Stored in LeaderboardScore.Details[1]; a score without that slot reads as None.
	/// </summary>
	[Flags]
	public enum LeaderboardScoreFlags
	{
		None = 0
	}
}
