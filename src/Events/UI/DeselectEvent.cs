/*
 * Event holding a sender, a UI Selectable and its BaseEventData; ToString adds the event data and
 * the selectable, but not the sender.
 */
using BRIREVAN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRIREVAN.Events.UI
{
	public class DeselectEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public Selectable Selectable { get; set; }
		public BaseEventData EventData { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, EventData {1}, Selectable {2}", base.ToString (), EventData, Selectable);
		}
	}
}
