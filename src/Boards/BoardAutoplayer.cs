/*
 * Drives a board automatically by picking and issuing moves. A coroutine waits until the board is
 * ready or over. It then picks one of the board's moves, either at random or by simulating each
 * swap and scoring the matched tiles that are not already highlighted, and raises a move command
 * event for it. After each move it can pause for a randomized time, and level-up, new-level and
 * game-over events lengthen that pause through a shared wait counter. When a turn or level cap is
 * reached or the board reports game over, it appends a CSV row to autoplay.csv, then either resets
 * the game for another run or stops.
 */
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BRIREVAN.Boards {
    /// <summary>
    /// Groups tuning values for board animations: durations paired with ease types, scale factors
    /// for the highlight and cursor pulses, a fade target and a time scale.
    /// </summary>
    [Serializable]
    public class BoardAnimations {
        public float swapDuration = 1f;
        public AutoMotion.EaseType swapEaseType;
        public float moveDuration = 1f;
        public AutoMotion.EaseType moveEaseType;
        public float restoreDuration = 0.3f;
        public AutoMotion.EaseType restoreEaseType;
        public float clearDuration = 1f;
        public AutoMotion.EaseType clearEaseType;
        public float hintDuration = 0.8f;
        public AutoMotion.EaseType hintEaseType;
        public float highlightClearDuration = 1f;
        public AutoMotion.EaseType highlightClearEaseType;
        public float fadeToTarget = 0.2f;
        public float fadeToDuration = 0.5f;
        public AutoMotion.EaseType fadeToEaseType;
        public float highlightDuration = 0.5f;
        public float highlightScaleFactor = 1.1f;
        public AutoMotion.EaseType highlightEaseType;
        public float cursorPositionDuration = 0.2f;
        public float cursorPositionScaleFactor = 1.05f;
        public AutoMotion.EaseType cursorPositionEaseType;
        public float timeScale = 1f;
    }

    public class BoardAutoplayer : BRIREVAN.Events.EventHandler, BRIREVAN.Animations.IAnimation, IStoppable {
        /// <summary>
        /// When true, each move is followed by a wait of PauseDuration plus a random extra plus any
        /// delay added by event handlers before the loop continues.
        /// </summary>
        public bool FluidPlay = true;
        /// <summary>
        /// When true the move list is shuffled and its first entry is played; when false the greedy
        /// highlight-count scan chooses the move.
        /// </summary>
        public bool Randomize = true;
        public float PauseDuration;
        /// <summary>
        /// Caps checked after each pass; a value of zero or less disables that cap. With MaxLevel 3
        /// the run ends once Level.Number reaches 3.
        /// </summary>
        public int MaxTurns = 40;
        public int MaxLevel = 3;

        /// <summary>
        /// GenerateRandomSeeds gives each reset a fresh hex seed; SingleShot stops after the first
        /// ending instead of resetting the game.
        /// </summary>
        public bool GenerateRandomSeeds;
        public bool SingleShot;

        /// <summary>
        /// Each read calls GetRandomSeed and draws a new random value, so this is not a stored
        /// seed.
        /// </summary>
        public BRIREVAN.Random.SeedMetadata RandomSeed {
            get { return GetRandomSeed(); }
        }

        public Board Board { get; set; }

        public bool IsRunning {
            get { return GetIsRunning(); }
        }

        /// <summary>
        /// Throws if Board is unset; otherwise starts the autoplay loop as a coroutine on this
        /// component.
        /// </summary>
        public virtual void Play() {
            Log.Debug(String.Format("BoardAutoplayer.Play()"));
            if (Board == null) {
                throw new InvalidOperationException("Cannot play. Board is not initialized.");
            }
            StartCoroutine(AnimateAutoplay());
        }

        public virtual void Play(Board board) {
            Log.Debug(String.Format("BoardAutoplayer.Play(board: {0})", board));
            Board = board;
            Play();
        }

        /// <summary>
        /// Raises the stop event and clears running so the loop exits at its next check. With force
        /// it also halts every coroutine started by this component, including any Board.WaitFor the
        /// loop is waiting on.
        /// </summary>
        public virtual void Stop(bool force = true) {
            Log.Debug(String.Format("BoardAutoplayer.Stop(force: {0})", force));
            Events.Raise(new BoardAutoplayerStopEvent {Board = Board});
            running = false;
            if (force) {
                StopAllCoroutines();
            }
        }

        public virtual IEnumerator AnimateAutoplay() {
            Log.Debug(String.Format("BoardAutoplayer.AnimateAutoplay(), turn={0}", Game.Campaign.Level.Turn));

            Events.Raise(new BoardAutoplayerPlayEvent {Board = Board});

            // The CSV log sits in the data path and is only ever appended to here.
            var logFilename = Path.Combine(Settings.DataPath, "autoplay.csv");
            // The loop acts only once the board reaches one of these states.
            var boardTriggers = new List<BoardState> {BoardState.Ready, BoardState.GameOver};

            var from = new Coordinate();
            var to = new Coordinate();

            // These values are refreshed before each move, so a CSV row reports the level, turn
            // and seed of the last move played, not the state after the game ended or reset.
            var turn = Game.Campaign.Level.Turn;
            var level = Game.Campaign.Level.Number;
            var seed = Game.Campaign.Level.Seed;

            // Makes sure one CSV row is written per ending, even when the end check passes on
            // several iterations in a row.
            var gameOverPrinted = false;

            running = true;

            while (running) {
                yield return StartCoroutine(Board.WaitFor(boardTriggers));
                var moves = Board.Moves;
                // With no moves the loop goes straight to the end check and, if no end condition
                // holds, waits for the board again.
                if (moves.Count > 0) {
                    gameOverPrinted = false;
                    turn = Game.Campaign.Level.Turn;
                    level = Game.Campaign.Level.Number;
                    seed = Game.Campaign.Level.Seed;
                    var moveIndex = 0;
                    if (Randomize) {
                        moves.Shuffle();
                    } else {
                        // Greedy pick: for each move, copy every board token, swap the two end
                        // tokens, ask the board for matches, and count matched indices that are
                        // not already highlighted. The first move with the highest strictly
                        // positive count wins, and index 0 is used if none beats zero. Counts 0,
                        // 4, 4, 2 pick index 1.
                        var maxIndicesCount = 0;
                        for (var i = 0; i < moves.Count; i++) {
                            var move = moves[i];
                            // The first and last coordinates of a move are treated as the swapped
                            // pair.
                            from = move.First();
                            to = move.Last();
                            var fromKey = from.Key;
                            var toKey = to.Key;
                            var tokens = new Dictionary<string, BRIREVAN.Tokens.TokenSerializer>();
                            foreach (var k in Board.Tokens.Keys) {
                                tokens[k] = new BRIREVAN.Tokens.TokenSerializer(Board.Tokens[k]);
                            }
                            // Both sides are read from Board.Tokens rather than the copy, so the
                            // swap uses the original tokens.
                            tokens[fromKey] = new BRIREVAN.Tokens.TokenSerializer(Board.Tokens[toKey]);
                            tokens[toKey] = new BRIREVAN.Tokens.TokenSerializer(Board.Tokens[fromKey]);
                            var matches = Board.Matches(tokens);
                            var indices = matches.SelectMany(m => m).ToList();
                            // Intersect yields distinct values, so an index that appears in
                            // several matches counts fully on the left but only once on the right.
                            var highlightCount = indices.Count() - Board.HighlightedTiles.Intersect(indices).Count();
                            Log.Debug(
                                String.Format(
                                    "BoardAutoplayer.AnimateAutoplay() move candidate from={0}, to={1} with highlightCount={2} at index={3} and matches.Count={4}",
                                    from, to, highlightCount, i, matches.Count));
                            if (highlightCount > maxIndicesCount) {
                                Log.Debug(
                                    String.Format(
                                        "BoardAutoplayer.AnimateAutoplay() found move candidate from={0}, to={1} with highlightCount={2} at index={3}",
                                        from, to, highlightCount, i));
                                maxIndicesCount = highlightCount;
                                moveIndex = i;
                            }
                        }
                    }
                    var chosenMove = moves[moveIndex];
                    from = chosenMove.First();
                    to = chosenMove.Last();
                    Log.Debug(
                        String.Format(
                            "BoardAutoplayer.AnimateAutoplay() making move candidate from={0}, to={1} at moveIndex={2}",
                            from, to, moveIndex));
                    // The move is issued as an event with Handled false, leaving the actual move
                    // to whichever listener handles it.
                    Events.Raise(new BoardMoveCommandEvent {Handled = false, From = from, To = to});
                    if (FluidPlay) {
                        // The pause adds to whatever handlers have already queued. PauseDuration
                        // 0.5, a random 0.3 and a level-up's 5 give 5.8 of scaled frame time. The
                        // countdown stops at or below zero, so a small negative remainder is
                        // carried into the next wait.
                        waitDuration += PauseDuration;
                        waitDuration += UnityEngine.Random.Range(0.1f, 1f);
                        while (waitDuration > 0) {
                            waitDuration -= Time.deltaTime;
                            yield return null;
                        }
                    }
                }
                // Logs the last move as a line of coroutine code that could replay it.
                Log.Debug(
                    String.Format(
                        "BoardAutoplayer.AnimateAutoplay() TEST: yield return StartCoroutine(MoveToken(from: new Coordinate(\"{0}\"), to: new Coordinate(\"{1}\")));",
                        from, to));
                // The run ends when Stop was called, a turn or level cap is reached, or the board
                // is in game over.
                if (!running || (MaxTurns > 0 && Game.Campaign.Level.Turn >= MaxTurns) ||
                    (MaxLevel > 0 && Game.Campaign.Level.Number >= MaxLevel) ||
                    Board.State == BoardState.GameOver) {
                    if (!gameOverPrinted) {
                        // Columns are level, turn, score, seed and game state. Level, turn and
                        // seed come from the last move, while score and state are read now.
                        var output = String.Format("{0},{1},{2},{3},{4}\n", level, turn, Game.Campaign.Player.Score, seed,
                            Game.State);
                        Log.Debug(String.Format("BoardAutoplayer.AnimateAutoplay() writing content={0} to filename={1}",
                            output, logFilename));
                        File.AppendAllText(logFilename, output);
                        gameOverPrinted = true;
                    }
                    // Restart path: reset the game, optionally assign a new seed, wait for the
                    // board, then jump to level index 1, and the while loop carries on with the
                    // fresh game.
                    if (!SingleShot) {
                        Game.Reset();
                        if (GenerateRandomSeeds) {
                            Game.Campaign.Level.Seed = RandomSeed.Seed;
                        }
                        yield return StartCoroutine(Board.WaitFor(boardTriggers));
                        yield return StartCoroutine(Board.GotoLevelIndex(index: 1));
                        Log.Debug(
                            String.Format("BoardAutoplayer.AnimateAutoplay() Test: gone to level {0}",
                                Game.Campaign.Level));
                    } else {
                        // Waits for the board to settle, then stops without force so this
                        // coroutine can finish. The cleared running flag ends the loop.
                        yield return StartCoroutine(Board.WaitFor(boardTriggers));
                        Stop(force: false);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the current level, the score and the HUD's pebble and superstone counts and sprite
        /// names as assertion-style lines.
        /// </summary>
        public virtual void PrintLevelUpTestSummary() {
            Log.Debug(String.Format("BoardAutoplayer.PrintLevelUpTestSummary()"));
            var player = Game.Campaign.Player;
            var hud = (BRIREVAN.Huds.Zen.Hud) FindObjectOfType(typeof(BRIREVAN.Huds.Zen.Hud));
            Log.Debug(String.Format("BoardAutoplayer.AnimateAutoplay() TEST: // Summary from Level={0}",
                Game.Campaign.Level));
            Log.Debug(String.Format(
                "BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(invalidMoveCount == 0);"));
            Log.Debug(String.Format(
                "BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(hud.ActivePebbleCount == {0});",
                hud.ActivePebbleCount));
            Log.Debug(String.Format(
                "BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(hud.ActiveSuperstoneCount == {0});",
                hud.ActiveSuperstoneCount));
            Log.Debug(String.Format("BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(player.Score == {0});",
                player.Score));
            for (var i = 0; i < hud.ActivePebbleCount; i++) {
                Log.Debug(
                    String.Format(
                        "BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(hud.pebbles[{0}].sprite.name == \"{1}\");",
                        i, hud.pebbles[i].sprite.name));
            }
            for (var i = 0; i < hud.ActiveSuperstoneCount; i++) {
                Log.Debug(
                    String.Format(
                        "BoardAutoplayer.AnimateAutoplay() TEST: Assert.True(hud.superstones[{0}].sprite.name == \"{1}\");",
                        i, hud.superstones[i].sprite.name));
            }
        }

        /// <summary>
        /// Every listener added here is removed in UnsubscribeEvents, and the two lists must stay
        /// in step.
        /// </summary>
        public override void SubscribeEvents() {
            Log.Debug(String.Format("BoardAutoplayer.SubscribeEvents() this={0}", this));
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
            Events.AddListener<BoardGameOverEvent>(OnBoardGameOver);
            Events.AddListener<ApplicationStatusEvent>(OnStatus);
        }

        public override void UnsubscribeEvents() {
            Log.Debug(String.Format("BoardAutoplayer.UnsubscribeEvents() this={0}", this));
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
            Events.RemoveListener<BoardGameOverEvent>(OnBoardGameOver);
            Events.RemoveListener<ApplicationStatusEvent>(OnStatus);
        }

        protected virtual void OnStatus(ApplicationStatusEvent e) {
            Log.Debug(String.Format("BoardAutoplayer.OnStatus({0})", e));
            PrintLevelUpTestSummary();
        }

        protected virtual bool GetIsRunning() {
            return running;
        }

        /// <summary>
        /// Only NewLevel has an effect: it adds one to the pending wait.
        /// </summary>
        protected virtual void OnGameState(GameStateEvent e) {
            switch (e.State) {
                case GameState.New:
                    break;
                case GameState.Ready:
                    break;
                case GameState.LevelUp:
                    break;
                case GameState.NewLevel:
                    waitDuration++;
                    break;
                case GameState.GameOver:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds five to the pending wait, which the loop drains only when FluidPlay is on, and logs
        /// the summary.
        /// </summary>
        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e) {
            Log.Debug(String.Format("BoardAutoplayer.OnBoardLevelUp(e: {0})", e));
            waitDuration += 5;
            PrintLevelUpTestSummary();
        }

        /// <summary>
        /// Adds ten to the pending wait; in single-shot mode it also clears running so the loop
        /// ends after its current pass.
        /// </summary>
        protected virtual void OnBoardGameOver(BoardGameOverEvent e) {
            Log.Debug(String.Format("BoardAutoplayer.OnBoardGameOver(e: {0})", e));
            waitDuration += 10;
            if (SingleShot) {
                running = false;
            }
        }

        /// <summary>
        /// Draws an integer from hex 10000 up to but not including FFFFF, since the integer Range
        /// excludes its upper bound, and formats it as five upper-case hex digits.
        /// </summary>
        protected virtual BRIREVAN.Random.SeedMetadata GetRandomSeed() {
            Log.Debug(String.Format("BoardAutoplayer.GetRandomSeed()"));
            var seedMetadata = new BRIREVAN.Random.SeedMetadata();
            var lowerLimit = int.Parse(@"10000", NumberStyles.HexNumber);
            var upperLimit = int.Parse(@"FFFFF", NumberStyles.HexNumber);
            var seed = UnityEngine.Random.Range(lowerLimit, upperLimit);
            seedMetadata.Seed = seed.ToString("X");
            return seedMetadata;
        }

        // internal
        private bool running;
        /// <summary>
        /// Pending pause shared by the event handlers, which add to it, and the autoplay loop,
        /// which counts it down.
        /// </summary>
        float waitDuration;
    }
}
