namespace BRIREVAN.Leaderboards
{
	/// <summary>
	/// Standard is zero, so a handler without a group is a standard board. A Perfect board's id is
	/// the standard id with "_Perfect" appended.
	/// </summary>
	public enum LeaderboardGroup
	{
		Standard = 0,
		Perfect = 1
	}
}
