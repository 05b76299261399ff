/*
 * Command event holding a ScreenId and a string-to-string parameter dictionary; ToString reports
 * the ScreenId but not the parameters.
 */
using System.Collections.Generic;
using BRIREVAN;
using BRIREVAN.Commands;

namespace BRIREVAN.Events.UI
{
	public class MenuOpenEvent : CommandEvent
	{
		public ScreenId ScreenId { get; set; }
		public Dictionary<string,string> Parameters;

		public override string ToString ()
		{
			return string.Format ("{0}, ScreenId {1}", base.ToString (), ScreenId);
		}
	}
}
