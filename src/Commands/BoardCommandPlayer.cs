/*
 * Replays recorded command events against a board. On load it skips a header entry, parses the
 * next entry as a game snapshot, raises a checkpoint load with it and, unless told to skip, a play
 * command for the current level, then records where real commands begin. When the game controller
 * reports it is initialized, the player takes the board, moves from Loaded to Ready, and steps at
 * once if the first command carries the AutoPlay flag. Each command waits for a settled board
 * state both before and after it plays, and move commands get a default duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using UnityEngine;

namespace BRIREVAN.Commands {
    public class BoardCommandPlayer : CommandPlayer {
        public Boards.Board Board {
            get;
            set;
        }

        /// <summary>
        /// Default duration given to move commands whose own duration is zero.
        /// </summary>
        public float Duration;

        /// <summary>
        /// Board states that PlaySingle treats as settled.
        /// </summary>
        private List<BoardState> boardTriggers;

        public BoardCommandPlayer() {
            Duration = 3f;
            var states = new List<BoardState>();
            states.Add(BoardState.Ready);
            states.Add(BoardState.LevelUp);
            states.Add(BoardState.LevelUpDone);
            states.Add(BoardState.LevelingUp);
            states.Add(BoardState.GameOver);
            boardTriggers = states;
        }

        public override void SubscribeEvents() {
            Log.Debug(String.Format("BoardCommandPlayer.SubscribeEvents()"));
            base.SubscribeEvents();
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.AddListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
        }

        public override void UnsubscribeEvents() {
            Log.Debug(String.Format("BoardCommandPlayer.UnsubscribeEvents()"));
            base.UnsubscribeEvents();
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.RemoveListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
        }

        /// <summary>
        /// Clearing Board lets the waits in PlaySingle skip or break out.
        /// </summary>
        public void OnGameControllerDestroy(GameControllerDestroyEvent e) {
            Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerDestroy({0})", e));
            Board = null;
        }

        protected override void OnCommandPlayerLoaded() {
            Log.Debug(String.Format("BoardCommandPlayer.OnCommandPlayerLoaded()"));
        }

        /// <summary>
        /// The controller is cast to Board outside the try, so a controller of another type throws
        /// here.
        /// </summary>
        void OnGameControllerInitialized(GameControllerInitializedEvent e) {
            Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerInitialized({0} State {1}", e, State));
            Board = (Boards.Board) (e.Controller);
            if (State == CommandPlayerState.Loaded) {
                State = CommandPlayerState.Ready;
            }
            // Only the first command after the header can trigger an automatic step. Errors from
            // deserializing or stepping are logged and not rethrown.
            if (State == CommandPlayerState.Ready && Index == IndexOffset && Commands.Count > Index) {
                Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerInitialized(e: {0}) this is the first CommandEvent, Index {1}", e, Index));
                try {
                    var json = Commands[Index];
                    Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerInitialized(e: {0}) Index {1}, json {2}", e, Index, json));
                    var commandEvent = DeserializeCommandEvent(json);
                    if (commandEvent != null) {
                        if (commandEvent.Flags.HasFlag(CommandPlayerFlags.AutoPlay)) {
                            Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerInitialized(e: {0}) CommandPlayerFlags.AutoPlay as first event. Stepping event now.", e));
                            Step();
                        } else {
                            Log.Debug(String.Format("BoardCommandPlayer.OnGameControllerInitialized(e: {0}) no CommandPlayerFlags.AutoPlay found as first event. This is OK.", e));
                        }
                    }
                } catch (Exception exception) {
                    Log.Error(String.Format("BoardCommandPlayer.OnGameControllerInitialized(e: {0}) failed to deserialize BoardMoveCommandEvent: {1}", e, exception));
                }
            }
        }

        public override IEnumerator PlaySingle(CommandEvent e) {
            // Without a board the command plays at once, with no settle wait.
            if (Board != null) {
                Log.Verbose(String.Format("BoardCommandPlayer.PlaySingle(e: {0}) Index {1}, Board.State", e, Index, Board.State));
                yield return StartCoroutine(Board.WaitFor(boardTriggers));
            }

            // Exact type check, so subclasses of the move event take the generic branch.
            if (e.GetType() == typeof(Boards.BoardMoveCommandEvent)) {
                var boardMoveCommandEvent = (Boards.BoardMoveCommandEvent) e;
                var duration = Duration;

                // set the default duration, from normal step-through play or snapshot jump
                if (boardMoveCommandEvent.From != null && boardMoveCommandEvent.Duration == 0f) {
                    boardMoveCommandEvent.Duration = duration;
                }
                else if (boardMoveCommandEvent.Duration == 0f && State == CommandPlayerState.Playing) { // only default during actual play
                    boardMoveCommandEvent.Duration = duration;
                }
                yield return base.PlaySingle(boardMoveCommandEvent);

            } else {
                yield return base.PlaySingle(e);
            }

            // Polls once per frame until the board settles, and stops early if the controller was
            // destroyed and Board cleared.
            if (Board != null) {
                while (!boardTriggers.Contains(Board.State)) {
                    yield return null;
                    if (Board == null) {
                        break;
                    }
                }
            }
        }

        protected override void OnCommandPlayerLoad(CommandPlayerLoadEvent e) {
            base.OnCommandPlayerLoad(e);
            // Acts only when the base load succeeded. Commands[Index] is the header and the next
            // entry is the game JSON, so starting at Index 0 reads Commands[1] and sets
            // IndexOffset to 2. A failed parse returns with Index and IndexOffset already
            // advanced.
            if (e.Handled) {
                Log.Debug(String.Format("BoardCommandPlayer.OnCommandPlayerLoad(e: {0})", e));
                Index++; // skip the game header
                var gameData = Commands[Index];
                Index++; // skip the game json
                IndexOffset = Index; // set the the index offset of the actual playback (excluding game header)
                string snapshotData;
                if (!Game.ParseSnapshot(gameData, out snapshotData)) {
                    Log.Error(String.Format("BoardCommandPlayer.OnCommandPlayerLoad(e: {0}) failed to parse header game data", e));
                    return;
                }
                this.Events.Raise(new Checkpoint.CheckpointLoadGameEvent { Handled = false, Data = snapshotData });
                // Raises the play command only when controller initialization is not skipped, and
                // uses the level id set by the snapshot load.
                if (!e.SkipControllerInitialization) {
                    this.Events.Raise(new GamePlayCommandEvent { Handled = false, ContentId = Game.Campaign.Level.Id });
                }
            }
        }

        /// <summary>
        /// Reports the board move event as the default event type to the base player.
        /// </summary>
        protected override Type GetDefaultEventType() {
            return typeof(Boards.BoardMoveCommandEvent);
        }
    }
}
