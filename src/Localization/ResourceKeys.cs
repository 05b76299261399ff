namespace BRIREVAN.Localization
{
	/// <summary>
	/// Suffixes of the keys of an achievement's texts, for example "&lt;id&gt;.title". The
	/// members are lower case because their names are the key text.
	/// </summary>
	public enum ResourceKeys
	{
		title,
		unachieved,
		achieved
	}
}
