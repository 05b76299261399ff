namespace BRIREVAN.Localization
{
	/// <summary>
	/// Languages by their ISO 639-1 code, which is also the folder of the language's texts and
	/// the language passed to share links.
	/// </summary>
	public enum LanguageCode
	{
		en = 0
	}
}
