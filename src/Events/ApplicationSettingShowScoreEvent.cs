/*
 * An event carrying a single boolean for the show-score setting, which ToString appends to the
 * base text.
 */
namespace BRIREVAN.Events
{
	public class ApplicationSettingShowScoreEvent : Event
	{
		public bool Value { get; set; }
		// Init
		public ApplicationSettingShowScoreEvent() : base() { }
		public override string ToString()
		{
			return $"{base.ToString()}, Value {Value}";
		}
	}
}
