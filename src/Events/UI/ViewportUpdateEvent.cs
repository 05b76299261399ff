/*
 * Event holding a RectTransform and a name; ToString adds the name, then the transform, to the
 * base text.
 */
using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class ViewportUpdateEvent : Event
	{
		public RectTransform RectTransform { get; set; }
		public string Name { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Name {1}, RectTransform {2}", base.ToString (), Name, RectTransform);
		}
	}
}
