using System;

namespace BRIREVAN.Clocks
{
	/// <summary>
	/// The source of the current date and time, so that date-seeded content can be tested with
	/// another clock.
	/// </summary>
	public interface ISystemClock
	{
		DateTime Now { get; }
		DateTime Today { get; }
	}
}
