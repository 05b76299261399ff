/*
 * A command event carrying a path and a filename for a screen capture, both appended to the base
 * ToString output.
 */
namespace BRIREVAN.Commands
{
	public class ScreenCaptureCommandEvent : CommandEvent
	{
		public string Path { get; set; }
		public string Filename { get; set; }
		// Init
		public ScreenCaptureCommandEvent() : base() { }

		public override string ToString()
		{
			return $"{base.ToString()}, Path {Path}, Filename {Filename}";
		}
	}
}
