/*
 * Drives navigation from event-bus messages. A MenuOpenEvent either starts play through Game.Play,
 * loads a whole scene, or opens a screen through ScreenManager, loading the ScreenManager scene
 * and any manifest-listed scene additively when needed. Screen and scene open events keep a stack
 * of screen ids as back history, cleared whenever homeScreen opens, and MenuBackEvent pops that
 * stack to choose the screen to return to. Scene loads and unloads are requested as command events
 * that this class also handles, re-raising each with Handled set as notice that it was carried
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.UI;
using BRIREVAN.Extensions;
using BRIREVAN.Scenes;

namespace BRIREVAN.UI
{
	public class MenuManager : EventHandler
	{
		/// <summary>
		/// Opening this screen or scene clears the back stack; None is reported as an error in
		/// OnEnable.
		/// </summary>
		public ScreenId homeScreen = ScreenId.Game;

		/// <summary>
		/// Instance
		/// </summary>
		private static MenuManager instance = null;

		/// <summary>
		/// Gets or sets the current Scene
		/// </summary>
		/// <value>The current Scene</value>
		public Scene CurrentScene { get; set; }
	    /// <summary>
	    /// Gets or sets the menu open parameters
	    /// </summary>
	    /// <value>The menu open parameters</value>
	    public Dictionary<string, string> MenuOpenParameters { get; set; }

		/// <summary>
		/// Found with FindObjectOfType on first use and then cached; while no MenuManager exists it
		/// returns null and searches again on each access.
		/// </summary>
		public static MenuManager Instance 
		{
			get 
			{
				if (instance == null)
				{
					Log.Debug(string.Format("MenuManager.Instance.get looking for object"));
					instance = (MenuManager) FindObjectOfType(typeof(MenuManager));
				}
				return instance;
			}
		}

		/// <summary>
		/// Gets or sets the application manifest
		/// </summary>
		/// <value>The application manifest</value>
		public ApplicationManifest ApplicationManifest { get; set;}

		/// <summary>
		/// Back history with the current screen on top; it holds only ids whose screen or scene is
		/// not flagged NotStackable, and never homeScreen.
		/// </summary>
		private Stack<ScreenId> ScreenIds;

		protected override void OnEnable()
		{
			Log.Debug(string.Format("MenuManager.OnEnable()"));

			if (ScreenIds == null)
			{
				ScreenIds = new Stack<ScreenId>();
			}

			if (ApplicationManifest == null)
			{
				ApplicationManifest = ApplicationManifest.Load(null);
			}

			if (CurrentScene == null)
			{
				CurrentScene = new Scene(ScreenId.None, ScreenFlags.None);
			}

			if (homeScreen == ScreenId.None)
			{
				Log.Error(string.Format("MenuManager.OnEnable() homeScreen is not assigned"));
			}

			// The stack, manifest and CurrentScene are prepared before the base class's OnEnable,
			// since the handlers use them without null checks.
			base.OnEnable();
		}

		/// <summary>
		/// Subscribes to events
		/// </summary>
		public override void SubscribeEvents()
		{
			Log.Debug(string.Format("MenuManager.SubscribeEvents()"));

			Events.AddListener<MenuOpenEvent>(OnMenuOpen);
			Events.AddListener<MenuBackEvent>(OnMenuBack);
			Events.AddListener<ScreenOpenEvent>(OnScreenOpen);
			Events.AddListener<SceneOpenEvent>(OnSceneOpen);
			Events.AddListener<LoadSceneCommandEvent>(OnLoadSceneCommand);
			Events.AddListener<UnloadSceneCommandEvent>(OnUnloadSceneCommand);
		}

		/// <summary>
		/// Unsubscribes to events
		/// </summary>
		public override void UnsubscribeEvents()
		{
			Log.Debug(string.Format("MenuManager.UnsubscribeEvents()"));

			Events.RemoveListener<MenuOpenEvent>(OnMenuOpen);
			Events.RemoveListener<MenuBackEvent>(OnMenuBack);
			Events.RemoveListener<ScreenOpenEvent>(OnScreenOpen);
			Events.RemoveListener<SceneOpenEvent>(OnSceneOpen);
			Events.RemoveListener<LoadSceneCommandEvent>(OnLoadSceneCommand);
			Events.RemoveListener<UnloadSceneCommandEvent>(OnUnloadSceneCommand);
		}

		private void OnUnloadSceneCommand(UnloadSceneCommandEvent e)
		{
			// The notice raised below carries Handled = true, so this same listener skips it
			// instead of unloading again.
			if (!e.Handled)
			{
				Log.Debug(string.Format("MenuManager.OnUnloadSceneCommand({0})", e));
				UnityEngine.SceneManagement.SceneManager.UnloadScene(e.SceneName);
				Events.Raise(new UnloadSceneCommandEvent() { Handled = true, SceneName = e.SceneName });
			}
		}

		private void OnLoadSceneCommand(LoadSceneCommandEvent e)
		{
			if (!e.Handled)
			{
				Log.Debug(string.Format("MenuManager.OnLoadSceneCommand({0})", e));

				// Any mode other than Additive loads the scene as Single, replacing the loaded
				// scenes.
				switch (e.Mode)
				{
				case LoadSceneMode.Additive:
					UnityEngine.SceneManagement.SceneManager.LoadScene(e.SceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
					break;
				default:
					UnityEngine.SceneManagement.SceneManager.LoadScene(e.SceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
					break;
				}

				Events.Raise(new LoadSceneCommandEvent() { Handled = true, SceneName = e.SceneName, Mode = e.Mode});
			}
		}

		/// <summary>
		/// The first pop drops the current screen and the second gives the one to return to; e.g. a
		/// stack of [Settings, Options] with Options on top ends empty and opens Settings. With
		/// fewer than two entries, the target stays ScreenId.Game.
		/// </summary>
		private void OnMenuBack(MenuBackEvent e)
		{
			Log.Debug(string.Format("MenuManager.OnMenuBack({0}) ScreenIds.Count {1}", e, ScreenIds.Count));

			MenuOpenEvent menuOpenEvent = new MenuOpenEvent();
			menuOpenEvent.ScreenId = ScreenId.Game;

			if (ScreenIds.Count > 0)
			{
				ScreenIds.Pop();	// discard the current screen
				Log.Debug(string.Format("MenuManager.OnMenuBack({0}) popping screen off the stack, stack count {1}", e, ScreenIds.Count));
			}

			if (ScreenIds.Count > 0)
			{
				ScreenId screenId = ScreenIds.Pop();	// return to previous screen
				menuOpenEvent.ScreenId = screenId;
				Log.Debug(string.Format("MenuManager.OnMenuBack({0}) popping screen id={1} off the stack, stack count {2}", e, screenId, ScreenIds.Count));
			}

			Events.Raise(menuOpenEvent);
		}

	    /// <summary>
	    /// The ScreenManager object is deactivated and left for one frame before it is destroyed
	    /// and the unload of its scene is requested.
	    /// </summary>
	    private IEnumerator UnloadScreenManager()
	    {
			Log.Debug(string.Format("MenuManager.UnloadScreenManager() destroying existing ScreenManager"));

	        if (ScreenManager.Instance != null)
	        {
				ScreenManager.Instance.gameObject.SetActive(false);
				yield return null;
				DestroyImmediate(ScreenManager.Instance.gameObject);
				Events.Raise(new UnloadSceneCommandEvent() { Handled = false, SceneName = "ScreenManager" });
			}
	    }

		/// <summary>
		/// Loads the ScreenManager scene first if no instance exists, waiting a frame for the load.
		/// If ScreenManager cannot open the id, the manifest names the scene that holds it; that
		/// scene is loaded additively, its screens are registered by name, and opening is tried
		/// once more. The additive parameter only decides how the ScreenManager scene itself is
		/// loaded.
		/// </summary>
		private IEnumerator OpenScreen(ScreenId screenId, bool additive = true)
		{
			Log.Debug(string.Format("MenuManager.OpenScreen({0})", screenId));

			if (ScreenManager.Instance == null)
			{
				if (additive)
				{
					Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = "ScreenManager", Mode = LoadSceneMode.Additive });
					yield return null;
				}
				else
				{
					Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = "ScreenManager", Mode = LoadSceneMode.Single });
					yield return null;
				}
			}

			// Instance is read again after the wait, so it refers to the ScreenManager from the
			// newly loaded scene.
			if (!ScreenManager.Instance.screenController.OpenScreen(screenId))
			{
				Log.Debug(string.Format("MenuManager.OpenScreen({0}) screenId not found in ScreenManager, looking in manifest", screenId));

				SceneMetadata sceneMetadata  = ApplicationManifest.FindScene(screenId);

				if (sceneMetadata != null)
				{
					string sceneName = sceneMetadata.Name;

					Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = sceneName, Mode = LoadSceneMode.Additive });
					yield return null;

					// The new scene's screens must be registered before the retry below can find
					// the id.
					ScreenManager.Instance.screenController.InitializeScreens(sceneName);

					if (!ScreenManager.Instance.screenController.OpenScreen(screenId))
					{
						Log.Error(string.Format("MenuManager.OpenScreen(screenId: {0}) ScreenId not found", screenId));
					}
				}
				else
				{
					Log.Error(string.Format("MenuManager.OpenScreen(screenId: {0}) SceneMetadata not found", screenId));
				}
			}
		}

		private void OnMenuOpen(MenuOpenEvent e)
		{
			Log.Debug(string.Format("MenuManager.OnMenuOpen({0}) ScreenIds.Count {1}", e, ScreenIds.Count));

			MenuOpenParameters = e.Parameters;

			// Game goes through LoadScene. Start from Game or Playback reloads the Start scene
			// alone, replacing the play scene; Start from anywhere else, like every other id,
			// opens as a screen in ScreenManager.
			switch (e.ScreenId)
			{
			case ScreenId.Game:
				LoadScene(e.ScreenId);
				break;
			case ScreenId.Start:
				if ((CurrentScene.ScreenId == ScreenId.Game) || (CurrentScene.ScreenId == ScreenId.Playback))
				{
					Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = "Start", Mode = LoadSceneMode.Single });
				}
				else
				{
					StartCoroutine(OpenScreen(e.ScreenId));
				}
				break;
			default:
				StartCoroutine(OpenScreen(e.ScreenId));
				break;
			}
		}

		private void OnScreenOpen(ScreenOpenEvent e)
		{
			Log.Debug(string.Format("MenuManager.OnScreenOpen({0}) stack count {1}", e, ScreenIds.Count));

			if (e.Screen.id == homeScreen)
			{
				Log.Debug(string.Format("MenuManager.OnScreenOpen() homeScreen opened, clearing stack"));
				ScreenIds.Clear();
			}
			else
			{
				// Screens flagged NotStackable are opened without being recorded in the history.
				if (!e.Screen.Flags.HasFlag(ScreenFlags.NotStackable))
				{
					ScreenIds.Push(e.Screen.id);
					Log.Debug(string.Format("MenuManager.OnScreenOpen() pushed e.Screen.id={0} on to the stack, stack count {1}", e.Screen.id, ScreenIds.Count));
				}
			}
		}

		private void OnSceneOpen(SceneOpenEvent e)
		{
			Log.Debug(string.Format("MenuManager.OnSceneOpen({0}) stack count {1}", e, ScreenIds.Count));

			// A scene without a ScreenId is rejected before CurrentScene is changed.
			if (e.Scene.ScreenId == ScreenId.None)
			{
				Log.Error(string.Format("MenuManager.OnSceneOpen({0}) scene is missing its ScreenId", e));
				return;
			}

			// Returning home clears the history and tears down ScreenManager, a Playback scene
			// opens its Playback screen, and other scenes are pushed unless flagged NotStackable.
			// Neither home nor Playback scenes are pushed.
			if (e.Scene.ScreenId == homeScreen)
			{
				Log.Debug(string.Format("MenuManager.OnSceneOpen() homeScreen opened, clearing stack, unloading screenmanager"));
				ScreenIds.Clear();
				StartCoroutine(UnloadScreenManager());
			}
			else if (e.Scene.ScreenId == ScreenId.Playback)
			{
				StartCoroutine(OpenScreen(ScreenId.Playback));
			}
			else if (!e.Scene.Flags.HasFlag(ScreenFlags.NotStackable))
			{
				ScreenIds.Push(e.Scene.ScreenId);
				Log.Debug(string.Format("MenuManager.OnSceneOpen() pushed e.Scene.ScreenId={0} on to the stack, stack count {1}", e.Scene.ScreenId, ScreenIds.Count));
			}

			CurrentScene = e.Scene;
			Log.Debug(string.Format("MenuManager.OnSceneOpen({0}) CurrentScene {1}, stack count {2}", e, CurrentScene, ScreenIds.Count));
		}

		private void LoadScene(ScreenId screenId)
		{
			Log.Debug(string.Format("MenuManager.LoadScene({0}) CurrentScene={1}", screenId, CurrentScene));

			// A request for the scene that is already current only re-raises SceneOpenEvent with
			// it, so listeners catch up without a reload.
			if (CurrentScene.ScreenId != screenId)
			{
				if ((screenId == ScreenId.Game) || (screenId == ScreenId.Playback))
				{
					Log.Debug(string.Format("MenuManager.LoadScene() calling Game.Play()"));
					// This changes the shared CurrentScene object in place before play starts,
					// without waiting for a SceneOpenEvent.
					CurrentScene.ScreenId = screenId;
					Game.Play();
				}
				else
				{
					Log.Debug(string.Format("MenuManager.LoadScene() calling Application.LoadLevel({0})", screenId.ToString()));
					// Other ids load a scene named after the enum value, replacing the loaded
					// scenes.
					Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = screenId.ToString(), Mode = LoadSceneMode.Single });
				}
			}
			else
			{
				Events.Raise(new SceneOpenEvent() { Scene = CurrentScene });
			}
		}
	}
}
