/*
 * A command event carrying a content identifier string, which ToString appends after the base
 * text.
 */
namespace BRIREVAN.Commands
{
	public class GamePlayCommandEvent : CommandEvent
	{
		public string ContentId { get; set; }
		// Init
		public GamePlayCommandEvent() : base() { }

		public override string ToString()
		{
			return $"{base.ToString()}, ContentId {ContentId}";
		}
	}
}
