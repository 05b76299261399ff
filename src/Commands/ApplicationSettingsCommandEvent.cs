/*
 * A command event whose payload is a whole ApplicationSettings object.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Commands
{
	public class ApplicationSettingsCommandEvent : CommandEvent
	{
		public ApplicationSettings ApplicationSettings { get; set; }
		public ApplicationSettingsCommandEvent() : base() { }
	}
}
