using System;

namespace BRIREVAN.Analytics {
	/// <summary>
	/// Conditions that block event hits; None lets every hit through. CommandPlayer is set while
	/// the command player or the autoplayer drives the game.
	/// </summary>
	[Flags]
	public enum AnalyticsControlFlags {
		None = 0,
		CommandPlayer = 1 << 0
	}
}
