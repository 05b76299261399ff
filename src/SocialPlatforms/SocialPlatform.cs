namespace BRIREVAN
{
	/// <summary>
	/// The social platform behind Social.Active, as AchievementManager reports it. None is zero, so
	/// nothing is active until a platform is activated.
	/// </summary>
	public enum SocialPlatform
	{
		None = 0,
		Local,
		GameCenter,
		GooglePlayGames,
		Steamworks
	}
}
