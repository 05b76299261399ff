/*
 * Event holding a Screen object, which ToString adds to the base event text.
 */
using BRIREVAN;
using BRIREVAN.UI;

namespace BRIREVAN.Events.UI
{
	public class ScreenOpenEvent : Event
	{
		public Screen Screen { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Screen {1}", base.ToString (), Screen);
		}
	}
}
