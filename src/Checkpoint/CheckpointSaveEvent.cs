using BRIREVAN.Events;
using BRIREVAN.Commands;

namespace BRIREVAN.Checkpoint
{
    // A CheckpointSaveEvent instance is a message notice that a Game.Save should be made
    public class CheckpointSaveEvent : CommandEvent
	{

		/// <summary>
		/// Carries no fields of its own; the event type alone asks for a save.
		/// </summary>
		public CheckpointSaveEvent() {
        }
	}
}
