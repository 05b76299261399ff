/*
 * An event that adds no data or behavior of its own to Event.
 */
namespace BRIREVAN.Events
{
	public class ApplicationStatusEvent : Event
	{
		// Init
		public ApplicationStatusEvent() : base() { }
	}
}
