/*
 * Event holding a Unity ScreenOrientation value, which ToString adds to the base event text.
 */
using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class ScreenRotateEvent : Event
	{
        public ScreenOrientation ScreenOrientation { get; set; }
		
		public override string ToString ()
		{
            return string.Format ("{0}, ScreenOrientation {1}", base.ToString (), ScreenOrientation);
		}
	}
}
