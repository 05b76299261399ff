/*
 * Implements ISystemClock by forwarding Now and Today to the local-time System.DateTime
 * properties.
 */
using UnityEngine;
using System;

namespace BRIREVAN.Clocks
{
	public class SystemClock : ISystemClock
	{

		#region ISystemClock implementation

		public DateTime Now {
			get {
				return System.DateTime.Now;
			}
		}

		public DateTime Today {
			get {
				return System.DateTime.Today;
			}
		}

		#endregion

		public SystemClock ()
		{

		}

	}
}
