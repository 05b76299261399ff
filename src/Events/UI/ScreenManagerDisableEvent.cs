/*
 * Event holding a ScreenManager reference, which ToString adds to the base event text.
 */
using BRIREVAN;
using BRIREVAN.UI;

namespace BRIREVAN.Events.UI
{
	public class ScreenManagerDisableEvent : Event
	{
		public ScreenManager ScreenManager { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, ScreenManager {1}", base.ToString (), ScreenManager);
		}
	}
}
