/*
 * Event holding a sender, a target, an index and a crumb count; ToString adds only the index and
 * count to the base text.
 */
using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Events.UI
{
	public class BreadcrumbHighlightEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public MonoBehaviour Target { get; set; }
		public int Index { get; set; }
		public int CrumbCount { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, Index {1}, CrumbCount {2}", base.ToString (), Index, CrumbCount);
		}
	}
}
