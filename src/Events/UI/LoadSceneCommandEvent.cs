using BRIREVAN.Commands;
using BRIREVAN.Scenes;

namespace BRIREVAN.Events.UI
{
	/// <summary>
	/// Asks for the scene SceneName to be loaded, replacing the open scenes unless Mode is
	/// Additive. The same event comes back with Handled set once the load has been started.
	/// </summary>
	public class LoadSceneCommandEvent : CommandEvent
	{
		public string SceneName { get; set; }
		public LoadSceneMode Mode { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, SceneName {1}, Mode {2}", base.ToString (), SceneName, Mode);
		}
	}
}
