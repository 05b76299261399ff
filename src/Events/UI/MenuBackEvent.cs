/*
 * Event holding a ScreenId, which ToString adds to the base event text.
 */
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class MenuBackEvent : Event
	{
		public ScreenId ScreenId { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, ScreenId {1}", base.ToString (), ScreenId);
		}
	}
}
