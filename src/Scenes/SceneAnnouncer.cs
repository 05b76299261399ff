using BRIREVAN.Events.UI;
using BRIREVAN.UI;

namespace BRIREVAN.Scenes
{
	/// <summary>
	/// Announces its scene once the scene has started: raises SceneOpenEvent with the scene's
	/// ScreenId and flags, then, when openScreen is set, asks for that screen with MenuOpenEvent.
	/// The Start scene opens the Start screen this way, at launch and on every return to it.
	/// </summary>
	public class SceneAnnouncer : BehaviourBase
	{
		public ScreenId screenId;

		[BitMask(typeof(ScreenFlags))]
		public ScreenFlags flags;

		/// <summary>
		/// The screen opened after the announcement; None opens nothing.
		/// </summary>
		public ScreenId openScreen;

		/// <summary>
		/// Start rather than Awake, so every object of the scene, MenuManager included, is awake
		/// and listening first.
		/// </summary>
		private void Start()
		{
			Log.Debug(string.Format("SceneAnnouncer.Start() screenId={0}, flags={1}, openScreen={2}", screenId, flags, openScreen));

			// A game scene opened to play back a recording is the Playback scene to MenuManager.
			ScreenId id = screenId == ScreenId.Game && GameManager.Mode == ApplicationMode.Playback ? ScreenId.Playback : screenId;
			Events.Raise(new SceneOpenEvent() { Scene = new Scene(id, flags) });

			if (openScreen != ScreenId.None)
			{
				Events.Raise(new MenuOpenEvent() { ScreenId = openScreen });
			}
		}
	}
}
