/*
 * Event holding a sender and a hint string; ToString adds only the hint to the base text.
 */
using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class HintEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public string Hint { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, Hint {1}", base.ToString (), Hint);
		}
	}
}
