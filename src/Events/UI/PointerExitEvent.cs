/*
 * Event holding a sender and Unity pointer event data; ToString adds only the pointer data to the
 * base text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class PointerExitEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public PointerEventData PointerEventData { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, PointerEventData {1}", base.ToString (), PointerEventData);
		}
	}
}
