/*
 * Bit flags for player stats, so several can be combined and tested at once.
 */
using System;

namespace BRIREVAN.Players.Braletix
{
	[Flags]
	public enum PlayerStats
	{
		None = 0,
		/// <summary>
		/// Each member is a distinct power of two, so CherryPi | LemonPi is 1 + 4 = 5.
		/// </summary>
		CherryPi = 1 << 0,
		BlueberryPi = 1 << 1,
		LemonPi = 1 << 2,
		TrailedBraletix = 1 << 3,
		Sacrifice = 1 << 4,
		Grab = 1 << 5,
		Jump = 1 << 6
	}
}
