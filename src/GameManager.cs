/*
 * Holds the running game for the application: the current campaign, its game state, the active
 * board controller and the controller's serialized data, and keeps them in step with saved
 * settings, cloud sync and UI events. On start it reads the stored game JSON, rebuilds the
 * campaign from it, looks up campaign metadata and marks the game as started. Menu requests run
 * from SelectNewGame through SelectCampaign and SelectLevel into NewCampaign, which resets
 * progress and calls Play to raise a handled play command and load the campaign scene. Every State
 * assignment raises a GameStateEvent. Replacing Campaign disposes the previous one. Save writes
 * the Writer output to settings and raises a checkpoint event.
 */
using LitJson;
using Rewired;
using BRIREVAN.Campaigns;
using BRIREVAN.Checkpoint;
using BRIREVAN.Cloud;
using BRIREVAN.Commands;
using BRIREVAN.Controllers.Game;
using BRIREVAN.Events;
using BRIREVAN.Events.GameEditor;
using BRIREVAN.Events.UI;
using BRIREVAN.Levels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIREVAN
{
	public class GameManager : ApplicationManager<GameManager>
	{
		#region Variables (private)

		/// <summary>
		/// Backing field for State; changed only through SetState, so every change also raises a
		/// GameStateEvent.
		/// </summary>
		private GameState state;
		/// <summary>
		/// Backing field for Campaign; SetCampaign disposes whatever was stored here before
		/// replacing it.
		/// </summary>
		private ICampaign campaign;

		/// <summary>
		/// Serialized board JSON used to resume a level; null or empty means HasSave reports no
		/// save.
		/// </summary>
		private string controllerData = null;
		/// <summary>
		/// Rewired player 0; stays null until ReInput is ready, and Update keeps retrying until it
		/// is found.
		/// </summary>
		private Rewired.Player input;

		/// <summary>
		/// A single event instance is reused for every any-key raise, so listeners receive the same
		/// object each time.
		/// </summary>
		private InputAnyKeyDownEvent inputAnyKeyDownEvent = new InputAnyKeyDownEvent();

		#endregion

		#region Properties

		#region State

		/// <summary>
		/// Each assignment raises a GameStateEvent, even when the value equals the current state.
		/// </summary>
		public GameState State
		{
			get { return GetState(); }
			set { SetState(value); }
		}

		#endregion

		#region Campaign
		/// <summary>
		/// Assigning disposes the previous campaign, so references to it kept elsewhere then point
		/// at a disposed object.
		/// </summary>
		public ICampaign Campaign
		{
			get { return GetCampaign(); }
			set { SetCampaign(value); }
		}

		#endregion

		#region CampaignId
		[PersistAttribute]
		public string CampaignId { get; set; }

		#endregion

		#region Snapshot
		/// <summary>
		/// Reading gives an empty string when no Controller exists; writing expects JSON with
		/// "game" and "save" keys.
		/// </summary>
		public string Snapshot
		{
			get { return GetSnapshot(); }
			set { SetSnapshot(value); }
		}
		#endregion

		#region EditorMode
		[PersistAttribute]
		public bool EditorMode { get; set; }
		#endregion

		#region Controller

		/// <summary>
		/// Set when a controller initializes and cleared when it is destroyed; several paths treat
		/// null as no level in play.
		/// </summary>
		public IGameController Controller { get; set; }
		#endregion

		#region ControllerData

		[PersistAttribute]
		public string ControllerData
		{
			get { return GetControllerData(); }
			set { SetControllerData(value); }
		}
		#endregion

		#endregion

		#region Methods (public)

		#region Initialize
		/// <summary>
		/// CampaignId starts empty here and is later filled from saved data in Load or from
		/// Campaign.Id when the state becomes New.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			EditorMode = false;
			CampaignProgressFactory.Create();
			CampaignId = string.Empty;
		}

		#endregion

		#region OnEnable
		protected override void OnEnable()
		{
			Log.Debug(string.Format("GameManager.OnEnable() this={0}", this));

			base.OnEnable();
		}
		#endregion

		#region OnDisable
		protected override void OnDisable()
		{
			Log.Debug(string.Format("GameManager.OnDisable() this={0}", this));

			base.OnDisable();
		}
		#endregion

		#region Start
		protected override void Start()
		{
			Log.Debug(string.Format("GameManager.Start() this={0}", this));

			base.Start();

			// If Rewired is not ready yet, input stays null and Update fetches player 0 on a later
			// frame.
			if (ReInput.isReady)
			{
				input = ReInput.players.GetPlayer(0);
			}

			// Load has to run before the metadata lookup below, because Deserialize can replace
			// CampaignId with the saved campaign id.
			Load();
			CloudManager.Instance.RequestKey(CloudKey.Game);
			CampaignFactory.Builder = CampaignFactory.CampaignMetadata(CampaignId);
			State = GameState.Started;
		}
		#endregion

		#region Load

		#region Load(...)

		/// <summary>
		/// An empty string builds a fresh campaign from CampaignId; JSON that fails to deserialize
		/// builds a fresh campaign and resets it, discarding any partial progress.
		/// </summary>
		protected virtual void Load(string json)
		{
			Log.Debug(string.Format("GameManager.Load(json: ...) CampaignId={0}", CampaignId));

			State = GameState.Loading;

			if (json != string.Empty)
			{
				if (!Deserialize(json))
				{
					Log.Debug(string.Format("GameManager.Load() Deserialize() failed, resetting Game. Normal if completed game exits before a new game has started."));

					// A partly successful Deserialize may already have changed Campaign and
					// CampaignId, so this campaign is built from whichever id is current at this
					// point.
					Campaign = CampaignFactory.Create(CampaignId);

					// Reset passes through the New state, which copies the new campaign's Id into
					// CampaignId and clears ControllerData.
					Reset();
				}
			}
			else
			{
				Campaign = CampaignFactory.Create(CampaignId);
			}
		}

		#endregion

		#region Load()
		/// <summary>
		/// Load by planes:
		/// 1. Game
		/// 2. Controller
		/// </summary>
		protected virtual void Load()
		{
			Log.Debug(string.Format("GameManager.Load() CampaignId={0}", CampaignId));

			var gameData = Settings.GetString(SettingsKey.Game);

			Load(gameData);
		}
		#endregion
		#endregion

		#region GotoLevelId
		/// <summary>
		/// Clears progress before moving the campaign to the level; it does not load a scene, which
		/// is left to Play.
		/// </summary>
		public void GotoLevelId(string id)
		{
			Log.Debug(string.Format("GameManager.GotoLevelId(id: {0})", id));

			Reset();

			Campaign.GotoLevelId(id);

			// Prepare
			State = GameState.NewLevel;
		}
		#endregion

		#region GotoLevelIndex
		public void GotoLevelIndex(int index)
		{
			Log.Debug(string.Format("GameManager.GotoLevelIndex(index: {0})", index));

			Reset();

			Campaign.GotoLevelIndex(index, LevelKind.Campaign);

			// Prepare
			State = GameState.NewLevel;
		}
		#endregion

		#region Reset
		/// <summary>
		/// The state goes to New and then Loading, raising two GameStateEvents; New copies
		/// Campaign.Id into CampaignId, so Campaign must already be set. GameResetEvent is raised
		/// last, after the campaign, the controller data and any controller are reset.
		/// </summary>
		public void Reset()
		{
			Log.Debug(string.Format("GameManager.Reset() Game={0}", this));

			State = GameState.New;

			State = GameState.Loading;
			Campaign.Reset();
			ControllerData = null;
			if (Controller != null)
			{
				Controller.Reset();
			}

			this.Events.Raise(new GameResetEvent { Game = this });
		}
		#endregion

		#region OnGameControllerDestroy
		/// <summary>
		/// Restores normal time scale in case the level had paused it; the cloud request is skipped
		/// when the singleton instance is gone.
		/// </summary>
		public void OnGameControllerDestroy(GameControllerDestroyEvent e)
		{
			Log.Debug(string.Format("GameManager.OnGameControllerDestroy({0})", e));

			Controller = null;

			Time.timeScale = 1;

			if (Singleton<GameManager>.Instance != null)
			{
				CloudManager.Instance.RequestKey(CloudKey.Game);
			}
		}
		#endregion

		#region Select
		/// <summary>
		/// A campaign Count above 1 opens the new-game menu; otherwise the campaign with id "C1" is
		/// selected directly.
		/// </summary>
		public void SelectNewGame()
		{
			Log.Debug(string.Format("GameManager.SelectNewGame()"));

			if (Campaign.Count > 1)
			{
				this.Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.NewGame });
			}
			else
			{
				SelectCampaign("C1");
			}
		}

		/// <summary>
		/// Overwrites CampaignFactory.Builder with the metadata lookup, so a failed lookup leaves
		/// it null and the earlier builder is lost. LocalPlay with zero or one player goes straight
		/// to level selection. With more players it opens player configuration, and LANPlay opens
		/// LAN configuration.
		/// </summary>
		public void SelectCampaign(string campaignId)
		{
			Log.Debug(string.Format("GameManager.SelectCampaign(campaignId: {0})", campaignId));
			Log.Debug(string.Format("GameManager.SelectCampaign() existing CampaignFactory.Builder={0}", CampaignFactory.Builder));

			CampaignFactory.Builder = CampaignFactory.CampaignMetadata(campaignId);

			if (CampaignFactory.Builder != null)
			{
				Log.Debug(string.Format("GameManager.SelectCampaign() loaded CampaignFactory.Builder={0}", CampaignFactory.Builder));

				switch (CampaignFactory.Builder.Kind)
				{
					case CampaignKind.Solitaire:
						SelectLevel();
						break;

					case CampaignKind.LocalPlay:
						if (CampaignFactory.Builder.Players.Count <= 1)
						{
							SelectLevel();
						}
						else
						{
							Log.Debug(string.Format("GameManager.SelectCampaign(campaignId: {0}) CampaignKind.LocalPlay requesting menu option for PlayerConfig", campaignId));

							this.Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.PlayerConfig });
						}

						break;

					case CampaignKind.LANPlay:
						this.Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.LANConfig });
						break;

					case CampaignKind.InternetPlay:
						Log.Error(string.Format("GameManager.SelectCampaign() CampaignKind.InternetPlay NOT IMPLEMENTED"));
						break;

					default:
						Log.Error(string.Format("GameManager.SelectCampaign() unhandled CampaignFactory.Builder.kind"));
						break;
				}
			}
			else
			{
				Log.Error(string.Format("GameManager.SelectCampaign() failed to load CampaignFactory.Builder"));
			}
		}

		/// <summary>
		/// More than one level opens the level-select menu. With one level, or none, a Solitaire or
		/// LocalPlay campaign starts at once, while LANPlay opens the LAN launcher.
		/// </summary>
		public void SelectLevel()
		{
			Log.Debug(string.Format("GameManager.SelectLevel() CampaignFactory.Builder={0}", CampaignFactory.Builder));

			if (CampaignFactory.Builder == null)
			{
				Log.Error(string.Format("GameManager.SelectLevel() CampaignFactory.Builder null, returning"));

				return;
			}

			if (CampaignFactory.Builder.Levels.Count > 1)
			{
				Log.Debug(string.Format("GameManager.SelectLevel() with multiple levels, requesting menu option for LevelSelect"));

				this.Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.LevelSelect });
			}
			else
			{
				switch (CampaignFactory.Builder.Kind)
				{
					case CampaignKind.Solitaire:
					case CampaignKind.LocalPlay:
						NewCampaign(CampaignFactory.Builder);
						break;

					case CampaignKind.LANPlay:
						this.Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.LANLauncher });
						break;

					case CampaignKind.InternetPlay:
						Log.Error(string.Format("GameManager.SelectLevel() Internet Play launcher NOT IMPLEMENTED"));
						break;

					default:
						Log.Error(string.Format("GameManager.SelectLevel() unhandled CampaignMetadata.kind"));
						break;
				}
			}
		}
		#endregion

		#region NewCampaign
		/// <summary>
		/// Order matters: the campaign is created first, so Reset's New state stamps its Id into
		/// CampaignId before NewLevel is raised and the scene is loaded.
		/// </summary>
		public void NewCampaign(CampaignMetadata campaignMetadata)
		{
			Log.Debug(string.Format("GameManager.NewCampaign(campaignMetadata {0})", campaignMetadata));

			Campaign = CampaignFactory.Create(campaignMetadata);
			Reset();

			// Prepare
			State = GameState.NewLevel;

			// Play
			Play();
		}
		#endregion

		#region ResumeCampaign
		/// <summary>
		/// Load assigns Campaign again on every path it takes, so the campaign created here from
		/// the metadata is disposed and replaced by one rebuilt from the stored settings.
		/// </summary>
		public void ResumeCampaign(CampaignMetadata campaignMetadata)
		{
			Log.Debug(string.Format("GameManager.ResumeCampaign(campaignMetadata {0})", campaignMetadata));

			// Prepare
			Campaign = CampaignFactory.Create(campaignMetadata);

			// Load
			Load();

			// Play
			Play();
		}
		#endregion

		#region ExpendPlayItemOrWatchAd
		public bool ExpendPlayItemOrWatchAd()
		{
			return true;
		}
		#endregion

		#region OnCommandPlayerState

		/// <summary>
		/// Acts only on handled events. Unloaded returns to normal mode and reloads the stored
		/// game, and Loading switches to playback mode; other states are ignored.
		/// </summary>
		private void OnCommandPlayerState(CommandPlayerStateEvent e)
		{
			if (e.Handled)
			{
				Log.Debug(string.Format("GameManager.OnCommandPlayerState(e: {0})", e));

				switch (e.State)
				{
					case CommandPlayerState.Unloaded:
						Mode = ApplicationMode.Normal;
						// Restore Campaign after timeline
						Load();
						break;

					case CommandPlayerState.Loading:
						Mode = ApplicationMode.Playback;
						break;
				}
			}
		}
		#endregion

		#region OnGamePlayCommand

		/// <summary>
		/// Play raises this event with Handled set to true, so the guard keeps that raise from
		/// re-entering here. With a content id, the campaign is rebuilt from the builder when the
		/// ids differ before jumping to that level; an empty id just plays the current level.
		/// </summary>
		public void OnGamePlayCommand(GamePlayCommandEvent e)
		{
			if (!e.Handled)
			{
				Log.Debug(string.Format("GameManager.OnGamePlayCommand({0})", e));

				if (!string.IsNullOrEmpty(e.ContentId))
				{
					if (Campaign.Id != CampaignFactory.Builder.Id)
					{
						Campaign = CampaignFactory.Create(CampaignFactory.Builder);
					}

					GotoLevelId(e.ContentId);
				}

				Play();
			}
		}
		#endregion

		#region Play

		/// <summary>
		/// Announces the current level id as an already-handled play command before loading the
		/// campaign scene with the animateTokens argument.
		/// </summary>
		public void Play()
		{
			Log.Debug(string.Format("GameManager.Play() Player={0}, CampaignId={1}", Campaign.Player, CampaignId));

			var arguments = new Dictionary<string, string>();
			arguments["animateTokens"] = "true";
			this.Events.Raise(new GamePlayCommandEvent { Handled = true, ContentId = Campaign.Level.Id });

			LoadScene(Campaign.Scene, arguments);
		}
		#endregion
		#region SubscribeEvents
		/// <summary>
		/// Each listener added here has a matching removal in UnsubscribeEvents.
		/// </summary>
		protected override void SubscribeEvents()
		{
			Log.Debug(string.Format("GameManager.SubscribeEvents()"));

			base.SubscribeEvents();

			ReInput.ControllerConnectedEvent += OnControllerConnected;

			this.Events.AddListener<GameControllerInitializeEvent>(OnGameControllerInitialize);
			this.Events.AddListener<GameControllerDestroyEvent>(OnGameControllerDestroy);

			this.Events.AddListener<BoardStateEvent>(OnBoardState);
			this.Events.AddListener<BoardGameOverEvent>(OnBoardGameOver);

			// Cloud
			this.Events.AddListener<GameSyncEvent>(OnSync);

			// Checkpoint
			this.Events.AddListener<CheckpointLoadControllerEvent>(OnCheckpointLoadController);
			this.Events.AddListener<CheckpointLoadGameEvent>(OnCheckpointLoadGame);

			// UI
			this.Events.AddListener<GamePlayCommandEvent>(OnGamePlayCommand);

			// Commands
			this.Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);

			//	Log
			this.Events.AddListener<ApplicationStatusEvent>(OnStatus);
		}
		#endregion

		#region UnsubscribeEvents
		protected override void UnsubscribeEvents()
		{
			Log.Debug(string.Format("GameManager.UnsubscribeEvents()"));

			base.UnsubscribeEvents();

			ReInput.ControllerConnectedEvent -= OnControllerConnected;

			this.Events.RemoveListener<GameControllerInitializeEvent>(OnGameControllerInitialize);
			this.Events.RemoveListener<GameControllerDestroyEvent>(OnGameControllerDestroy);

			this.Events.RemoveListener<BoardStateEvent>(OnBoardState);
			this.Events.RemoveListener<BoardGameOverEvent>(OnBoardGameOver);

			// Cloud
			this.Events.RemoveListener<GameSyncEvent>(OnSync);

			// Checkpoint
			this.Events.RemoveListener<CheckpointLoadControllerEvent>(OnCheckpointLoadController);
			this.Events.RemoveListener<CheckpointLoadGameEvent>(OnCheckpointLoadGame);

			// UI
			this.Events.RemoveListener<GamePlayCommandEvent>(OnGamePlayCommand);

			// Commands
			this.Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);

			//	Log
			this.Events.RemoveListener<ApplicationStatusEvent>(OnStatus);

			this.Events.RemoveListener<GameEditorDisplayEvent>(OnGameEditorDisplay);
		}
		#endregion

		#region OnGameEditorDisplay

		/// <summary>
		/// Entering editor mode forces mouse input; leaving it keeps whatever input mode was last
		/// set.
		/// </summary>
		void OnGameEditorDisplay(GameEditorDisplayEvent e)
		{
			Log.Debug(string.Format("GameManager.OnGameEditorDisplay({0})", e));

			EditorMode = !EditorMode;
			if (EditorMode)
			{
				InputMode = InputMode.Mouse;
			}
		}
		#endregion

		#region OnControllerConnected
		private void OnControllerConnected(ControllerStatusChangedEventArgs args)
		{
			Log.Debug("GameManager.OnControllerConnected. InputMode. A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
		}
		#endregion

		#region Update
		/// <summary>
		/// Skips unfocused frames and frames before Rewired is ready; the frame that finally finds
		/// player 0 does not handle input until the next frame.
		/// </summary>
		private void Update()
		{
			if (!Focused)
			{
				return;
			}
			if (!ReInput.isReady)
			{
				return;
			}

			if (input == null)
			{
				Log.Debug(string.Format("GameManager.Update() looking for player 0"));
				input = ReInput.players.GetPlayer(0);
			}
			else
			{
				HandleInput();
			}
		}
		#endregion

		#region OnAnyButtonDown

		/// <summary>
		/// A mouse click wins over Rewired buttons pressed in the same frame, and in editor mode it
		/// selects keyboard mode instead. Only the Rewired button path raises the any-key event.
		/// </summary>
		private void HandleInput()
		{
			// Poll the Rewired Player for buttons here
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				Log.Verbose(string.Format("GameManager.Update() left or right mouse detected this frame. Setting InputMode to InputMode.Mouse"));

				if (EditorMode)
				{
					InputMode = InputMode.Keyboard;
				}
				else
				{
					InputMode = InputMode.Mouse;
				}
			}
			else if (input.GetAnyButtonDown() || input.GetAnyNegativeButtonDown())
			{
				// No last active controller counts as keyboard; any controller type other than
				// keyboard or mouse counts as a controller.
				ActiveController = input.controllers.GetLastActiveController();

				if (ActiveController == null)
				{
					InputMode = InputMode.Keyboard;
				}
				else
				{
					if (ActiveController.type == ControllerType.Keyboard)
					{
						InputMode = InputMode.Keyboard;
					}
					else if (ActiveController.type == ControllerType.Mouse)
					{
						InputMode = InputMode.Mouse;
					}
					else
					{
						InputMode = InputMode.Controller;
					}
				}

				OnAnyKeyDown();
			}
		}
		#endregion

		#region OnAnyKeyDown
		private void OnAnyKeyDown()
		{
			this.Events.Raise(inputAnyKeyDownEvent);
		}
		#endregion

		#region WaitFor

		/// <summary>
		/// Coroutine that checks once per frame and ends at once if the state already matches.
		/// States set and replaced within one frame, such as New in Reset, are never seen here.
		/// </summary>
		public IEnumerator WaitFor(GameState _state)
		{
			while (State != _state)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Same per-frame check against several states; an empty list never completes.
		/// </summary>
		public IEnumerator WaitFor(List<GameState> states)
		{
			while (!states.Contains(State))
			{
				yield return null;
			}
		}
		#endregion

		#region BuildSnapshot
		/// <summary>
		/// Re-parses the Serialize output and nests it under a "game" key, writing the result
		/// through SortedJsonData.
		/// </summary>
		public string BuildSnapshot(bool prettyPrint = true)
		{
			JsonData root = new JsonData();
			root["game"] = JsonMapper.ToObject(Serialize(prettyPrint));

			JsonWriter jW = new JsonWriter();
			jW.PrettyPrint = prettyPrint;
			JsonMapper.ToJson(new SortedJsonData<JsonData>(root), jW);

			return jW.ToString();
		}
		#endregion

		#endregion

		#region Methods (private)

		#region ControllerData

		private string GetControllerData()
		{
			return controllerData;
		}

		private void SetControllerData(string value)
		{
			Log.Verbose(string.Format("GameManager.SetControllerData({0})", value));

			controllerData = value;
		}
		#endregion

		#region Snapshot

		private string GetSnapshot()
		{
			Log.Debug(string.Format("GameManager.GetSnapshot() Controller={0}", Controller));

			if (Controller == null)
			{
				Log.Warning(string.Format("GameManager.GetSnapshot() can't snapshot null board, returning empty string"));

				return string.Empty;
			}

			return BuildSnapshot();
		}

		/// <summary>
		/// The level number is captured before the game part is applied, so the controller is reset
		/// only when the snapshot moves to another level. Any exception, including a null
		/// Controller, is logged, the state stays Loading, and the game part may already have been
		/// applied.
		/// </summary>
		private void SetSnapshot(string value)
		{
			Log.Debug(string.Format("GameManager.SetSnapshot() Controller={0}", Controller));

			var levelNumber = Campaign.Level.Number;
			State = GameState.Loading;

			try
			{
				JsonData snapshot = JsonMapper.ToObject(value);
				Deserialize(JsonMapper.ToJson(snapshot["game"]));
				if (levelNumber != Campaign.Level.Number)
				{
					Controller.Reset();
				}
				Controller.Deserialize(JsonMapper.ToJson(snapshot["save"]));
				State = GameState.Ready;
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("GameManager.SetSnapshot() failed with {0}", ex.ToString()));
			}

		}
		#endregion

		#region Serialize
		/// <summary>
		/// Wraps the properties from Writer in one enclosing JSON object.
		/// </summary>
		public string Serialize(bool prettyPrint = true)
		{
			Log.Debug(string.Format("GameManager.Serialize()"));

			var jW = new JsonWriter();
			jW.PrettyPrint = prettyPrint;

			jW.WriteObjectStart();

			jW = Writer(jW);

			jW.WriteObjectEnd();

			return jW.ToString();
		}
		#endregion

		#region Deserialize
		/// <summary>
		/// A product code mismatch throws and is caught, so it returns false. A missing "campaign"
		/// key also gives false, but campaignId and controller data are still read. ControllerData
		/// is cleared whenever no non-null "controller" entry exists.
		/// </summary>
		public bool Deserialize(string json)
		{
			Log.Debug(string.Format("GameManager.Deserialize()"));

			var ok = true;

			try
			{
				var data = JsonMapper.ToObject(json);

				if ((string)data["product"] != Products.Product.ProductCode.ToString())
				{
					throw new InvalidOperationException(string.Format("Product mismatch. Found={0}, expecting={1}", (string)data["product"], Products.Product.ProductCode.ToString()));
				}
				if (data.Keys.Contains("campaign"))
				{
					var campaignId = (string)data["campaign"]["id"];
					// Replaces and disposes the current campaign before its saved data is applied
					// to the new one.
					Campaign = CampaignFactory.Create(campaignId);
					ok = Campaign.Deserialize(data["campaign"].ToJson()) && ok;
					if (!ok)
					{
						Log.Debug(string.Format("GameManager.Deserialize() campaign.Deserialize() returned false"));
					}
				}
				else
				{
					ok = false;
					Log.Warning(string.Format("GameManager.Deserialize() campaign not found"));
				}

				if (data.Keys.Contains("campaignId"))
				{
					if (data["campaignId"] != null)
					{
						CampaignId = (string)data["campaignId"];
					}
				}
				if (data.Keys.Contains("controller") && data["controller"] != null)
				{
					ControllerData = data["controller"].ToJson();
				}
				else
				{
					ControllerData = null;
				}
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("GameManger.Deserialize() failed with {0}", ex.ToString()));
				ok = false;
			}

			return ok;
		}
		#endregion

		#region OnBoardGameOver
		private void OnBoardGameOver(BoardGameOverEvent e)
		{
			Log.Debug(string.Format("GameManager.OnBoardGameOver(e: {0})", e));

			State = GameState.GameOver;
		}
		#endregion

		#region OnBoardStart
		/// <summary>
		/// Restores time scale, stores the new controller and moves to Ready, which other code can
		/// wait for with WaitFor.
		/// </summary>
		private void OnGameControllerInitialize(GameControllerInitializeEvent e)
		{
			Log.Debug(string.Format("GameManager.OnGameControllerInitialize({0}", e));

			Time.timeScale = 1;
			Controller = e.Controller;

			State = GameState.Ready;
		}
		#endregion

		#region OnBoardState
		/// <summary>
		/// NewLevel is raised and immediately followed by Ready, so listeners see both states in
		/// order; board states not listed leave the game state unchanged.
		/// </summary>
		private void OnBoardState(BoardStateEvent e)
		{
			switch (e.State)
			{
				case BoardState.LevelUp:
					State = GameState.LevelUp;
					break;

				case BoardState.NewLevel:
					State = GameState.NewLevel;
					State = GameState.Ready;
					break;

				case BoardState.GameOver:
					State = GameState.GameOver;
					break;
			}
		}
		#endregion

		#region State
		private GameState GetState()
		{
			return state;
		}

		/// <summary>
		/// New and LevelUp copy Campaign.Id into CampaignId, so the campaign must exist before
		/// either is set; the event is raised after that copy for every value.
		/// </summary>
		private void SetState(GameState value)
		{
			Log.Verbose(string.Format("GameManager.SetState(value: {0})", value));

			state = value;

			switch (state)
			{
				case GameState.New:
					CampaignId = Campaign.Id;
					break;

				case GameState.Ready:
					break;

				case GameState.LevelUp:
					CampaignId = Campaign.Id;
					break;

				case GameState.NewLevel:
					break;

				case GameState.GameOver:
					break;
			}

			this.Events.Raise(new GameStateEvent { Game = this, State = state });
		}
		#endregion

		#region Campaign
		private ICampaign GetCampaign()
		{
			return campaign;
		}

		/// <summary>
		/// Disposes the previous campaign before storing the new one; a null value is stored and
		/// skips disposal on the next assignment.
		/// </summary>
		private void SetCampaign(ICampaign value)
		{
			if (campaign != null)
			{
				campaign.Dispose();
			}
			campaign = value;
		}
		#endregion

		#region NewGame
		/// <summary>
		/// True for any non-empty stored game string, whether or not it deserializes.
		/// </summary>
		public bool HasGame()
		{
			return Settings.GetString(SettingsKey.Game) != string.Empty;
		}
		#endregion

		#region ResumeSave
		public bool HasSave()
		{
			return !string.IsNullOrEmpty(ControllerData);
		}
		#endregion

		#region OnCheckpointLoadGame
		/// <summary>
		/// Only unhandled requests are served; event data is loaded through its string form, and no
		/// data reloads the game from settings.
		/// </summary>
		protected virtual void OnCheckpointLoadGame(CheckpointLoadGameEvent e)
		{
			if (!e.Handled)
			{
				Log.Debug(string.Format("GameManager.OnCheckpointLoadGame({0})", e));

				if (e.Data != null)
				{
					Load(e.Data.ToString());
				}
				else
				{
					Load();
				}
			}
		}
		#endregion

		#region OnCheckpointLoadController
		/// <summary>
		/// Answers a request by raising a handled copy, so the reply does not trigger this handler
		/// again; without request data it sends the local ControllerData.
		/// </summary>
		protected virtual void OnCheckpointLoadController(CheckpointLoadControllerEvent e)
		{
			if (!e.Handled)
			{
				Log.Debug(string.Format("GameManager.OnCheckpointLoadController({0})", e));

				var loadEvent = new CheckpointLoadControllerEvent { Handled = true };
				if (e.Data == null)
				{
					// Download local copy
					loadEvent.Data = ControllerData;
				}
				else
				{
					loadEvent.Data = e.Data;
				}
				this.Events.Raise(loadEvent);
			}
		}
		#endregion

		#region OnSync
		/// <summary>
		/// Cloud data is applied only when no level is active and it is newer: a higher level, or
		/// the same level with a higher turn. With local level 3 turn 5, cloud 3/6 is applied,
		/// while 3/5 and 2/9 are ignored. Save stores its game part and Load rebuilds from it.
		/// </summary>
		protected virtual void OnSync(GameSyncEvent e)
		{
			Log.Debug(string.Format("GameManager.OnSync({0})", e));

			if (Controller != null)
			{
				Log.Warning(string.Format("GameManager.OnSync() unable to sync from CloudManager because Controller already active"));

				return;
			}

			var levelNumber = Campaign.Level.Number;
			var turn = Campaign.Level.Turn;
			if (e.LevelNumber > levelNumber || (e.LevelNumber == levelNumber && e.Turn > turn))
			{
				Save(e.Snapshot);
				Load();
			}
			else
			{
				Log.Warning(string.Format("GameManager.OnSync() CloudManager sync ignore e.LevelNumber={0} less than levelNumber={1} or same level but e.Turn={2} is less than turn={3} ", e.LevelNumber, levelNumber, e.Turn, turn));
			}
		}
		#endregion

		#region Writer
		/// <summary>
		/// Writes properties only, so the caller must open and close the enclosing object. The
		/// controller section is left out when there is no controller or the level ended in
		/// GameOver or LevelUp, so no finished board is resumed.
		/// </summary>
		public JsonWriter Writer(JsonWriter writer)
		{
			writer.WritePropertyName("product");
			writer.Write(Products.Product.ProductCode.ToString());

			writer.WritePropertyName("campaignId");
			writer.Write(CampaignId);

			writer.WritePropertyName("campaign");
			writer.WriteObjectStart();

			writer = Campaign.Writer(writer);

			writer.WriteObjectEnd();

			if (Controller != null && State != GameState.GameOver && State != GameState.LevelUp)
			{
				writer.WritePropertyName("controller");
				writer.WriteObjectStart();

				writer = Controller.Writer(writer);

				writer.WriteObjectEnd();
			}

			return writer;
		}
		#endregion
		#region Save

		#region Save()
		/// <summary>
		/// Only the game JSON goes to settings. ControllerData is kept in memory and mirrors the
		/// board except after GameOver or LevelUp or without a controller, where it is cleared. The
		/// handled CheckpointSaveEvent is raised last, after settings are flushed.
		/// </summary>
		public void Save()
		{
			Log.Debug(string.Format("GameManager.Save() Game.State={0}, Controller={1}", State, Controller));

			// Game
			var jW = new JsonWriter();
			jW.PrettyPrint = true;
			jW.WriteObjectStart();

			jW = Writer(jW);

			jW.WriteObjectEnd();
			Settings.SetString(SettingsKey.Game, jW.ToString());

			Settings.Save();

			// Controller
			if (Controller != null)
			{
				if (State == GameState.GameOver || State == GameState.LevelUp)
				{
					ControllerData = null;
				}
				else
				{
					ControllerData = Controller.Serialize(prettyPrint: true);
				}
			}
			else
			{
				ControllerData = null;
			}

			// Raise (to trigger cloud save)
			this.Events.Raise(new CheckpointSaveEvent { Handled = true });
		}
		#endregion

		#region Save(...)
		/// <summary>
		/// Only the snapshot's "game" part is stored. If that key is absent the stored game becomes
		/// an empty string, which HasGame reads as no game and Load treats as a fresh campaign.
		/// </summary>
		public void Save(string json)
		{
			Log.Debug(string.Format("GameManager.Save(...)"));

			string gameData;

			if (ParseSnapshot(json, out gameData))
			{
				Settings.SetString(SettingsKey.Game, gameData);

				Settings.Save();
			}
		}
		#endregion

		#region ParseSnaphost
		/// <summary>
		/// Returns false only when parsing throws; a snapshot without a "game" key still returns
		/// true with gameData left empty.
		/// </summary>
		public bool ParseSnapshot(string json, out string gameData)
		{
			Log.Debug(string.Format("GameManager.ParseSnapshot(...)"));

			gameData = string.Empty;

			try
			{
				JsonData data = JsonMapper.ToObject(json);

				if (data.Keys.Contains("game"))
				{
					gameData = JsonMapper.ToJson(data["game"]);
				}
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("GameManager.ParseSnapshot() failed with {0}", ex.ToString()));

				return false;
			}

			return true;
		}
		#endregion
		#endregion

		#region OnStatus
		/// <summary>
		/// Writes the product code, version and current level to the Unity console as one
		/// multi-line entry.
		/// </summary>
		protected virtual void OnStatus(ApplicationStatusEvent e)
		{
			List<string> lines = new List<string>();
			lines.Add(string.Format("{0} / Version: {1} (click for more)", Products.Product.ProductCode, Products.Product.Instance.Version));
			lines.Add(string.Format("{0}", Campaign.Level));
			UnityEngine.Debug.Log(string.Join("\n", lines.ToArray()));
		}
		#endregion
		#endregion
	}

}
