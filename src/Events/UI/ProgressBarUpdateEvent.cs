/*
 * Event holding a sender, a ProgressBarId field, and SegmentsOn out of SegmentCount; ToString
 * lists all four after the base text.
 */
using UnityEngine;
using BRIREVAN;
using BRIREVAN.UI;

namespace BRIREVAN.Events.UI
{
	public class ProgressBarUpdateEvent : Event
	{
		public MonoBehaviour Sender { get; set; }
		public ProgressBarId Id;
		public int SegmentsOn { get; set; }
		public int SegmentCount { get; set; }
		
		public override string ToString ()
		{
			return string.Format("{0}, Sender {1}, Id {2}, SegmentsOn {3}, SegmentCount {4}", base.ToString (), Sender, Id, SegmentsOn, SegmentCount);
		}
	}
}
