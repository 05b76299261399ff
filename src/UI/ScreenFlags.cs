using System;

namespace BRIREVAN.UI
{
	/// <summary>
	/// Screen and scene behaviour flags, combined as a bitmask.
	/// </summary>
	[Flags]
	public enum ScreenFlags
	{
		None = 0,

		/// <summary>
		/// Never pushed on the back-navigation stack, so Back passes over it.
		/// </summary>
		NotStackable = 1,

		/// <summary>
		/// The theme background is hidden while the screen is open.
		/// </summary>
		NoBackground = 2
	}
}
