/*
 * Starts Steamworks.NET from a scene component, pumps its callbacks and publishes Steam happenings
 * as events; it also defines the event types and Steam leaderboard and score types. Awake runs
 * version checks, may quit so Steam relaunches the game, then calls SteamAPI.Init and raises
 * SteamManagerInitializedEvent on success. OnEnable, which Unity runs after Awake, installs the
 * warning hook and the overlay callback. Update runs SteamAPI.RunCallbacks each frame so these
 * callbacks fire, and OnDestroy shuts the API down. A static flag makes a second successful start
 * in the same process throw.
 */
using System.Text;
using BRIREVAN.Events;
using Steamworks;
using UnityEngine;

namespace BRIREVAN.Steamworks {

	#region Events
	public class SteamAchievementStoredEvent: BRIREVAN.Events.Event {
		public UserAchievementStored_t Callback { get; set; }

		public override string ToString() {
			return string.Format("{0}, Callback.m_eResult {1}", base.ToString(), Callback.m_rgchAchievementName);
		}
	}

	public class SteamManagerInitializedEvent: BRIREVAN.Events.Event { }

	public class SteamOverlayEvent: BRIREVAN.Events.Event {
		public bool Active { get; set; }

		public override string ToString() {
			return string.Format("{0}, Active {1}", base.ToString(), Active);
		}
	}

	public class SteamStatsReceivedEvent: BRIREVAN.Events.Event {
		public UserStatsReceived_t Callback { get; set; }

		public override string ToString() {
			return string.Format("{0}, Callback.m_eResult {1}", base.ToString(), Callback.m_eResult);
		}
	}

	public class SteamStatsStoredEvent: BRIREVAN.Events.Event {
		public UserStatsStored_t Callback { get; set; }

		public override string ToString() {
			return string.Format("{0}, Callback.m_eResult {1}", base.ToString(), Callback.m_eResult);
		}
	}
	#endregion // Events

	#region Leaderboard
	/// <summary>
	/// Steam platform specific <see cref="LeaderboardSerializer"/> supporting func ticks.
	/// </summary>
	public class SteamLeaderboard: BRIREVAN.SocialPlatforms.LeaderboardSerializer {
		//
		// Summary:
		//		[Steamworks.NET]
		//		Leaderboard handle.
		//
		public SteamLeaderboard_t steamLeaderboard;

		/// <summary>
		/// Leaderboard score descriptor
		/// </summary>
		public BRIREVAN.Leaderboards.LeaderboardState State { get; set; }

		public override string ToString() {
			return string.Format("{0}, State {1}", base.ToString(), State);
		}
	}
	#endregion // Leaderboard

	#region Score
	/// <summary>
	/// Steam platform specific <see cref="LeaderboardScore"/> supporting func ticks.
	/// </summary>
	public class SteamLeaderboardScore: BRIREVAN.Leaderboards.LeaderboardScore {

		public SteamLeaderboardScore(BRIREVAN.SocialPlatforms.LeaderboardSerializer leaderboard): base(leaderboard) { }

		public SteamLeaderboardScore(string json): base(json) { }

		public SteamLeaderboardScore(UnityEngine.SocialPlatforms.Impl.Score score) : base(score) { }

		/// <summary>
		/// A score whose Version exceeds version reports no recording. Otherwise it has one when
		/// HandleUGC differs from HandleUGCInvalid.
		/// </summary>
		protected override bool GetHasRecording() {
			if (Version > version) {
				Log.Debug($"{nameof(SteamLeaderboardScore)}.{nameof(GetHasRecording)}() Version {Version} > version {version}, returning false");
				return false;
			}
			return HandleUGC != HandleUGCInvalid;
		}
	}
	#endregion // Score

	[DisallowMultipleComponent]
	public class SteamManager: EventHandler {
		#region Singleton
		static SteamManager instance = null;
		#endregion

		#region Steamworks

		private bool initialized;
		/// <summary>
		/// Static, so it outlives any single SteamManager. It is set only after SteamAPI.Init
		/// succeeds, so a failed Init does not block a later Awake.
		/// </summary>
		private static bool everInitialized;
		private SteamAPIWarningMessageHook_t steamAPIWarningMessageHook;
		protected Callback<GameOverlayActivated_t> gameOverlayActivatedCallback;

		#endregion // Steamworks

		#region Properties

		public static SteamManager Instance {
			get {
				if (instance == null) {
					Log.Debug($"{nameof(SteamManager)}.{nameof(Instance)}.get looking for object");
					instance = FindObjectOfType(typeof(SteamManager)) as SteamManager;
				}

				return instance;
			}
		}

