namespace BRIREVAN
{
	/// <summary>
	/// How hard a level is meant to be. Learning levels run the tutorial hints. Saved by name and
	/// left out of the level metadata when None.
	/// </summary>
	public enum LevelDifficulty
	{
		None,
		Learning
	}
}
