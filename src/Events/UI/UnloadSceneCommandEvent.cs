using BRIREVAN.Commands;

namespace BRIREVAN.Events.UI
{
	/// <summary>
	/// Asks for the scene SceneName to be unloaded. The same event comes back with Handled set once
	/// the unload has been started.
	/// </summary>
	public class UnloadSceneCommandEvent : CommandEvent
	{
		public string SceneName { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0}, SceneName {1}", base.ToString (), SceneName);
		}
	}
}