		public static bool Initialized {
			// False when no SteamManager is in the scene or SteamAPI.Init failed.
			get { return (Instance != null) ? Instance.initialized: false; }
		}

		/// <summary>
		/// The user is connected to their Steam account.
		/// 	</summary>
		public static bool Online {
			// Also asks Steam whether the user is logged on, on top of the checks in Initialized.
			get { return (Instance != null && Instance.initialized && SteamUser.BLoggedOn()); }
		}

		#endregion // Properties

		#region Steamworks

		private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
			Log.Warning(pchDebugText);
		}

		#endregion // Steamworks

		#region Monobehaviour

		private void Awake() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(Awake)}()");
			// Throws so a second SteamManager cannot call SteamAPI.Init again in the same process.
			if (everInitialized) {                
				Log.Error($"{nameof(SteamManager)}.{nameof(Awake)}() {nameof(everInitialized)} true");
				throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
			}

			Log.Debug($"{nameof(SteamManager)}.{nameof(Awake)}() {nameof(Packsize)}.{nameof(Packsize.Test)}()");
			// This check and DllCheck only log errors; Awake continues either way.
			if (!Packsize.Test()) {
				Log.Error("SteamManager.Awake() [Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
			}

			Log.Debug($"{nameof(SteamManager)}.{nameof(Awake)}() {nameof(DllCheck)}.{nameof(DllCheck.Test)}()");
			if (!DllCheck.Test()) {
				Log.Error("SteamManager.Awake() [Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
			}

			try {
				// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
				// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

				Log.Debug($"{nameof(SteamManager)}.{nameof(Awake)}() {nameof(SteamAPI)}.{nameof(SteamAPI.RestartAppIfNecessary)}(AppId_t.Invalid)");
				if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid)) {
					Application.Quit();
					return;
				}
			} catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
				Log.Error("SteamManager.Awake() [Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

				Application.Quit();
				return;
			}

			Log.Debug($"{nameof(SteamManager)}.{nameof(Awake)}() {nameof(SteamAPI)}.{nameof(SteamAPI.Init)}()");
			// On failure initialized stays false, so Initialize, Update and OnDestroy make no
			// further Steam calls.
			initialized = SteamAPI.Init();
			if (!initialized) {
				Log.Error("SteamManager.Awake() [Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

				return;
			}

			everInitialized = true;
			Events.Raise(new SteamManagerInitializedEvent());
		}

		protected override void OnEnable() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(OnEnable)}()");
			base.OnEnable();
			Initialize();
		}

		protected override void OnDisable() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(OnDisable)}()");
			base.OnDisable();
		}

		#endregion // monobehaviour

		#region Events

		public override void SubscribeEvents() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(SubscribeEvents)}()");
		}

		public override void UnsubscribeEvents() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(UnsubscribeEvents)}()");
		}

		#endregion // Events

		#region Methods

		private void Initialize() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(Initialize)}()");

			if (!initialized) {
				return;
			}

			// The delegate is kept in a field so it stays referenced while native code holds it;
			// the null test stops it being installed again on later enables.
			if (steamAPIWarningMessageHook == null) {
				// Set up our callback to receive warning messages from Steam.
				// You must launch with "-debug_steamapi" in the launch args to receive warnings.
				steamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
				SteamClient.SetWarningMessageHook(steamAPIWarningMessageHook);
			}

			// Created on every enable, replacing the previous callback held in the field.
			gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		}

		private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
			Log.Debug($"{nameof(SteamManager)}.{nameof(OnGameOverlayActivated)}() pCallback.m_bActive {pCallback.m_bActive}");
			// Steam reports m_bActive as a byte, so any nonzero value means the overlay is open.
			Events.Raise(new SteamOverlayEvent { Active = (pCallback.m_bActive != 0) });
		}
		#endregion // Methods

		#region Update

		/// <summary>
		/// Skips the pump when Init failed; while it runs, the overlay callback is delivered from
		/// this per-frame call.
		/// </summary>
		private void Update() {
			if (!initialized) {
				return;
			}

			// Run Steam client callbacks
			SteamAPI.RunCallbacks();
		}

		private void OnDestroy() {
			Log.Debug($"{nameof(SteamManager)}.{nameof(OnDestroy)}()");
			// Only the object cached in instance clears the cache and shuts Steam down; any other
			// SteamManager being destroyed returns here.
			if (instance != this) {
				return;
			}

			// Clearing the cache makes the next Instance get search the scene again.
			instance = null;

			if (!initialized) {
				return;
			}

			SteamAPI.Shutdown();
		}

		#endregion // Update
	}
}
