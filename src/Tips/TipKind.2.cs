namespace BRIREVAN.Tips
{
	/// <summary>
	/// None is zero, the unset default; values step by 100.
	/// </summary>
	public enum TipKind
	{
		None = 0,
		Tip = 100,
		Quip = 200,
		Event = 300,
		EventRepeat = 400,
		Tutorial = 500
	}
}
