/*
 * Queues save requests that arrive as CheckpointSaveEvents and, through a polling coroutine, turns
 * each into a Game.Save call, but only while the board is in a resting state. OnEnable calls the
 * base, then Initialize, which sets IsIdle and Listening to true and starts HandleOutbox.
 * BoardStateEvent and GameControllerDestroyEvent switch IsIdle, and CommandPlayerStateEvent
 * switches Listening. QueueEvent leaves at most one pending checkpoint and stores none while
 * Listening is false. The coroutine removes one entry per cycle, and only when IsIdle is true.
 */
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Commands;
using UnityEngine;

namespace BRIREVAN.Checkpoint {

    // CheckpointManager : persists notable game state changes
    public class CheckpointManager : EventHandler
    {

        public CheckpointManager() {
        }

        // singleton reference
        private static CheckpointManager instance;

        /// <summary>
        /// True while the board is in a state where saving is allowed; a queued checkpoint stays in
        /// the outbox for as long as this is false.
        /// </summary>
        public bool IsIdle {
            get; set;
        }

        /// <summary>
        /// When false, QueueEvent discards incoming checkpoints instead of storing them.
        /// </summary>
        public bool Listening {
            get; set;
        }

        // this manager outbox contains CheckpointSaveEvent to be sent
        protected List<CheckpointSaveEvent> outbox = new List<CheckpointSaveEvent>();

        // returns singleton instance
        public static CheckpointManager Instance {
            get {
                // Looks the object up lazily, on first access or after the cached one is
                // destroyed, because Unity's bool test is false for destroyed objects; returns
                // null if the scene has none.
                if (!instance) {
                    Log.Debug ($"CheckpointManager.Instance.get looking for CheckpointManager");
                    instance = FindObjectOfType (typeof(CheckpointManager)) as CheckpointManager;
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the same list the coroutine drains, not a copy.
        /// </summary>
        public List<CheckpointSaveEvent> Outbox {
            get { return outbox; }
        }

        // Initialize MonoBehaviour properties
        public virtual void Initialize() {
            Log.Debug ($"CheckpointManager.Initialize() this={ this}");
            IsIdle = true;
            Listening = true;
            // Starts the polling loop that drains the outbox; without it, queued checkpoints would
            // never be saved.
            StartCoroutine (HandleOutbox ());
        }

        // APPLICATION FLOW

        // Called when the MonoBehaviour is enabled
        protected override void OnEnable() {
            Log.Debug ($"CheckpointManager.OnEnable() this={ this}");
            // The base runs first; Initialize then resets the flags, so every enable starts idle
            // and listening.
            base.OnEnable ();
            Initialize ();
        }

        // Called when the MonoBehaviour is destroyed
        protected virtual void OnDestroy() {
            Log.Debug ($"CheckpointManager.OnDestroy() this={ this}");
        }

        // EVENT SUBSCRIPTION

        public override void SubscribeEvents()
        {
            Log.Debug ($"CheckpointManager.SubscribeEvents()");
            Events.AddListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<CheckpointSaveEvent>(OnCheckpoint);
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug ($"CheckpointManager.UnsubscribeEvents()");
            Events.RemoveListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<CheckpointSaveEvent>(OnCheckpoint);
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        // LOG LISTENING

        // CheckpointSaveEvent handler, queues unhandled checkpoints
        private void OnCheckpoint(CheckpointSaveEvent e)
        {
            // Only events not yet marked Handled are queued.
            if (!e.Handled) {
                Log.Debug ($"CheckpointManager.OnCheckpoint(e: {e})");
                QueueEvent (e);
            }
        }

        // CommandPlayerStateEvent handler, listening while no recording is loaded in the command player
        private void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            // Unlike OnCheckpoint, only handled player state events are acted on.
            if (e.Handled) {
                Log.Debug ($"CheckpointManager.OnCommandPlayerState(e: {e})");
                // Any player state that holds a recording turns listening off, so playback never
                // overwrites the saved game.
                switch (e.State) {
                // Disabled and Unloaded both mean no recording is loaded, so checkpoints are
                // accepted again.
                case CommandPlayerState.Disabled:
                case CommandPlayerState.Unloaded:
                    Listening = true;
                    break;
                default:
                    Listening = false;
                    break;
                }
            }
        }

        // BOARD STATES

        // BoardStateEvent, handle board state change
        protected virtual void OnBoardState(BoardStateEvent e)
        {
            // LevelingUp, LevelUpDone, GameOver and Ready count as idle, and every other state
            // pauses saving. For example, a checkpoint queued mid-move is saved on the first poll
            // after the board reports Ready.
            switch (e.State) {
            case BoardState.LevelingUp:
            case BoardState.LevelUpDone:
            case BoardState.GameOver:
            case BoardState.Ready:
                IsIdle = true;
                break;
            default:
                IsIdle = false;
                break;
            }
        }

        // GameControllerDestroyEvent, marks the manager idle
        public void OnGameControllerDestroy(GameControllerDestroyEvent e)
        {
            Log.Debug ($"CheckpointManager.OnGameControllerDestroy({e})");
            // Lets a pending checkpoint still be saved once the controller is gone, whatever board
            // state was last reported.
            IsIdle = true;
        }

        // OUTBOX HANDLING

        protected virtual IEnumerator HandleOutbox()
        {
            // With an item pending, each cycle waits 0.1 s, dequeues if idle, then waits 0.5 s. A
            // checkpoint queued while idle is therefore saved about 0.1 to 0.6 s later, and an
            // empty outbox is checked every 0.5 s.
            while (true) {
                if ((outbox != null) && (outbox.Count > 0)) {
                    yield return WaitFor.Seconds (0.1f);
                    // IsIdle is read after the 0.1 s wait, so a board change during that wait
                    // still holds the save back.
                    if (IsIdle) {
                        DequeueOutbox ();
                    } else {
                        Log.Verbose ($"CheckpointManager.HandleOutbox() skipping DequeueOutbox, IsIdle==false");
                    }
                }
                // polling delay
                yield return WaitFor.Seconds (0.5f);
            }
        }

        protected virtual void DequeueOutbox()
        {
            Log.Debug ($"CheckpointManager.DequeueOutbox()");
            if ((outbox != null) && (outbox.Count > 0)) {
                // Takes the oldest entry and removes it before saving; one entry per call.
                CheckpointSaveEvent e = outbox [0];
                outbox.RemoveAt (0);
                HandleEvent (e);
            }
        }

        public virtual void QueueEvent(CheckpointSaveEvent e) {
            Log.Debug ($"CheckpointManager.QueueEvent({e}) Listening {Listening}");
            // drop any unhandled checkpoints
            if (outbox.Count > 0) {
                Log.Debug ($"CheckpointManager.QueueEvent() clearing unhandled checkpoint count {outbox.Count} to make room for new checkpoint");
                outbox.Clear ();
            }
            // do not send messages while listening is false
            if (Listening) {
                outbox.Add (e);
            }
        }

        // Saves the game for the given checkpoint event
        protected void HandleEvent(CheckpointSaveEvent e)
        {
            Log.Debug ($"CheckpointManager.HandleEvent({e})");
            // The event's contents are not read; every dequeued checkpoint leads to the same
            // Game.Save call.
            Game.Save ();
        }

    }

}
