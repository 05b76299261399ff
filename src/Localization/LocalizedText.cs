namespace BRIREVAN.Localization
{
	/// <summary>
	/// A text found by LocalizedTextIO.Text, in the current language or the given fallback.
	/// </summary>
	public class LocalizedText
	{
		public LocalizedText(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Text {1}", base.ToString(), Text);
		}
	}
}
