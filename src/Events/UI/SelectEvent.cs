/*
 * Event holding a sender, a UI Selectable, its BaseEventData and a hint string; ToString lists
 * everything except the sender after the base text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class SelectEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
        public Selectable Selectable { get; set; }
        public BaseEventData EventData { get; set; }
        public string Hint { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, EventData {1}, Selectable {2}, Hint {3}", base.ToString (), EventData, Selectable, Hint);
		}
	}
}
