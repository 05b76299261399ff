/*
 * Event holding a sender and a file name; only the file name appears in ToString after the base
 * text.
 */
using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class ScreenCaptureBeforeEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public string Filename { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Filename {1}", base.ToString (), Filename);
		}
	}
}
