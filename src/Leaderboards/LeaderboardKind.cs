namespace BRIREVAN.Leaderboards
{
	/// <summary>
	/// Which scores a leaderboard shows. The values follow the view's type selector index, and
	/// Local is zero, so an unset kind reads as Local.
	/// </summary>
	public enum LeaderboardKind
	{
		Local = 0,
		Global = 1,
		GlobalMe = 2,
		Friends = 3
	}
}
