/*
 * Records board play as a file of one JSON object per line and checks that file before it is
 * saved. When the game controller initializes a new recording, it writes the product version and
 * then a game snapshot with shuffle bags and the controller save removed. After that, each handled
 * move command seen in Record state is written as its own line. Validate reads the file back: the
 * second line is the snapshot, and the last line is the latest move, whose turn must match the
 * expected one. A level id, when one is given, must also match the snapshot's. Save requests go
 * through only when validation of the current level's turn minus one and its id succeeds.
 */
using System.IO;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;

using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Products;

namespace BRIREVAN.Boards
{
	public class BoardCommandRecorder : CommandRecorder
	{
		/////////////////////////////////////////////////////////////////////////
		// Constructors
		/////////////////////////////////////////////////////////////////////////
		public BoardCommandRecorder() {}

		/////////////////////////////////////////////////////////////////////////
		// Subscribe / Unsubscribe events
		/////////////////////////////////////////////////////////////////////////
		public override void SubscribeEvents()
		{
			Log.Debug(string.Format("BoardCommandRecorder.SubscribeEvents()"));
			base.SubscribeEvents();

			// Each listener added here has a matching removal in UnsubscribeEvents, and the two
			// lists must stay in step.
			Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
			Events.AddListener<GameStateEvent>(OnGameState);
			Events.AddListener<MoveResolvedEvent>(OnBoardResolved);
			Events.AddListener<GameResetEvent>(OnGameReset);
			Events.AddListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
		}
	
		public override void UnsubscribeEvents()
		{
			Log.Debug(string.Format("BoardCommandRecorder.UnsubscribeEvents()"));
			base.UnsubscribeEvents();

			Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
			Events.RemoveListener<GameStateEvent>(OnGameState);
			Events.RemoveListener<MoveResolvedEvent>(OnBoardResolved);
			Events.RemoveListener<GameResetEvent>(OnGameReset);
			Events.RemoveListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
		}

		/////////////////////////////////////////////////////////////////////////
		// Event handlers
		/////////////////////////////////////////////////////////////////////////
		protected void OnGameControllerInitialized(GameControllerInitializedEvent e)
		{
			Log.Debug(string.Format("BoardCommandRecorder.OnGameControllerInitialized({0})", e));

			// The header is written once per recording, so the version is line one and the
			// snapshot line two; Validate reads the snapshot from that position.
			if (IsNewRecording())
			{
				Write(Product.Instance.Version.Serialize(false));

				// The chained indexers assume game.campaign.level exists; if one of those keys is
				// missing, indexing the null token throws out of this handler.
				var jsonObject = JObject.Parse(Game.BuildSnapshot(false));
				if (jsonObject["game"]["campaign"]["level"]["shuffleBag"] != null)
				{
					Log.Debug(string.Format("BoardCommandRecorder.OnGameControllerInitialized() removing shuffleBag from recording"));
					// The token's Parent is its JProperty, so removing it drops the whole key
					// instead of leaving a null value.
					jsonObject["game"]["campaign"]["level"]["shuffleBag"].Parent.Remove();
				}
				if (jsonObject["game"]["campaign"]["level"]["shuffleBags"] != null)
				{
					Log.Debug(string.Format("BoardCommandRecorder.OnGameControllerInitialized() removing shuffleBags from recording"));
					jsonObject["game"]["campaign"]["level"]["shuffleBags"].Parent.Remove();
				}
				if (jsonObject["game"]["controller"] != null)
				{
					Log.Debug(string.Format("BoardCommandRecorder.OnGameControllerInitialized() removing controller save from recording"));
					jsonObject["game"]["controller"].Parent.Remove();
				}

				// Formatting.None keeps the snapshot on a single line, which the line-based reads
				// in Validate depend on.
				Write(jsonObject.ToString(Formatting.None));
			}
		}

		protected virtual void OnGameState(GameStateEvent e)
		{
			switch (e.State)
			{
			case GameState.New:
				break;

			case GameState.Ready:
				break;
			}
		}

		protected virtual void OnBoardMoveCommand(BoardMoveCommandEvent e)
		{
			if (State != CommandRecorderState.Record) return;

			if (e.Handled)
			{
				Log.Debug(string.Format("BoardCommandRecorder.OnBoardMoveCommand({0})", e));
				// Checks that the last recorded line has turn e.Turn-1; for example, writing turn
				// 5 expects 4. The move is written whatever the result.
				Validate(e.Turn-1);

				// Serialized on one line so that each move is exactly one line of the file.
				string json = JsonConvert.SerializeObject(e, Formatting.None);
				Write(json);
			}
		}

