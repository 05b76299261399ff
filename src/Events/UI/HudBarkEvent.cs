/*
 * Event holding one text string, which ToString adds to the base event text.
 */
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class HudBarkEvent : Event
	{
		public string BarkText { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, BarkText {1}", base.ToString (), BarkText);
		}
	}
}
