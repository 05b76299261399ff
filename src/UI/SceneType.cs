namespace BRIREVAN.UI
{
	/// <summary>
	/// Type of the scene a screen belongs to. None is zero, the default.
	/// </summary>
	public enum SceneType
	{
		None = 0
	}
}
