/*
 * Event holding a sender, Unity pointer event data and a hint string; ToString lists all three
 * after the base event text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class PointerEnterEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public PointerEventData PointerEventData { get; set; }
		public string Hint { get; set; }
		
		public override string ToString ()
		{
			return string.Format ("{0}, Sender {1}, PointerEventData {2}, Hint {3}", base.ToString (), Sender, PointerEventData, Hint);
		}
	}
}
