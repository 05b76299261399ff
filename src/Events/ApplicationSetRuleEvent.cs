/*
 * An event carrying one GameRules value and whether that rule is on.
 */
namespace BRIREVAN.Events
{
	public class ApplicationSetRuleEvent : Event
	{
		public GameRules Rule { get; set; }
		public bool IsOn { get; set; }
		// Init
		public ApplicationSetRuleEvent() : base() { }

	}
}