		protected virtual void OnBoardResolved(MoveResolvedEvent e)
		{
			Log.Debug(string.Format("BoardCommandRecorder.OnBoardResolved({0})", e));
		}

		protected virtual void OnGameReset(GameResetEvent e)
		{
			Log.Debug(string.Format("BoardCommandRecorder.OnGameReset({0})", e));
			Reset();
		}

		protected override void OnCommandRecorderSave(CommandRecorderSaveEvent e)
		{
			if (!e.Handled)
			{
				Log.Debug(string.Format("BoardCommandRecorder.OnCommandRecorderSave(e: {0})", e));

				try
				{
					// For example, Level.Turn 6 gives 5, which must equal the turn on the file's
					// last line.
					int turn = Game.Campaign.Level.Turn-1;
					string id = Game.Campaign.Level.Id;

					// A failed check only logs, and the try block keeps any exception from
					// escaping the save handler.
					if (Validate(turn, id))
					{
						Save(e.Filename, e);
					}
					else
					{
						Log.Error(string.Format("BoardCommandRecorder.OnCommandRecorderSave(e: {0}) failed Validate", e));
					}
				}
				catch(System.Exception exception)
				{
					Log.Error(string.Format("BoardCommandRecorder.OnCommandRecorderSave(e: {0}) failed with {1}", e, exception));
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		// Validate
		/////////////////////////////////////////////////////////////////////////
		public virtual bool Validate(int turn, string id = null, string filename = null)
		{

			Log.Debug(string.Format("BoardCommandRecorder.Validate(turn: {0}, id: {1}, filename: {2})", turn, id, filename));

			bool result = false;

			// An empty string is treated like null here.
			if (string.IsNullOrEmpty(filename)) { filename = CommandRecorder.Filename; }	// use the command recorder's current filename, if none is specified

			try
			{
				if (!File.Exists(filename))
				{
					Log.Error(string.Format("BoardCommandRecorder.Validate() validation failed, filename does not exist {0}", filename));
					return false;
				}

				string [] lines = File.ReadAllLines(filename);
				// Fewer than three lines means there is no move after the version and snapshot
				// header.
				if (lines.Count() < 3)
				{
					Debug.Log(string.Format("BoardCommandRecorder.Validate(turn: {0}, id: {1}, filename: {2}) lines.Count() < 3, returning false", turn, id, filename));
					return false;
				}

				string lastLine = lines.Last();
				Log.Verbose(string.Format("BoardCommandRecorder.Validate() lastLine {0}", lastLine));
				var lastLineJson = JObject.Parse(lastLine);
				// Accepts either key case; GetValue with OrdinalIgnoreCase reads whichever is
				// present. With neither key present, result stays false.
				if (lastLineJson["turn"] != null || lastLineJson["Turn"] != null)
				{
					int previousTurn = lastLineJson.GetValue("turn", System.StringComparison.OrdinalIgnoreCase).Value<int>();
					// For example, turn 4 against a last recorded turn of 4 passes; 3 against 4
					// fails.
					if ((turn - previousTurn) == 0)
					{
						result = true;
					}
					else
					{
						Log.Error(string.Format("BoardCommandRecorder.Validate() validation failed, previous Turn {0}, current Turn {1}", previousTurn, turn));
					}
				}

				if (id != null)
				{
					string snapshotLine = lines[1];
					var snapshotJson = JObject.Parse(snapshotLine);
					string levelId = (string)snapshotJson["game"]["campaign"]["level"]["id"];
					// The id check can only clear result, never set it, so a matching id still
					// needs the turn check to pass.
					if (levelId != id)
					{
						result = false;
						Log.Error(string.Format("BoardCommandRecorder.Validate() validation failed, previous looking for levelId {0}, found id {1}", levelId, id));
					}
				}
			}
			catch(System.Exception exception)
			{
				// Read and parse errors are logged and not rethrown; the method then returns
				// result as it stood.
				Log.Error(string.Format("BoardCommandRecorder.Validate() failed with {0}", exception.ToString()));
			}

			return result;
		}
	}
}
