namespace BRIREVAN.Leaderboards
{
	/// <summary>
	/// Lookup state of a platform leaderboard: Unloaded until its lookup starts, Loading while the
	/// lookup runs, Ready once the platform handle is known.
	/// </summary>
	public enum LeaderboardState
	{
		Unloaded = 0,
		Loading = 1,
		Ready = 2
	}
}
