namespace BRIREVAN.Analytics {
	/// <summary>
	/// Event hit categories; the name is sent to the analytics provider as the event category.
	/// </summary>
	public enum AnalyticsCategory {
		Achievement,
		NewLevel,
		LevelUp,
		GameOver
	}
}
