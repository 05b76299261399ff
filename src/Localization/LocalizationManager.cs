using BRIREVAN.Events;

namespace BRIREVAN.Localization
{
	/// <summary>
	/// Holds the current language. Changing it raises LanguageCodeChangeCommandEvent as handled,
	/// so the localized texts listening for it look themselves up again.
	/// </summary>
	public static class LocalizationManager
	{
		private static LanguageCode languageCode = LanguageCode.en;

		public static LanguageCode LanguageCode
		{
			get { return languageCode; }
			set
			{
				Log.Debug(string.Format("LocalizationManager.LanguageCode.set({0})", value));
				languageCode = value;
				EventManager.Instance.Raise(new LanguageCodeChangeCommandEvent() { Handled = true, LanguageCode = value });
			}
		}
	}
}
