/*
 * Command event holding one Show flag, which ToString adds to the base text.
 */
using BRIREVAN.Commands;

namespace BRIREVAN.Events.UI
{
	public class ScreenSpinnerCommandEvent : CommandEvent
	{
		public bool Show { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Show {1}", base.ToString (), Show);
		}
	}
}
