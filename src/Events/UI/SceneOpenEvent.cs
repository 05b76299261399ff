/*
 * Event holding a Scene object, which ToString adds to the base event text.
 */
using BRIREVAN;
using BRIREVAN.UI;

namespace BRIREVAN.Events.UI
{
	public class SceneOpenEvent : Event
	{
		public Scene Scene { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Scene {1}", base.ToString (), Scene);
		}
	}
}
