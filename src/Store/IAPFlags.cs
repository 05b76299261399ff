/*
 * Purchase flags, so several purchases can be held in one value.
 */
using System;

namespace BRIREVAN.Store
{
	[Flags]
	public enum IAPFlags
	{
		None = 0,
		/// <summary>
		/// NoAds is 1 and GamePack1 is 2, so a value holding both is 3.
		/// </summary>
		NoAds = 1 << 0,
		GamePack1 = 1 << 1,
	}
}
