/*
 * Event holding an integer screen width and height, both added to the base text by ToString.
 */
namespace BRIREVAN.Events.UI
{
	public class ScreenResizeEvent : Event
	{
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
		
		public override string ToString ()
		{
            return string.Format ("{0}, ScreenWidth {1}, ScreenHeight {2}", base.ToString (), ScreenWidth, ScreenHeight);
		}
	}
}
