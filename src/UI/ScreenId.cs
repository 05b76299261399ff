namespace BRIREVAN
{
	/// <summary>
	/// Identifies a screen or scene. A name must match the screen's name exactly, case included:
	/// Screen.OpenScreen parses it from a string, the manifest names screens by it, and scenes
	/// such as Game are loaded by it. None is zero, the default for an unset id.
	/// </summary>
	public enum ScreenId
	{
		None = 0,
		Start,
		Game,
		Playback,
		MainMenu,
		Play,
		NewGame,
		LevelSelect,
		PlayerConfig,
		LANConfig,
		LANLauncher,
		Options,
		Settings,
		Audio,
		Video,
		Controls,
		Language,
		Achievements,
		Leaderboards,
		More,
		About,
		Store,
		RefillPlays,
		Poem,
		ModalWait,
		StandbyAd
	}
}
