/*
 * Localization keys grouped into numeric ranges by topic, so new keys can go into a group's gap
 * without renumbering. None is 0 and is the default value.
 */
namespace BRIREVAN.Localization
{
	public enum LocalizationKey
	{
		None = 0,
		CheckboxSocialPlatformLoginGameCenter = 500,
		CheckboxSocialPlatformLoginGooglePlayGames = 501,
		Player1 = 502,
		Player2 = 503,

		HelpGuide = 504,

		LevelKindDescriptionTutorial = 600,
		LevelKindDescriptionCampaign = 601,
		LevelKindDescriptionDaily = 602,
		LevelKindDescriptionWorkshop = 603,
		LevelKindDescriptionCustom = 604,

		TipDefault = 3000,

		SwipeToContinue = 4000,
		GameOver = 4001,
		LevelUp = 4002,
		LevelUpTargetScore = 4003,
		LevelUpPerfectGame = 4004,
		PleaseWaitXSeconds = 4005,
		CommandRecorderPlaybackMode = 4006,
		AchievementHiddenTitle = 4007,
		AchievementHiddenDescription = 4008,

		LevelUpBraletix = 5000,
		LevelUpHuman = 5001,

		PoemNotDiscoveredYet = 6000,

		/// <summary>
		/// Hand names fill 10000 to 10010 in declaration order, from NoHand to RoyalFlush.
		/// </summary>
		NoHand = 10000,
		Pair = 10001,
		TwoPair = 10002,
		ThreeOfAKind = 10003,
		Straight = 10004,
		Flush = 10005,
		FullHouse = 10006,
		FourOfAKind = 10007,
		StraightFlush = 10008,
		FiveOfAKind = 10009,
		RoyalFlush = 10010
	}
}
