/*
 * Runs a match board of tokens on tiles keyed "x:y", through setup, play and level changes.
 * Initialize builds its lookup tables in a fixed order. It then either loads tokens from JSON or
 * fills a fresh layout from each stack's spawn side, and AnimateStart brings the board to Ready.
 * Mouse polling in Update and token touch events both end in SelectedCoordinate, which on a
 * second, valid coordinate swaps two tokens and starts ResolveMove. ResolveMove leaves clearing
 * and refilling to a subclass's DoResolveMove, then picks level up, game over or Ready. The State
 * setter is the hub: each change adjusts Phase, token flags and the moved flag, then raises a
 * BoardStateEvent.
 */
using DG.Tweening;
using LitJson;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRIREVAN.Animations;
using BRIREVAN.Campaigns;
using BRIREVAN.Controllers;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Products;
using BRIREVAN.Players;
using BRIREVAN.Random;
using BRIREVAN.Tiles;
using BRIREVAN.Tokens;
using BRIREVAN.UI;

namespace BRIREVAN.Boards
{
    /// <summary>
    /// Board is the base class for manipulating a tile based board of movable game tokens.
    /// It's a GameController so it integrates into the game controller lifecycle.
    /// </summary>
    public abstract class Board : Controllers.Game.GameController, IJsonSerializable, IResetable, IBoard, Controllers.Game.IGameController
    {
        //
        // Events
        //

        // Your board instance can be referenced through Board.Instance
        // Make sure your board implementation sets this value at startup/OnEnable
        [NonSerialized]
        static public Board Instance;

        //
        // Public variables
        //

        // Enables use of HurryTokens
        public bool enableHurryTokens = false;

        /// <summary>
        /// Set by SetHurryTokens on each pickup. It is true only when enableHurryTokens is on and
        /// the picked-up token was still Moving, and false otherwise.
        /// </summary>
        [NonSerialized]
        public bool hurryTokens = false;

        // Overrides the default animations settings
        public BoardAnimations animations = null;

        // Overrides the default prefabs
        public BoardPrefabs prefabs = null;

        //
        // Private variables
        //

        private BoardState state = BoardState.New;
        /// <summary>
        /// Axis of the most recent swap. Swap sets File when both coordinates share x and Rank
        /// otherwise, and Reset puts it back to File. Matches reads it to decide whether the column
        /// regions (indices 0–3) or the row regions (4–7) are checked first.
        /// </summary>
        [NonSerialized]
        public BoardAxis lastMove = BoardAxis.File;
        /// <summary>
        /// Backing field for Phase. Most changes arrive through SetState, which maps states such as
        /// Ready, Select, Resolve and LevelUp onto phases.
        /// </summary>
        private BoardPhase phase = BoardPhase.None;

        /// <summary>
        /// Gesture intent during a swipe. OnSwipe chooses it from the current State, and OnSwipeEnd
        /// acts on it and then resets it to None.
        /// </summary>
        private SwipeAction swipeAction = SwipeAction.None;
        /// <summary>
        /// Set at the end of each swipe: left or right swipes become East, and every other
        /// direction becomes North.
        /// </summary>
        private Compass swipeDirection = Compass.North;

        /// <summary>
        /// True for keyboard and controller input and false for mouse, as set through
        /// ConfigureInputMode. NeedsCursor reports it only while CanHandleInput holds.
        /// </summary>
        protected bool needsCursor = false;

        /// <summary>
        /// Set when State becomes Moving (a swap has started) and cleared when it becomes Resolved.
        /// OnCoordinateSelectionRemove uses it to decide whether an emptied selection returns to
        /// Selecting or to Ready.
        /// </summary>
        private bool moved;
        /// <summary>
        /// True after Initialize builds a fresh layout rather than loading JSON. It decides whether
        /// tutorial tip settings are removed, whether a checkpoint save is raised, and the default
        /// for the token fly-in in AnimateStart.
        /// </summary>
        protected bool newGame;
        /// <summary>
        /// Rewired player 0. It is taken in Start when ReInput is ready, and otherwise looked up in
        /// Update until found.
        /// </summary>
        protected Rewired.Player input;

        // the current possible moves (recalculated each turn)
        protected Dictionary<string, List<Coordinate>> possibleMoves = null;

        //
        // Coordinate system & associated indices (ranks/files/stacks)
        //

        // all the tiles in use (available to place a game token into)
        public Dictionary<string, Tile> tiles = null;

        // each stack is 4 tiles, the first tile is the stack spawn point
        public List<BoardStack> stacks = null;

        /// <summary>
        /// Board size in tiles. CreateRanks, CreateFiles and ToString walk 0..width-1 by
        /// 0..height-1 and keep only keys found in ActiveTiles.
        /// </summary>
        [NonSerialized]
        public int width = 8;

        [NonSerialized]
        public int height = 8;

        /// <summary>
        /// Reused by every Matches call: it is cleared at the start of each call and returned
        /// itself, so a caller holding an earlier result sees it replaced by the next call.
        /// </summary>
        protected List<List<string>> _matches = new List<List<string>> { };

        /// <summary>
        /// Same sharing as _matches: GetMoves clears and refills this one list on every read of
        /// Moves.
        /// </summary>
        protected List<List<Coordinate>> _moves = new List<List<Coordinate>>();

        [NonSerialized]
        public int tileSize = 100;

        //
        // Lifecycle methods
        //

        // Setting this updates the board immediately
        public BoardState State
        {
            get { return this.GetState(); }
            // Reading returns the backing field. Assigning goes through SetState, which ignores a
            // value equal to the current one; otherwise it updates Phase, token flags and the
            // moved flag before raising BoardStateEvent.
            set { this.SetState(value); }
        }

        // Setting this updates the board immediately
        public BoardPhase Phase
        {
            get { return this.GetPhase(); }
            // SetPhase raises BoardPhaseEvent only when the phase actually changes.
            set { this.SetPhase(value); }
        }

        public SwipeAction SwipeAction
        {
            get { return this.GetSwipeAction(); }
            // SetSwipeAction stores the value without raising any event.
            set { this.SetSwipeAction(value); }
        }

        public Compass SwipeDirection
        {
            get { return this.GetSwipeDirection(); }
            set { this.SetSwipeDirection(value); }
        }

        public bool NeedsCursor
        {
            // Reads as false whenever CanHandleInput fails, whatever needsCursor holds. Setting it
            // also shows or hides the cursor right away.
            get { return this.GetNeedsCursor(); }
            set { this.SetNeedsCursor(value); }
        }

        /// <summary>
        /// Read from Game.Campaign.Rules on each access, so it needs a loaded campaign. Flags such
        /// as MoveValidation, SwapInMatchAreaOnly, ManualSelection and HighlightMatchingRegion
        /// steer move checks, touch areas and resolution.
        /// </summary>
        public GameRules Rules => GetGameRules();

        public ICampaign Campaign
        {
            get { return Game.Campaign; }
        }

        public ILevel Level
        {
            // Needs Game and Game.Campaign to be set; of these accessors, only Player checks for
            // null.
            get { return Game.Campaign.Level; }
        }

        public IPlayer Player
        {
            get
            {
                // Returns null when there is no Game or no Campaign, instead of throwing.
                if (Game == null)
                {
                    return null;
                }
                if (Game.Campaign == null)
                {
                    return null;
                }
                return Game.Campaign.Player;
            }
        }

        /// <summary>
        /// Reset to false in OnEnable. When true, HandleInput accepts presses on all ActiveTiles
        /// and OnTokenTouchDown lets any token be touched, ignoring the region rules.
        /// </summary>
        public bool EditorMode { get; set; }

        /// <summary>
        /// Reset to false in OnEnable. When true, Update drops input for local and remote players
        /// unless NetworkManager.IsOwner accepts the player.
        /// </summary>
        public bool Networked { get; set; }

        public List<List<Coordinate>> Moves
        {
            // Rebuilt on every read into the shared _moves list, by filtering PossibleMoves
            // through ValidMove.
            get { return GetMoves(); }
        }

        public Dictionary<string, List<Coordinate>> PossibleMoves
        {
            get { return GetPossibleMoves(); }
        }

        public string TokenAsset
        {
            // Pool key for token objects: the product code followed by "/Token".
            // ObjectPool.CreatePool in Initialize and ObjectPool.Spawn in CreateToken both use it,
            // so they name the same pool.
            get { return Product.ProductCode + "/Token"; }
        }

        // gameObjects available from pool are Token
        public Dictionary<string, Token> Tokens { get; set; }
        /// <summary>
        /// Ranks[y] holds the active keys of row y in increasing x, and Files[x] holds column x in
        /// increasing y. Both are indexed by coordinate value, not by position in ActiveTiles.
        /// </summary>
        public List<List<string>> Ranks { get; set; }
        public List<List<string>> Files { get; set; }
        /// <summary>
        /// Every key that holds a token on a full board, built in CreateStacks as the sorted union
        /// of all stack tiles. AreTokensReady, WaitForTokens and Deserialize compare token counts
        /// against it.
        /// </summary>
        public List<string> ActiveTiles { get; set; }
        /// <summary>
        /// Keys currently highlighted. HighlightRegion's Union keeps it free of duplicates, and
        /// Writer saves it so highlights survive a checkpoint.
        /// </summary>
        public List<string> HighlightedTiles { get; set; }
        /// <summary>
        /// The eight four-tile lines where matches are checked, from CreateRegions. MatchRegion is
        /// their union (the central 4x4), and MoveRegion adds one tile beyond each side of it.
        /// </summary>
        public List<List<string>> MatchRegions { get; set; }
        public List<string> MatchRegion { get; set; }
        public List<string> MoveRegion { get; set; }

        /// <summary>
        /// Alpha that ChangeTokenAlpha gives to tokens outside the active area (MatchRegion or
        /// MoveRegion, depending on the rules); tokens inside fade to 1.
        /// </summary>
        public float tokenInactiveAlpha = 0.2f;

        public CoordinateSelection CoordinateSelection { get; set; }

        public bool Moved
        {
            get { return moved; }
        }

        // Select a token at a particular Coordinate
        //
        // three cases,
        //  1) the coordinate has already been selected (deselect it)
        //  2) nothing has been selected yet (select this coordinate)
        //  3) another coordinate has been selected (perform the move if valid, otherwise deselect all)
        public Coordinate SelectedCoordinate(Coordinate value)
        {
            // The cursor always jumps to the touched coordinate and is shown, whichever branch
            // follows. The marker is the selection: it is visible exactly while a coordinate is
            // selected, which is what SelectedCoordinate() reports. Only the new-selection branch
            // returns a coordinate; the other two return null.
            Log.Debug(String.Format("Board.SelectedCoordinate({0})", value));

            Cursor.Coordinate = value;
            Cursor.Visible = true;

            // deselect the same token (we have clicked the same token twice and are now deselecting it)
            if (SelectedCoordinate() == value)
            {
                Log.Debug(String.Format("Board.SelectedCoordinate() selected the same token, clearing selection"));
                // The sound event carries SoundOn false for a deselect or a finished second pick,
                // and true for a fresh pick.
                Events.Raise(new BoardTokenSoundEvent
                             {
                                 Board      = this,
                                 Coordinate = value,
                                 SoundOn    = false
                             });

                HideSelectors();

                if (Phase == BoardPhase.Move)
                {
                    // Dropping the selection in the Move phase takes the board from Move back to
                    // Ready, which re-marks moveable tokens through SetState.
                    State = BoardState.Ready;
                }
            }

            // select a new token
            else if (SelectedCoordinate() == null)
            {
                Log.Debug(String.Format("Board.SelectedCoordinate() new marker position"));
                Marker.Coordinate = value;
                Marker.Visible    = true;
                Events.Raise(new BoardTokenSoundEvent
                             {
                                 Board      = this,
                                 Coordinate = value,
                                 SoundOn    = true
                             });

                if (Phase == BoardPhase.Move)
                {
                    // Entering State Move is what OnTokenTouchUp checks before it looks for a drop
                    // target, so this step enables drag-to-swap.
                    State = BoardState.Move;
                }
                
                return Marker.Coordinate;
            }

            // (we've recently selected a token and now we're selecting a new one)
            else
            {
                // Outside the Move phase a second coordinate does nothing here, and the marker
                // stays where it was.
                if (Phase == BoardPhase.Move)
                {
                    Events.Raise(new BoardTokenSoundEvent
                                 {
                                     Board      = this,
                                     Coordinate = value,
                                     SoundOn    = false
                                 });

                    HideSelectors();

                    // ValidMove only accepts pairs listed in PossibleMoves, in either order.
                    // Example: marker at 3:3 and value 3:2 match the cached key "3:3,3:2" and give
                    // Swap, while 3:3 and 5:3 match nothing and give None.
                    BoardMove valid = ValidMove(Marker.Coordinate, value);

                    if (valid != BoardMove.None)
                    {
                        Log.Debug(String.Format("Board.SelectedCoordinate() calling move"));
                        Move(Marker.Coordinate, value, valid);

                        // With ManualSelection the swap is left unresolved, so something else,
                        // such as AdvancePhase in the Select phase, has to start ResolveMove.
                        if (!Rules.HasFlag(GameRules.ManualSelection))
                        {
                            StartCoroutine(ResolveMove());
                        }
                    }
                    else
                    {
                        Log.Debug(String.Format("Board.SelectedCoordinate() invalid move"));

                        // Either token may be absent, so the invalid-move event can carry null for
                        // FromToken or ToToken.
                        Token from = null;

                        if (Tokens.ContainsKey(Marker.Coordinate.Key))
                        {
                            from = Tokens[Marker.Coordinate.ToString()];
                        }

                        Token to = null;

                        if (Tokens.ContainsKey(value.Key))
                        {
                            to = Tokens[value.ToString()];
                        }

                        Events.Raise(new BoardInvalidMoveEvent
                                     {
                                         Board     = this,
                                         From      = Marker.Coordinate,
                                         To        = value,
                                         FromToken = from,
                                         ToToken   = to
                                     });

                        HideSelectors();

                        State = BoardState.Ready;
                    }
                }
            }

            return null;
        }

        public Coordinate SelectedCoordinate(Vector2 value)
        {
            // Wraps the position in a Coordinate and reuses the main overload; the parameterless
            // overload is the getter.
            return (SelectedCoordinate(new Coordinate(value))); // b/c getter and setter but different return types
        }

        // the currently selected coordinate or NULL if none is selected
        public Coordinate SelectedCoordinate()
        {
            // The marker's visibility, not its coordinate, decides whether anything is selected,
            // so HideSelectors also clears the selection.
            if (Marker.Visible)
            {
                return (Marker.Coordinate);
            }

            return null;
        }

        public Selector Cursor { get; set; }
        public Selector Marker { get; set; }

        public BoardAutoplayer Autoplayer { get; set; }

        protected override void OnEnable()
        {
            // Sets Instance so other code can reach this board, and clears EditorMode and
            // Networked so every enable starts as a plain local board.
            Log.Debug(string.Format("Board.OnEnable()"));

            Instance = this;
            EditorMode = false;
            Networked = false;

            // SubscribeEvents attaches handlers to CoordinateSelection, so the selection object
            // has to exist before subscription happens.
            CreateCoordinateSelection();

            // SetState ignores a value equal to the current one, and state starts as New, so on a
            // first enable this raises no event. After a later re-enable it returns the board to
            // New and Phase to None.
            State = BoardState.New;

            base.OnEnable();
        }

        public override void SubscribeEvents()
        {
            Log.Debug(String.Format("Board.SubscribeEvents()"));
            // Each listener added here is removed one-for-one in UnsubscribeEvents, so a new
            // handler needs a matching removal there.
            CoordinateSelection.OnAdd += OnCoordinateSelectionAdd;
            CoordinateSelection.OnRemove += OnCoordinateSelectionRemove;
            Events.AddListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
            Events.AddListener<BoardPickupEvent>(OnBoardPickup);
            Events.AddListener<TokenSetOwnerEvent>(OnTokenSetOwner);
            Events.AddListener<TokenTouchUpEvent>(OnTokenTouchUp);
            Events.AddListener<TokenTouchDownEvent>(OnTokenTouchDown);
            Events.AddListener<InputModeChangeEvent>(OnInputModeChange);
            Events.AddListener<BoardScoreBonusDoneEvent>(OnBoardScoreBonusDone);
            Events.AddListener<Checkpoint.CheckpointLoadControllerEvent>(OnCheckpointLoadController);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(String.Format("Board.UnsubscribeEvents()"));
            CoordinateSelection.OnAdd -= OnCoordinateSelectionAdd;
            CoordinateSelection.OnRemove -= OnCoordinateSelectionRemove;
            Events.RemoveListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
            Events.RemoveListener<BoardPickupEvent>(OnBoardPickup);
            Events.RemoveListener<TokenSetOwnerEvent>(OnTokenSetOwner);
            Events.RemoveListener<TokenTouchUpEvent>(OnTokenTouchUp);
            Events.RemoveListener<TokenTouchDownEvent>(OnTokenTouchDown);
            Events.RemoveListener<InputModeChangeEvent>(OnInputModeChange);
            Events.RemoveListener<BoardScoreBonusDoneEvent>(OnBoardScoreBonusDone);
            Events.RemoveListener<Checkpoint.CheckpointLoadControllerEvent>(OnCheckpointLoadController);
        }

        //
        // MonoBehaviour lifecyle
        //

        public void Start()
        {
            Log.Debug(string.Format("Board.Start()"));
            // ReInput may not be ready yet; Update retries the lookup while input is still null.
            if (ReInput.isReady)
            {
                input = ReInput.players.GetPlayer(0);
            }

            // This board's own OnCheckpointLoadController ignores the event while Handled is
            // false. It calls Initialize only when it receives the event with Handled set, so the
            // board is built from that answer rather than here.
            Events.Raise(new Checkpoint.CheckpointLoadControllerEvent
                         {
                             Handled = false
                         });
        }

        public IEnumerator AnimateStart()
        {
            Log.Debug(string.Format("Board.AnimateStart()"));

            // An explicit "animateTokens" level parameter wins. It is read with bool.Parse, so it
            // must be "true" or "false" (any case), or a FormatException follows. Without it,
            // freshly laid-out boards animate and loaded checkpoints do not.
            bool animateTokens = false;
            Dictionary<string, string> parameters = Game.LoadLevelParams;

            if (parameters != null && parameters.ContainsKey("animateTokens"))
            {
                animateTokens = bool.Parse(parameters["animateTokens"]);
                Log.Debug(string.Format("Board.Start() animateTokens={0}", animateTokens));
            }
            else
            {
                animateTokens = newGame;
            }

            yield return StartCoroutine(AnimateNewBoard(animateTokens: animateTokens));

            // AnimateNewBoard only starts the token moves. This waits with allowMoving false, so
            // every token has fully settled before Ready is set and the initialized event goes
            // out.
            if (!AreTokensReady(false))
            {
                Log.Debug(String.Format("Board.Start(), tokens are NOT ready, waiting..."));
                yield return StartCoroutine(WaitForTokens(false));
            }

            Log.Debug(String.Format("Board.Start() tokens are ready"));
            // Ready sets Phase to Move and marks moveable tokens via SetState.
            State = BoardState.Ready;

            Events.Raise(new GameControllerInitializedEvent
                         {
                             Controller = this
                         });
        }

        public void Initialize(string json)
        {
            Log.Verbose(String.Format("Board.Initialize(json: {0})", json));

            // newGame starts false and becomes true on either path that builds a fresh layout: a
            // failed load, or no JSON at all.
            newGame = false;

            // object pool is required
            if (ObjectPool == null)
            {
                Log.Error(String.Format("Board.Initialize() ObjectPool not found, did it get attached to the scene?"));
            }

            // side effects from previous board
            if (Tokens != null)
            {
                // Tokens from an earlier Initialize are recycled to the pool before CreateTokens
                // replaces the dictionary.
                Clear();
            }

            // make sure 2 boards worth of tokens are in the pool before continuing
            ObjectPool.CreatePool(TokenAsset, 52);

            // build the runtime state
            CreateTokens();
            // The order of these builders matters. CreateRanks and CreateFiles filter by
            // ActiveTiles, which CreateStacks builds. Reset below needs the selectors, the tiles
            // dictionary, MatchRegion and HighlightedTiles from CreateRegions, and the stacks for
            // spawn points.
            CreateSelectors();
            CreateTileDictionary();
            CreateStacks();
            CreateRegions();
            CreateRanks();
            CreateFiles();
            // No mode is passed, so cursor visibility follows Game.InputMode.
            ConfigureInputMode();

            // reset to known state
            Reset();

            // if we have parameters
            if (!string.IsNullOrEmpty(json))
            {
                // load from serialized data
                if (Deserialize(json) == false)
                {
                    // The failed load may have left some tokens behind; CreateInitialLayout starts
                    // with Clear, so they are recycled before the random layout is built.
                    // Level.Reset runs before Reset, so CreateSpawnPoints reads the spawn points
                    // after the level itself has been reset.
                    Log.Error(String.Format("Board.Initialize() Deserialize() failed, resetting board to known state"));
                    Level.Reset();
                    Reset();

                    // random state
                    CreateInitialLayout();

                    // not a checkpoint load
                    newGame = true;
                }
            }
            else
            {
                // bag was emptied and this is a new game
                Log.Debug(
                          String.Format("Board.Initialize() no json supplied. Level.ShuffleBag {0}, ActiveTiles.Count {1}", Level.ShuffleBag,
                                        ActiveTiles.Count));

                // When a SingleShot bag holds fewer tokens than there are active tiles (48 with
                // the base stacks), the level and board are reset before the layout is built.
                // FillStack stops spawning once a SingleShot bag is empty.
                if (Level.ShuffleBag != null)
                {
                    if (Level.ShuffleBag.contents.Count < ActiveTiles.Count)
                    {
                        if (Level.ShuffleBag.mode == ShuffleBagMode.SingleShot)
                        {
                            Log.Warning(
                                        String.Format("Board.Initialize() board started empty SingleShot shufflebag, resetting board to known state"));
                            Level.Reset();
                            Reset();
                        }
                    }
                }

                // random state
                CreateInitialLayout();

                // not a checkpoint load
                newGame = true;
            }

            // start fresh, no longer accepting hints
            if (newGame)
            {
                Log.Verbose(String.Format("Board.Initialize() deleting tutorial tips settings key"));
                Settings.Remove(SettingsKey.ViewedTutorialTips);
            }

            Events.Raise(new GameControllerInitializeEvent
                         {
                             Controller = this
                         });

            if (newGame)
            {
                // Only fresh layouts raise a checkpoint save here; loads from JSON do not.
                Events.Raise(new Checkpoint.CheckpointSaveEvent
                             {
                                 Handled = false
                             });
            }

            // Started but not awaited: Initialize returns while tokens are still flying in, and
            // Ready comes later from AnimateStart.
            StartCoroutine(AnimateStart());
        }

        // have the match values in the highlighted tiles?
        public virtual bool IsMatchRegionHighlighted()
        {
            // true if the highlighted tiles are exactly the tiles of the match region
            return (HighlightedTiles.Count == MatchRegion.Count && !HighlightedTiles.Except(MatchRegion).Any());
        }

        // free memory
        public void OnDestroy()
        {
            // Selectors are destroyed outright and the token and tile dictionaries emptied. Token
            // objects themselves are not returned to the pool here, unlike in Clear.
            Log.Debug(String.Format("Board.OnDestroy()"));

            if (Cursor != null)
            {
                DestroyImmediate(Cursor.gameObject);
                Cursor = null;
            }

            if (Marker != null)
            {
                DestroyImmediate(Marker.gameObject);
                Marker = null;
            }

            if (Tokens != null)
            {
                Tokens.Clear();
                Tokens = null;
            }

            if (tiles != null)
            {
                tiles.Clear();
                tiles = null;
            }

            Events.Raise(new GameControllerDestroyEvent
                         {
                             Controller = this
                         });
        }

        //
        // Token methods
        //

        // if there are missing tiles or any of the tokens are not done with their movement return false
        public bool AreTokensReady(bool allowMoving = true)
        {
            // A missing token anywhere (count below ActiveTiles) means not ready, whatever the
            // states. Example: during a refill with 47 of 48 tokens placed, this returns false
            // even if all 47 are Ready.
            if (Tokens.Count != ActiveTiles.Count)
            {
                return false;
            }
            
            // allowMoving true counts Moving as settled, which lets resolution begin while tokens
            // are still sliding; false demands that every token be Ready.
            if (allowMoving)
            {
                foreach ( var entry in Tokens) {
                    Token token = entry.Value;
                    if (token.State != TokenState.Ready && token.State != TokenState.Moving)
                    {
                        return false;
                    }
                }
            }
            else
            {
                foreach ( var entry in Tokens) {
                    Token token = entry.Value;
                    if (token.State != TokenState.Ready)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // subclass override this to use a subclass of CoordinateSelection
        protected virtual void CreateCoordinateSelection()
        {
            // Subclasses override this to supply their own selection type. The 4 passed here goes
            // straight to the CoordinateSelection constructor.
            CoordinateSelection = new CoordinateSelection(4);
        }

        // subclass override this to implement initial board layout
        protected virtual void CreateInitialLayout()
        {
            // Starts from an empty board, optionally applies a fixed layout file, then tops up
            // spawn-side tiles and the match regions. Tokens placed by the layout stay where they
            // are, because FillStack only fills keys with no token.
            Log.Debug(String.Format("Board.CreateInitialLayout() Level={0}", Level));
            Clear();

            // dynamic initial layout?
            if (!string.IsNullOrEmpty(Level.Layout))
            {
                string filename = Level.Layout;

                // absolute filepath to file on disk
                string filedata = null;
                // Level.Layout is first treated as a path on disk and otherwise as a TextAsset
                // under the campaign's Resources path. A missing resource gives null from
                // Resources.Load here, which leaves filedata empty and logs the error below.
                if (File.Exists(filename))
                {
                    filedata = File.ReadAllText(filename);
                }

                // file in the resources folder
                else
                {
                    filename = String.Join("/", new List<string> { Campaign.Path, Level.Layout }.ToArray());
                    var layoutAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
                    if (layoutAsset != null)
                    {
                        filedata = layoutAsset.text;
                    }
                }

                if (!string.IsNullOrEmpty(filedata))
                {
                    Log.Debug(
                              String.Format("Board.CreateInitialLayout() loaded layout at filename={0}",
                                            filename));

                    // The result is not checked; the fills below complete the board around
                    // whatever tokens the layout placed.
                    Deserialize(filedata);
                }
                else
                {
                    Log.Error(
                              String.Format("Board.CreateInitialLayout() failed to load layout at filename={0}",
                                            filename));
                }
            }

            // manually reset/refill all level spawn points
            foreach (SpawnPoint spawnPoint in Level.SpawnPoints)
            {
                Log.Verbose(String.Format("Board.CreateInitialLayout() spawnPoint={0}", spawnPoint));
                // Each spawn point's Id has to be the first tile key of some stack, since
                // FindStack(Coordinate) only matches index 0.
                BoardStack stack = FindStack(new Coordinate(spawnPoint.Id));

                // force a fill from start to stop
                Coordinate start = new Coordinate(stack.Tiles[0]);
                // With start at Tiles[0] and stop at Tiles[1], FillStack skips indices 3 and 2 and
                // fills only the two outer tiles. Example: for the stack 2:0..2:3 it fills 2:1 and
                // then 2:0, spawning each token at 2:-1.
                Coordinate stop = new Coordinate(stack.Tiles[1]);
                FillStack(stack, false, start, stop);
            }

            // fill the match regions of the board
            Fill(false);
        }

        // reset board spawn points state
        protected virtual void CreateSpawnPoints()
        {
            Log.Debug(String.Format("Board.CreateSpawnPoints()"));
            foreach (SpawnPoint spawnPoint in Level.SpawnPoints)
            {
                Log.Debug(String.Format("Board.CreateSpawnPoints() spawnPoint={0}", spawnPoint));
                // Gives the stack whose first tile is the spawn point's Id that spawn point's
                // shuffle bag. NextToken draws from this bag when the stack spawns tokens.
                BoardStack stack = FindStack(new Coordinate(spawnPoint.Id));
                stack.ShuffleBag = spawnPoint.ShuffleBag;
            }
        }

        // shuffle the visible tokens
        public void Randomize()
        {
            Log.Debug(String.Format("Board.Randomize()"));

            // Keys stay fixed and only the token objects move: each key takes the shuffled token
            // that moves onto it.
            Dictionary<string, Token> shuffled = Tokens.Shuffle();
            // Example: with keys [a, b] and shuffled tokens [Tb, Ta], key a gets Tb and animates
            // it to a's position, and key b gets Ta. Each token is also faded according to the
            // area its new key lies in.
            for (var i = 0; i < Tokens.Count; i++)
            {
                // keys and tokens are tracked on their own
                var key = Tokens.ElementAt(i).Key;
                Token token = Tokens[key];

                // we need to swap the tokens, and not move the keys
                token = shuffled.Values.ElementAt(i);
                Tokens[key] = token;

                Coordinate atPosition = new Coordinate(key);
                ChangeTokenAlpha(token, atPosition, true);
                token.Move(atPosition.Position);
            }
        }

        public virtual void Reset()
        {
            Log.Debug(String.Format("Board.Reset()"));
            // Restores per-level runtime state but not the tokens: the axis, highlights and
            // selectors, plus the stack shuffle bags from the current level's spawn points.
            lastMove = BoardAxis.File;

            HighlightClear();
            HideSelectors();
            // Parks both selectors at position (2, 2), which is tile 2:2, the lower-left corner of
            // the central match area.
            MoveSelectors(new Vector2(2, 2));
            CreateSpawnPoints();
        }

        public string Serialize(bool prettyPrint = true)
        {
            Log.Debug(String.Format("Board.Serialize()"));

            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = prettyPrint;
            // Opens the outer object here; Serialize(JsonWriter) closes it, so callers that pass
            // their own writer must already have opened it.
            writer.WriteObjectStart();

            return (Serialize(writer));
        }

        public string Serialize(JsonWriter writer)
        {
            // Writer adds this board's properties into the open object. Overriding Writer is how a
            // subclass adds its own properties, and it must leave the outer object open.
            writer = Writer(writer);
            writer.WriteObjectEnd();

            return (writer.ToString());
        }

        public virtual JsonWriter Writer(JsonWriter writer)
        {
            if (Tokens != null)
            {
                if (Tokens.Count > 0)
                {
                    TokenSerializer tokenSerializer = new TokenSerializer();
                    writer.WritePropertyName("tokens");
                    writer.WriteObjectStart();

                    // Tokens are written in ActiveTiles order (sorted keys), one object per key.
                    // Example output:
                    // {"tokens":{"0:2":{...},"0:3":{...},...},"highlightedTiles":["2:2","2:3"]}.
                    foreach (string key in ActiveTiles)
                    {
                        if (!Tokens.ContainsKey(key))
                        {
                            Log.Error(String.Format("Board.Writer() failed to find token with key {0}", key));
                            // The loop stops at the first key without a token; the written token
                            // count is then smaller than ActiveTiles, and Deserialize rejects such
                            // data.
                            break;
                        }

                        tokenSerializer.Initialize(Tokens[key]);

                        writer.WritePropertyName(key);
                        writer.WriteObjectStart();
                        writer = tokenSerializer.Writer(writer);
                        writer.WriteObjectEnd();
                    }

                    writer.WriteObjectEnd();
                }
            }

            // board highlights
            if (HighlightedTiles != null)
            {
                if (HighlightedTiles.Count > 0)
                {
                    // Sorting the live list gives a stable order in the output.
                    HighlightedTiles.Sort();
                    writer.WritePropertyName("highlightedTiles");
                    writer.WriteArrayStart();

                    for (var i = 0; i < HighlightedTiles.Count; i++)
                    {
                        writer.Write(HighlightedTiles[i]);
                    }

                    writer.WriteArrayEnd();
                }
            }

            return (writer);
        }

        // NOTE: this can throw exceptions in weird spots
        // let the caller handle the restore failure condition
        public virtual bool Deserialize(string json)
        {
            Log.Debug(String.Format("Board.Deserialize()"));

            // Any exception from parsing or from the JsonData overload, including the token-count
            // mismatch, is logged and turned into false, so callers only need the return value.
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    throw new InvalidOperationException("json string is empty or null");
                }

                JsonData data = JsonMapper.ToObject(json);
                result = Deserialize(data);
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Board.Deserialize() failed with {0}", ex.ToString()));
            }

            return (result);
        }

        // load board level state from JSON
        public virtual bool Deserialize(JsonData data)
        {
            // update tokens
            if (data.Keys.Contains("tokens"))
            {
                // With no Tokens dictionary the token data is skipped, but highlights are still
                // applied and true is returned.
                if (Tokens != null)
                {
                    JsonData tokensData = data["tokens"];
                    // The saved board must cover exactly the active tiles. A count mismatch throws
                    // before Clear runs, so the current tokens are untouched in that case.
                    if (tokensData.Count != ActiveTiles.Count)
                    {
                        throw new
                            InvalidOperationException(
                                                      string.Format(
                                                                    "JSON data token.count={0} does not match ActiveTiles.Count={1}",
                                                                    tokensData.Count,
                                                                    ActiveTiles.Count));
                    }

                    Clear();

                    foreach (string key in tokensData.Keys)
                    {
                        // Each token is spawned from the pool and rebuilt from its own JSON text;
                        // its key gives the tile.
                        Token token = CreateToken(new TokenSerializer(tokensData[key].ToJson()));

                        Coordinate atPosition = new Coordinate(key);

                        // set this ASAP or the pools can be blank if we're still being initialized
                        token.transform.parent = transform;
                        token.transform.localPosition =
                            new Vector3(atPosition.Position.x, atPosition.Position.y,
                                        0);                                           // make sure the token is where it should be
                        // Setting both localPosition and Location matches what MoveToken does for
                        // moves without animation.
                        token.Location = new Vector3(atPosition.Position.x, atPosition.Position.y, 0);
                        Tokens[key] = token;
                        // Faded at once (no animate flag), according to whether the key is inside
                        // the active area.
                        ChangeTokenAlpha(token, atPosition);
                    }
                }
            }
            else
            {
                // Without a "tokens" property nothing is changed, and the load counts as failed.
                return false;
            }

            // update highlights
            if (HighlightedTiles != null)
            {
                // Highlights are cleared even when the data has none, so a load always replaces
                // the previous highlight set.
                HighlightClear();

                if (data.Keys.Contains("highlightedTiles"))
                {
                    JsonData highlightData = data["highlightedTiles"];
                    for (var i = 0; i < highlightData.Count; i++)
                    {
                        HighlightedTiles.Add((string)highlightData[i]);
                    }

                    // HighlightedTiles is passed as its own region: Union with itself removes
                    // duplicates, and each listed tile is switched on.
                    HighlightRegion(HighlightedTiles);
                }
            }

            return true;
        }

        protected virtual void CreateTokens()
        {
            // Initialize calls this after recycling the old tokens, so a subclass can set up its
            // own dictionary here.
            Tokens = new Dictionary<string, Token>();
        }

        protected virtual void CreateSelectors()
        {
            // create cursor
            var asset = Instantiate(prefabs.cursor);
            // Both selectors are built from prefabs and take the board's cursor animation
            // settings, so prefabs and animations must be assigned before Initialize runs.
            Cursor = asset.GetComponent<Selector>();
            Cursor.transform.parent = transform;
            Cursor.Position = Vector2.zero;
            Cursor.animations.cursorPositionDuration = animations.cursorPositionDuration;
            Cursor.animations.cursorPositionScaleFactor = animations.cursorPositionScaleFactor;
            Cursor.animations.cursorPositionEaseType = animations.cursorPositionEaseType;

            // create marker
            asset = Instantiate(prefabs.marker);
            Marker = asset.GetComponent<Selector>();
            Marker.transform.parent = transform;
            Marker.Position = Vector3.zero;
            Marker.animations.cursorPositionDuration = animations.cursorPositionDuration;
            Marker.animations.cursorPositionScaleFactor = animations.cursorPositionScaleFactor;
            Marker.animations.cursorPositionEaseType = animations.cursorPositionEaseType;
        }

        // manually advance the board phase useful if you have input that the Board isn't broadly aware of
        // This is subclass implementable
        public virtual void AdvancePhase()
        {
            // Each phase moves one step: Move goes to Select, Select starts ResolveMove, Resolve
            // goes to Filling, LevelUp goes to LevelingUp, and None does nothing. Most of these
            // act through the State setter, so its side effects and events follow.
            Log.Debug(String.Format("Board.AdvancePhase() Phase={0}, State={1}", Phase, State));

            switch (Phase)
            {
                case BoardPhase.None:
                    break;

                // leveling up (cleaning up actions)
                case BoardPhase.LevelUp:
                    State = BoardState.LevelingUp;
                    break;

                // choose coordinates to resolve game token interaction (flood area)
                case BoardPhase.Move:
                    State = BoardState.Select;
                    Log.Debug(String.Format("Board.AdvancePhase() phase manually advanced by setting State=Select"));
                    break;

                // called when the player is done selecting coordinates to fill
                case BoardPhase.Select:
                    StartCoroutine(ResolveMove());
                    Log.Debug(String.Format("Board.AdvancePhase() phase manually advanced by calling ResolveMove"));
                    break;

                // called when the player is done using actions
                case BoardPhase.Resolve:
                    State = BoardState.Filling;
                    break;

                default:
                    Log.Error(String.Format("Board.AdvancePhase() unhandled BoardPhase"));
                    break;
            }
        }

        public void MoveSelectors(Vector2 position)
        {
            Cursor.Position = position;
            Marker.Position = position;
        }

        private void HideSelectors()
        {
            // The cursor stays visible for keyboard and controller play. The marker, and with it
            // the selection, is always hidden.
            Log.Debug(String.Format("Board.HideSelectors() NeedsCursor={0}", NeedsCursor));
            if (NeedsCursor == false)
            {
                Cursor.Visible = false;
            }

            Marker.Visible = false;
        }

        // store tiles for quick reference, later
        protected virtual void CreateTileDictionary()
        {
            // Tiles are found among this object's children and keyed by their id. The id has to
            // match coordinate keys ("x:y"), because TileAt looks tiles up with Coordinate.Key; a
            // repeated id keeps the last tile found.
            tiles = new Dictionary<string, Tile>();
            var tileArray = transform.GetComponentsInChildren<Tile>();
            foreach (var tile in tileArray)
            {
                // transform dynamic animation settings down the hierarchy
                tile.animations.highlightDuration = animations.highlightDuration;
                tile.animations.highlightScaleFactor = animations.highlightScaleFactor;
                tile.animations.highlightEaseType = animations.highlightEaseType;

                tiles[tile.id] = tile;
            }

            Log.Debug(String.Format("Board.CreateTileDictionary() tiles.Count={0}", tiles.Count));
        }

        // create board ranks (used for move detection and selection)
        protected virtual void CreateRanks()
        {
            // Example with the base stacks: rank 0 is 2:0, 3:0, 4:0, 5:0, and rank 2 is 0:2
            // through 7:2, eight keys. RankAt indexes this list by y.
            Ranks = new List<List<string>>();

            // an rank is a horizontal row of tiles
            for (var y = 0; y < height; y++)
            {
                List<string> rank = new List<string>();
                for (var x = 0; x < width; x++)
                {
                    string key = string.Format("{0}:{1}", x, y);

                    // check all available tiles to build the Board Coordinate
                    if (ActiveTiles.Contains(key))
                    {
                        rank.Add(key);
                    }
                }

                Log.Debug(
                          String.Format("Board.CreateRanks() adding rank={0}",
                                        (String.Join(",", rank.ToArray()))));
                Ranks.Add(rank);
            }
        }

        // create board files (used for move detection and selection)
        protected virtual void CreateFiles()
        {
            // Example with the base stacks: file 2 is 2:0 through 2:7, and file 0 is 0:2 through
            // 0:5.
            Files = new List<List<string>>();

            // an file is a vertical column of tiles
            for (var x = 0; x < width; x++)
            {
                List<string> file = new List<string>();
                for (var y = 0; y < height; y++)
                {
                    string key = string.Format("{0}:{1}", x, y);

                    // check all available tiles to build the Board Coordinate
                    if (ActiveTiles.Contains(key))
                    {
                        file.Add(key);
                    }
                }
                Log.Debug(
                          String.Format("Board.CreateFiles() adding file={0}",
                                        (String.Join(",", file.ToArray()))));
                Files.Add(file);
            }
        }

        // create a table (of tables) that stores tile coordinates used for movement and tile detection
        protected virtual void CreateStacks()
        {
            // Sixteen half-lines of four tiles each. Every list runs from the outer edge (index 0,
            // the spawn tile) toward the centre. Top names the outer side new tokens enter from,
            // and Bottom the side they travel toward. Each A and B pair shares an Index: 1–4 are
            // the columns x=2..5, and 5–8 the rows y=2..5.
            stacks = new List<BoardStack>();

            // the first four stacks pairs are vertical, the last four stack pairs are horizontal;
            // segment A and segment B of a stack pair meet in the middle of the board

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "2:0", "2:1", "2:2", "2:3" },
                           Index = 1,
                           Segment = BoardStackSegment.A,
                           Top = Compass.South,
                           Bottom = Compass.North
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "2:7", "2:6", "2:5", "2:4" },
                           Index = 1,
                           Segment = BoardStackSegment.B,
                           Top = Compass.North,
                           Bottom = Compass.South
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "3:0", "3:1", "3:2", "3:3" },
                           Index = 2,
                           Segment = BoardStackSegment.A,
                           Top = Compass.South,
                           Bottom = Compass.North
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "3:7", "3:6", "3:5", "3:4" },
                           Index = 2,
                           Segment = BoardStackSegment.B,
                           Top = Compass.North,
                           Bottom = Compass.South
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "4:0", "4:1", "4:2", "4:3" },
                           Index = 3,
                           Segment = BoardStackSegment.A,
                           Top = Compass.South,
                           Bottom = Compass.North
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "4:7", "4:6", "4:5", "4:4" },
                           Index = 3,
                           Segment = BoardStackSegment.B,
                           Top = Compass.North,
                           Bottom = Compass.South
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "5:0", "5:1", "5:2", "5:3" },
                           Index = 4,
                           Segment = BoardStackSegment.A,
                           Top = Compass.South,
                           Bottom = Compass.North
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "5:7", "5:6", "5:5", "5:4" },
                           Index = 4,
                           Segment = BoardStackSegment.B,
                           Top = Compass.North,
                           Bottom = Compass.South
                       });

            // horizontal 

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "0:2", "1:2", "2:2", "3:2" },
                           Index = 5,
                           Segment = BoardStackSegment.A,
                           Top = Compass.West,
                           Bottom = Compass.East
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "7:2", "6:2", "5:2", "4:2" },
                           Index = 5,
                           Segment = BoardStackSegment.B,
                           Top = Compass.East,
                           Bottom = Compass.West
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "0:3", "1:3", "2:3", "3:3" },
                           Index = 6,
                           Segment = BoardStackSegment.A,
                           Top = Compass.West,
                           Bottom = Compass.East
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "7:3", "6:3", "5:3", "4:3" },
                           Index = 6,
                           Segment = BoardStackSegment.B,
                           Top = Compass.East,
                           Bottom = Compass.West
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "0:4", "1:4", "2:4", "3:4" },
                           Index = 7,
                           Segment = BoardStackSegment.A,
                           Top = Compass.West,
                           Bottom = Compass.East
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "7:4", "6:4", "5:4", "4:4" },
                           Index = 7,
                           Segment = BoardStackSegment.B,
                           Top = Compass.East,
                           Bottom = Compass.West
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "0:5", "1:5", "2:5", "3:5" },
                           Index = 8,
                           Segment = BoardStackSegment.A,
                           Top = Compass.West,
                           Bottom = Compass.East
                       });

            stacks.Add(
                       new BoardStack
                       {
                           Tiles = new List<string> { "7:5", "6:5", "5:5", "4:5" },
                           Index = 8,
                           Segment = BoardStackSegment.B,
                           Top = Compass.East,
                           Bottom = Compass.West
                       });

            // create board keys referenced in actions (clearing, moving, selecting)
            ActiveTiles = new List<string>();
            // Column and row stacks overlap on the central 4x4, so the 64 stack entries give 48
            // distinct keys. Sorting is by string; with single-digit coordinates that orders by x,
            // then y.
            foreach (BoardStack stack in stacks)
            {
                ActiveTiles = ActiveTiles.Union(stack.Tiles).ToList();
            }

            ActiveTiles.Sort();
        }

        // create match regions (the part of the game where we need to make matches)
        protected virtual void CreateRegions()
        {
            // Indices 0–3 are the columns x=2..5 and 4–7 the rows y=2..5, each limited to 2..5 on
            // the other axis. Matches relies on this split when it orders its checks by lastMove.
            MatchRegions = new List<List<string>>();

            // Magic Square: https://en.wikipedia.org/wiki/Magic_square

            // Order of inserting can be/is important for the ToString
            MatchRegions.Add(new List<string> { "2:2", "2:3", "2:4", "2:5" });
            MatchRegions.Add(new List<string> { "3:2", "3:3", "3:4", "3:5" });
            MatchRegions.Add(new List<string> { "4:2", "4:3", "4:4", "4:5" });
            MatchRegions.Add(new List<string> { "5:2", "5:3", "5:4", "5:5" });
            MatchRegions.Add(new List<string> { "2:2", "3:2", "4:2", "5:2" });
            MatchRegions.Add(new List<string> { "2:3", "3:3", "4:3", "5:3" });
            MatchRegions.Add(new List<string> { "2:4", "3:4", "4:4", "5:4" });
            MatchRegions.Add(new List<string> { "2:5", "3:5", "4:5", "5:5" });

            // MatchRegion is the 16-tile centre. MoveRegion adds the four tiles just outside each
            // side, giving 32: the area where tokens can be touched unless SwapInMatchAreaOnly
            // narrows it.
            MatchRegion = new List<string>();
            foreach (List<string> matchRegion in MatchRegions)
            {
                MatchRegion = MatchRegion.Union(matchRegion).ToList();
            }

            // include token movement region
            MoveRegion = new List<string>();
            MoveRegion = MoveRegion.Union(MatchRegion).ToList();

            MoveRegion = MoveRegion.Union(new List<string> { "2:6", "3:6", "4:6", "5:6" }).ToList();
            MoveRegion = MoveRegion.Union(new List<string> { "2:1", "3:1", "4:1", "5:1" }).ToList();
            MoveRegion = MoveRegion.Union(new List<string> { "6:2", "6:3", "6:4", "6:5" }).ToList();
            MoveRegion = MoveRegion.Union(new List<string> { "1:2", "1:3", "1:4", "1:5" }).ToList();

            // highlighted tiles = selection tiles
            HighlightedTiles = new List<string>();
        }

        public Coordinate CoordinateAt(Tile tile)
        {
            // A null tile gives a null coordinate.
            if (tile == null)
            {
                return null;
            }

            // fetch the coordinate data from inside the tile
            return tile.Coordinate;
        }

        public Token TokenAt(Coordinate coordinate)
        {
            // Uses the dictionary indexer, so a key with no token throws KeyNotFoundException
            // rather than returning null.
            return Tokens[coordinate.Key];
        }

        // get all tokens in list, might contain nulls
        public List<TokenSerializer> TokenSerializersAt(List<string> region, bool moveRegion = false)
        {
            // Keys without a token are skipped, and with moveRegion set so are keys outside
            // MoveRegion. Each result is the token's Serializer with its Coordinate overwritten
            // from the key.
            List<TokenSerializer> tokenSerializers = new List<TokenSerializer>();

            // get all tokens in list, might contain nulls
            foreach (var key in region)
            {
                if (Tokens.ContainsKey(key))
                {
                    if (moveRegion)
                    {
                        if (MoveRegion.Contains(key) == false)
                        {
                            continue;
                        }
                    }

                    TokenSerializer tokenSerializer = Tokens[key].Serializer;
                    tokenSerializer.Coordinate = new Coordinate(key); // key might have changed
                    tokenSerializers.Add(tokenSerializer);
                }
            }

            return (tokenSerializers);
        }

        // get all tokenSerializers in list, might contain nulls
        public List<TokenSerializer> TokenSerializersAt(List<string> region, Dictionary<string, TokenSerializer> tokenSerializers)
        {
            // Works like the overload above but over a supplied dictionary; the Coordinate of each
            // matching entry in that dictionary is overwritten from its key.
            List<TokenSerializer> result = new List<TokenSerializer>();

            foreach (var key in region)
            {
                if (tokenSerializers.ContainsKey(key))
                {
                    // key might have changed
                    TokenSerializer tokenSerializer = tokenSerializers[key];
                    tokenSerializer.Coordinate = new Coordinate(key);
                    result.Add(tokenSerializer);
                }
            }

            return (result);
        }

        public Token TokenAt(Tile tile)
        {
            return Tokens[tile.Coordinate.Key];
        }

        public Coordinate CoordinateAt(Coordinate coordinate, Compass direction, int distance = 1)
        {
            Coordinate result;
            // North adds to y, South subtracts from y, East adds to x, and any other value is
            // treated as West. There is no bounds check: 2:0 moved South by 1 gives 2:-1, and
            // TileAt returns null for keys with no tile.
            switch (direction)
            {
                case Compass.North:
                    result = new Coordinate(coordinate.Position + new Vector2(0f, (0 + distance)));
                    break;

                case Compass.South:
                    result = new Coordinate(coordinate.Position + new Vector2(0f, ((-1) * distance)));
                    break;

                case Compass.East:
                    result = new Coordinate(coordinate.Position + new Vector2((0 + distance), 0f));
                    break;

                default:
                    // Compass.West
                    result = new Coordinate(coordinate.Position + new Vector2(((-1) * distance), 0f));
                    break;
            }

            return (result);
        }

        public Coordinate CoordinateAt(Vector3 position, Compass direction, int distance = 1)
        {
            Log.Error(
                      String.Format(
                                    "Board.CoordinateAt() uses vector position. This has not been verified to work with 3D. Verify and remove this message"));

            Log.Debug(String.Format("Board.CoordinateAt(position: {0}, direction: {1}, distance: {2})", position, direction, distance));
            Coordinate coordinate = CoordinateAt(position);
            return (CoordinateAt(coordinate, direction, distance));
        }

        public Coordinate CoordinateAt(Vector3 position)
        {
            Log.Error(
                      String.Format(
                                    "Board.CoordinateAt() uses vector position. This has not been verified to work with 3D. Verify and remove this message"));

            Log.Debug(String.Format("Board.CoordinateAt(position: {0})", position));

            // Converts to board-local space and rounds to the nearest whole tile. Math.Round
            // rounds halves to even, so a local point at (2.5, 3.5) gives 2:4.
            Vector3 spot = transform.InverseTransformPoint(position);
            float x = (float)Math.Round(spot.x);
            float y = (float)Math.Round(spot.y);

            Coordinate result = new Coordinate(new Vector2(x, y));
            return (result);
        }

        // this is expensive, the token dictionary is searched for the token
        public Coordinate CoordinateAt(Token token)
        {
            // Linear scan over every entry; a token that is not on the board gives null.
            Coordinate result = null;
            foreach (var entry in Tokens)
            {
                if (entry.Value == token)
                {
                    result = new Coordinate(entry.Key);
                }
            }

            return (result);
        }

        public Tile TileAt(Vector3 position)
        {
            Log.Error(
                      String.Format(
                                    "Board.TileAt() uses vector position. This has not been verified to work with 3D. Verify and remove this message"));

            Log.Debug(String.Format("Board.TileAt(position: {0})", position));
            var key = CoordinateAt(position);
            var tile = TileAt(key);
            return (tile);
        }

        // will return NULL if the direction/distance results in a tile outside the bounds of the board
        public Tile TileAt(Coordinate coordinate, Compass direction, int distance = 1)
        {
            // Shifts the key first, then looks it up, so any shift that lands on a key with no
            // entry in tiles returns null.
            coordinate = CoordinateAt(coordinate, direction, distance);

            var tile = TileAt(coordinate);
            return (tile);
        }

        public Tile TileAt(Coordinate coordinate)
        {
            if (tiles.ContainsKey(coordinate.Key))
            {
                return (tiles[coordinate.Key]);
            }

            return null;
        }

        // simple animation when the board first appears on screen
        public virtual IEnumerator AnimateNewBoard(bool animateTokens = true)
        {
            Log.Debug(String.Format("Board.AnimateNewBoard(animateTokens: {0})", animateTokens));

            // Every token is first snapped to position 10:10, past the 8x8 board, then sent to its
            // own tile one per frame for a staggered fly-in. The keys are copied first, so the
            // frames yielded in between do not enumerate the live dictionary.
            if (animateTokens)
            {
                // take all tokens and move them to the top right corner, then move them into place
                Coordinate to = new Coordinate("10:10");
                foreach (Token token in Tokens.Values)
                {
                    token.transform.localPosition = to.Position;
                }

                var keys = new List<string>(Tokens.Keys);
                foreach (var key in keys)
                {
                    to = new Coordinate(key);
                    Token token = Tokens[key];

                    token.Move(to.Position, animations.moveDuration, animations.moveEaseType);
                    yield return null;
                }
            }
        }

        public void ChangeTokenAlpha(Token token, Coordinate atPosition, bool animate = false)
        {
            // Example: with SwapInMatchAreaOnly set, a token at 2:1 (in MoveRegion but not in
            // MatchRegion) fades to tokenInactiveAlpha; without the rule it fades to 1. A Void
            // token whose target is 1 is left alone and keeps its current alpha.
            float target = 1;
            if (Rules.HasFlag(GameRules.SwapInMatchAreaOnly))
            {
                if (!MatchRegion.Contains(atPosition.Key))
                {
                    target = tokenInactiveAlpha;
                }
            }
            else
            {
                if (!MoveRegion.Contains(atPosition.Key))
                {
                    target = tokenInactiveAlpha;
                }
            }

            if (target == 1)
            {
                if (token.Kind == TokenKind.Void)
                {
                    return;
                }
            }

            // Without animate the fade still runs as a coroutine, but with zero duration.
            float duration = animate ? animations.moveDuration : 0;
            StartCoroutine(token.FadeTo(target, duration, animations.moveEaseType));
        }

        // animate and clear out the match regions
        public IEnumerator AnimateDisappear(List<List<string>> regions)
        {
            // make it so that the tiles can no longer be seen
            var tokens = new List<Token>();

            // spawn and cache the animation coroutines so they all run in parallel
            var coroutines = new List<Coroutine>();

            // for each of the regions
            foreach (var region in regions)
            {
                // for each of the token keys in the animation, animate their disappearance
                foreach (var key in region)
                {
                    // Keys without a token are skipped. A key present in two regions, such as the
                    // crossing tile of a row and a column, is waited on only once through the
                    // tokens list.
                    if (Tokens.ContainsKey(key))
                    {
                        // start the animation
                        var token = Tokens[key];


                        var coroutine = StartCoroutine(token.Disappear());

                        // do not repeat animation clearing
                        if (tokens.Contains(token) == false)
                        {
                            coroutines.Add(coroutine);
                            tokens.Add(token);
                        }
                    }
                }
            }

            // make sure all animations are done before we proceed
            foreach (Coroutine coroutine in coroutines)
            {
                // Waiting on each cached coroutine in turn still lets them all run side by side,
                // since all were started above.
                yield return coroutine;
            }

            // A final poll catches tokens still in the Disappear state after their coroutine
            // finished. This only animates: the tokens stay in Tokens until Clear(regions) removes
            // them.
            while (tokens.Any(t => t.State == TokenState.Disappear))
            {
                yield return null;
            }
        }

        public void Clear(List<List<string>> regions)
        {
            // for each of the regions
            foreach (var region in regions)
            {
                // Keys shared by several regions are removed once; the second RemoveToken finds no
                // entry and does nothing.
                Log.Debug(String.Format("Board.Clear() region={0}", String.Join(",", region.Select(x => x.ToString()).ToArray())));

                // for each of the token keys, remove the token
                foreach (var key in region)
                {
                    RemoveToken(key);
                }
            }
        }

        public void Clear()
        {
            // re-use the tokens
            foreach (var key in Tokens.Keys)
            {
                // Recycles every token object to the pool, then empties the dictionary in one step
                // after the loop.
                if (Tokens.ContainsKey(key))
                {
                    if (Tokens[key] == null)
                    {
                        Debug.LogError(String.Format("Board.Clear() clear called with null tokens"));
                    }
                    else
                    {
                        ObjectPool.Recycle(Tokens[key].gameObject);
                    }
                }
            }
            Tokens.Clear();
        }

        public void RemoveToken(string key)
        {
            if ( Tokens.ContainsKey(key)) {
                if (Tokens[key] == null) {
                    Debug.LogError(String.Format("Board.RemoveToken({0}) tried to remove null token reference", key));
                } else {
                    // The object is moved back to the Tiles layer before pooling, so it is no
                    // longer on the Tokens layer that HandleInput raycasts against.
                    Token token = Tokens[key];
                    // move the token back to the tiles layer
                    token.gameObject.layer = LayerMask.NameToLayer("Tiles");

                    ObjectPool.Recycle(token.gameObject);
                    Tokens.Remove(key);
                }
            }
        }

        public void RemoveToken(string key, float duration)
        {
            if ( Tokens.ContainsKey(key)) {
                if (Tokens[key] == null) {
                    Debug.LogError(String.Format("Board.RemoveToken({0}, {1}) tried to remove null token reference", key, duration));
                } else {
                    Token token = Tokens[key];
                    // move the token back to the tiles layer
                    token.gameObject.layer = LayerMask.NameToLayer("Tiles");

                    // The key is freed at once, so refills can use the tile, while the object
                    // stays visible until WaitAndDestroy recycles it after duration seconds.
                    Tokens.Remove(key);
                    StartCoroutine(WaitAndDestroy(duration, token.gameObject));
                }
            }
        }

        public IEnumerator WaitAndDestroy(float duration, GameObject tokenGameObject)
        {
            yield return BRIREVAN.WaitFor.Seconds(duration);
            ObjectPool.Recycle(tokenGameObject);
        }

        // fill in any clear region (clear tiles will be refilled from the top, pushing down tiles below)
        public virtual void Fill(List<List<string>> regions, bool animate)
        {
            // For each region, walks every A stack together with its B partner. A pair whose eight
            // tiles contain the whole region goes into fillUp, and every other pair into fillDown;
            // fillUp stacks are filled first. Example: the column region 2:2..2:5 lies inside pair
            // 1 (2:0..2:7), so that pair fills before pairs 2–8.
            Log.Debug(String.Format("Board.Fill(...) regions.Count: {0}, animate {1})",
                                    regions.Count, animate));

            List<BoardStack> fillUp = new List<BoardStack>();
            List<BoardStack> fillDown = new List<BoardStack>();

            // for each of the regions that we're removing tokens from
            IEnumerable<BoardStack> filtered = stacks.Where(stack => stack.Segment == BoardStackSegment.A);
            foreach (var region in regions)
            {
                // gather up the information about each line we are filling
                Log.Debug(String.Format("Board.Fill() region={0}", String.Join(",", region.Select(x => x.ToString()).ToArray())));

                foreach (BoardStack stack in filtered)
                {
                    BoardStack stackB = stacks.Find(s => (s.Index == stack.Index) && (s.Segment == BoardStackSegment.B));
                    var all = stack.Tiles.Concat(stackB.Tiles);
                    var common = region.Intersect(all).ToList();

                    // The sorted comparison means the region must lie wholly inside the pair; a
                    // single shared tile is not enough. Pairs can be listed several times across
                    // regions, and a repeated FillStack moves nothing once the stack is full.
                    if (common.OrderBy(s => s).SequenceEqual(region.OrderBy(r => r)))
                    {
                        fillUp.Add(stack);
                        fillUp.Add(stackB);
                    }
                    else
                    {
                        fillDown.Add(stack);
                        fillDown.Add(stackB);
                    }
                }
            }

            foreach (var stack in fillUp)
            {
                FillStack(stack, animate);
            }

            foreach (var stack in fillDown)
            {
                FillStack(stack, animate);
            }
        }

        // fill in all stacks overlapping any clear region (clear tiles will be refilled from the top, pushing down tiles below)
        public virtual void Fill(List<List<string>> regions, bool animate, Compass direction)
        {
            // North fills only column stacks (Index 1–4), East only row stacks (5–8), and any
            // other direction falls back to columns with an error. Unlike the other overload, a
            // stack qualifies as soon as it shares one tile with a region.
            Log.Debug(String.Format("Board.Fill({0}, animate: {1}, direction: {2})", "regions", animate, direction));

            List<BoardStack> filled = new List<BoardStack>();
            IEnumerable<BoardStack> filtered;
            switch (direction)
            {
                case Compass.North:
                    filtered = stacks.Where(stack => stack.Index <= 4);
                    break;

                case Compass.East:
                    filtered = stacks.Where(stack => stack.Index > 4);
                    break;

                default:
                    filtered = stacks.Where(stack => stack.Index <= 4);
                    Log.Error(String.Format("Board.Fill() unhandled Compass fill direction = {0}", direction));
                    break;
            }

            // for each of the regions that we're removing tokens from
            foreach (var region in regions)
            {
                // gather up the information about each line we are filling
                Log.Debug(String.Format("Board.Fill() region={0}", String.Join(",", region.Select(x => x.ToString()).ToArray())));

                foreach (BoardStack stack in filtered)
                {
                    var common = region.Intersect(stack.Tiles).ToList();
                    if (common.Count >= 1)
                    {
                        filled.Add(stack);
                    }
                }
            }

            foreach (var stack in filled)
            {
                FillStack(stack, animate);
            }
        }

        public virtual void Fill(bool animate)
        {
            // all of the regions we should fill
            List<List<string>> regions = new List<List<string>>();
            foreach (var matchRegion in MatchRegions)
            {
                regions.Add(matchRegion);
            }

            // Treats all eight match regions as cleared, so every stack pair is visited.
            Fill(regions, animate);
        }

        public void Fill()
        {
            Fill(true);
        }

        // fill in the provided stack (between start and end) from the top down, filling holes with any tokens / stack buffer
        public virtual void FillStack(BoardStack stack, bool animate = true, Coordinate start = null, Coordinate end = null)
        {
            // Walks from the last tile (nearest the centre) toward index 0, limited to the tiles
            // between start and end. Each empty tile takes the nearest token on its spawn side, so
            // tokens slide inward and the gaps move outward, where new tokens are spawned.
            start = (start == null) ? new Coordinate(stack.Tiles.First()) : start;
            end = (end == null) ? new Coordinate(stack.Tiles.Last()) : end;

            for (int i = stack.Tiles.Count - 1; i >= 0; i--)
            {
                if (i < stack.Tiles.IndexOf(start.ToString()))
                {
                    break;
                }

                if (i > stack.Tiles.IndexOf(end.ToString()))
                {
                    continue;
                }

                var itterKey = stack.Tiles[i];

                // only fill in missing tokens
                if (Tokens.ContainsKey(itterKey) == false)
                {
                    // search all tiles up from this tile
                    for (int j = i - 1; j >= 0; j--)
                    {
                        // on the first match, move the token
                        if (Tokens.ContainsKey(stack.Tiles[j]))
                        {
                            Coordinate fromCoordinate = new Coordinate(stack.Tiles[j]);
                            Coordinate toCoordinate = new Coordinate(itterKey);
                            MoveToken(fromCoordinate, toCoordinate, animate);
                            break;
                        }
                    }

                    // if there is a token that didn't have anything above it
                    // we need to spawn a new token from beyond the top of the stack
                    if (!Tokens.ContainsKey(itterKey))
                    {
                        // An exhausted SingleShot bag ends the whole fill, and the remaining tiles
                        // of this stack stay empty.
                        if (Level.ShuffleBag != null && Level.ShuffleBag.mode == ShuffleBagMode.SingleShot)
                        {
                            if (Level.ShuffleBag.contents.Count < 1)
                            {
                                Log.Debug(String.Format("Board.FillStack() SingleShot shuffleBag is empty"));
                                return;
                            }
                        }

                        Coordinate toCoordinate = new Coordinate(itterKey);

                        var first = new Coordinate(stack.Tiles.First());
                        // The spawn position lies one tile beyond the first tile, on the stack's
                        // Top side. Example: for stack 2:0..2:3 (Top South) filling 2:2, distance
                        // is 2 + 1 = 3, so the token starts at 2:-1 and slides in. MoveToken then
                        // draws it from the stack that FindStack picks.
                        var distance = Vector2.Distance(first.Position, toCoordinate.Position) + 1;
                        var fromCoordinate = CoordinateAt(toCoordinate, stack.Top, (int) distance);

                        MoveToken(fromCoordinate, toCoordinate, animate);
                    }
                }
            }
        }

        // get all valid matches among the selected tiles
        public virtual List<List<string>> Matches(Dictionary<string, Tile> tileDictionary)
        {
            // Only the keys of the given dictionary are visited, but selection and tokens are read
            // from this board's own tiles and Tokens. Each selected tile's token is captured in a
            // new TokenSerializer.
            Dictionary<string, TokenSerializer> tokenSerializers = new Dictionary<string, TokenSerializer>( );
            foreach( var key in tileDictionary.Keys ) {
                if (tiles[key].Selected) {
                    Token token = TokenAt(tiles[key]);
                    if (token != null)
                    {
                        tokenSerializers[key] = new TokenSerializer(token);
                    }
                    else
                    {
                        Log.Error(string.Format("Board.Matches() found missing token at {0}", key));
                    }
                }
            }
            return (this.Matches(tokenSerializers));
        }

        // get all valid matches for the given tokens
        public virtual List<List<string>> Matches(Dictionary<string, Token> tokenDictionary) {
            Dictionary<string, TokenSerializer> tokenSerializers = new Dictionary<string, TokenSerializer>( );
            foreach( var key in tokenDictionary.Keys ) {
                // Null entries are logged and left out, so their regions cannot reach four tokens
                // and cannot match.
                if (tokenDictionary[key] == null) {
                    Log.Error(string.Format("Board.Matches() found missing token at {0}", key));
                } else {
                    tokenSerializers[key] = new TokenSerializer(tokenDictionary[key]);
                }
            }
            return (this.Matches(tokenSerializers));
        }

        // get all valid match regions
        // a region matches if all 4 tokens are identical, or if no two tokens in it are identical
        public virtual List<List<string>> Matches(Dictionary<string, TokenSerializer> tokenSerializers)
        {
            // Example, with the tokens taken in MatchRegions order and sharing Kind and Flavor.
            // Numbers 1,2,3,4 differ in every neighbouring pair, so colorCheck stays set; the
            // non-neighbour pairs (1st–3rd, 1st–4th, 2nd–4th) also differ, so the region matches.
            // Numbers 1,2,1,3 fail on the 1st–3rd pair, 5,5,5,5 match through typeCheck, and
            // 1,1,2,2 set both flags and match nothing.
            _matches.Clear();

            const int WIN = 4;
            const int INIT = 3;
            const int COMPARE = 0;

            // the regions of the last move axis are checked first
            List<int> indicies;
            // After a column swap the column regions are checked first, and after a row swap the
            // row regions, so the returned list starts with regions on the axis of the last move.
            if (lastMove == BoardAxis.File)
            {
                indicies = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
            }
            else
            {
                indicies = new List<int> { 4, 5, 6, 7, 0, 1, 2, 3 };
            }

            foreach (int i in indicies)
            {
                List<TokenSerializer> region = new List<TokenSerializer>();
                foreach (var key in MatchRegions[i])
                {
                    if (tokenSerializers.ContainsKey(key))
                    {
                        region.Add(tokenSerializers[key]);
                    }
                }

                // A region with any tile missing from the input is never a match.
                if (region.Count == WIN)
                {
                    bool typeCheck = false;
                    bool colorCheck = false;
                    // Compares the three neighbouring pairs 1–2, 2–3 and 3–4, where equal means
                    // same Kind, Flavor and Number. As soon as both an equal and an unequal pair
                    // have been seen, both flags are cleared and the loop stops, since the region
                    // can be neither all equal nor all different.
                    for (int j = 0; j < INIT; j++)
                    {
                        if (region[j].Kind == region[j + 1].Kind &&
                            region[j].Flavor == region[j + 1].Flavor &&
                            region[j].Number == region[j + 1].Number)
                        {
                            typeCheck = true;
                        }
                        else
                        {
                            colorCheck = true;
                        }

                        if (typeCheck && colorCheck)
                        {
                            typeCheck = false;
                            colorCheck = false;
                            break;
                        }
                    }

                    if (colorCheck)
                    {
                        // any identical pair that isn't adjacent invalidates the match
                        if (region[COMPARE].Kind == region[INIT - 1].Kind &&
                            region[COMPARE].Flavor == region[INIT - 1].Flavor &&
                            region[COMPARE].Number == region[INIT - 1].Number)
                        {
                            colorCheck = false;
                        }
                        else if (region[COMPARE].Kind == region[INIT].Kind &&
                                 region[COMPARE].Flavor == region[INIT].Flavor &&
                                 region[COMPARE].Number == region[INIT].Number)
                        {
                            colorCheck = false;
                        }
                        else if (region[COMPARE + 1].Kind == region[INIT].Kind &&
                                 region[COMPARE + 1].Flavor == region[INIT].Flavor &&
                                 region[COMPARE + 1].Number == region[INIT].Number)
                        {
                            colorCheck = false;
                        }
                    }

                    if (typeCheck || colorCheck)
                    {
                        _matches.Add(MatchRegions[i]);
                    }
                }
            }

            return _matches;
        }

        // determine the orientation of the match region
        public BoardAxis MatchAxis(List<string> match)
        {
            // Only the first and last keys are compared, so the list must be ordered along one
            // line. An empty list logs an error and counts as a row.
            if (match.Count < 1)
            {
                Log.Error(string.Format("Board.MatchAxis() passed empty match set"));
                return BoardAxis.Rank;
            }

            Coordinate first = new Coordinate(match.First());
            Coordinate last = new Coordinate(match.Last());

            return (MatchAxis(first, last));
        }

        // determine the orientation of the match region
        public BoardAxis MatchAxis(Coordinate from, Coordinate to)
        {
            // Sharing x means a column (File); anything else, including a diagonal pair, counts as
            // a row.
            if (from.Position.x == to.Position.x)
            {
                return BoardAxis.File;
            }
            else
            {
                return BoardAxis.Rank;
            }
        }

        // get the movement direction from the coordinates
        public Compass MovementDirection(Coordinate from, Coordinate to)
        {
            // Example: 3:5 to 3:4 is a column with falling y, so South; 2:3 to 5:3 is a row with
            // rising x, so East. Equal coordinates give South because of the >= test.
            Compass result = Compass.North;

            switch (MatchAxis(from, to))
            {
                case BoardAxis.File:
                    if (from.Position.y >= to.Position.y)
                    {
                        // going downwards
                        return Compass.South;
                    }

                    // going upwards
                    return Compass.North;

                case BoardAxis.Rank:
                    if (from.Position.x >= to.Position.x)
                    {
                        // going westward
                        return Compass.West;
                    }

                    // going eastward
                    return Compass.East;
            }

            return result;
        }

        // get the rank or file based on the coordinates
        public List<string> RegionAt(Coordinate from, Coordinate to)
        {
            // Returns the full file or rank through from, chosen by the axis that MatchAxis
            // reports.
            BoardAxis axis = MatchAxis(from, to);

            // the region is vertical
            if (axis == BoardAxis.File)
            {
                return (FileAt(from));
            }

            // the region is horizontal
            return (RankAt(from));
        }

        // get the rank of tiles at the coordinate
        public List<string> RankAt(Coordinate coordinate)
        {
            return (Ranks[(int)coordinate.Position.y]);
        }

        // get a list of tiles of size for the rank at the coordinate
        public List<string> RankAt(Coordinate from, int size)
        {
            // A rank no longer than size comes back whole. Otherwise the window starts at from
            // when from lies in the first half of the rank, and ends at from otherwise. Example:
            // rank 2 has eight keys; from 1:2 (index 1) with size 3 gives 1:2, 2:2, 3:2, and from
            // 6:2 (index 6) gives 4:2, 5:2, 6:2.
            var rank = Ranks[(int)from.Position.y];
            if (rank.Count <= size)
            {
                return (rank);
            }

            List<string> result = new List<string>();

            int index = rank.IndexOf(from.Key);
            if (index < (rank.Count / 2))
            {
                for (var i = index; i < (index + size); i++)
                {
                    result.Add(rank[i]);
                }
            }
            else
            {
                for (var i = (index - size + 1); i <= index; i++)
                {
                    result.Add(rank[i]);
                }
            }

            return (result);
        }

        // get a list of tiles of size for the file at the coordinate
        public List<string> FileAt(Coordinate from, int size)
        {
            // Same window rule along the column. Example: file 3 holds 3:0..3:7, and from 3:6
            // (index 6) with size 2 gives 3:5, 3:6.
            var file = Files[(int)from.Position.x];
            if (file.Count <= size)
            {
                return (file);
            }

            List<string> result = new List<string>();

            int index = file.IndexOf(from.Key);
            if (index < (file.Count / 2))
            {
                for (var i = index; i < (index + size); i++)
                {
                    result.Add(file[i]);
                }
            }
            else
            {
                for (var i = (index - size + 1); i <= index; i++)
                {
                    result.Add(file[i]);
                }
            }

            return (result);
        }


        // get the file of tiles at the coordinate
        public List<string> FileAt(Coordinate coordinate)
        {
            // Files is indexed by x, so this needs 0 <= x < width.
            return (Files[(int) coordinate.Position.x ]);
        }

        public virtual IEnumerator ResolveMove(BoardFlags flags = BoardFlags.None)
        {
            Log.Debug(String.Format("Board.ResolveMove() start"));
            // Resolve sets Phase to Resolve. Tokens are then awaited with allowMoving true, so
            // resolution can begin while the swapped tokens are still finishing their move.
            State = BoardState.Resolve;

            yield return StartCoroutine(WaitForTokens());
            State = BoardState.Resolving;

            yield return StartCoroutine(DoResolveMove());

            Log.Debug(String.Format("Board.ResolveMove() DoResolveMove() finished"));

            // With HighlightMatchingRegion, a highlight covering exactly the 16 centre tiles
            // counts as a magic square: the level counter goes up, an event reports the new total,
            // and the highlights are cleared.
            if (Rules.HasFlag(GameRules.HighlightMatchingRegion))
            {
                if (IsMatchRegionHighlighted())
                {
                    Log.Debug(String.Format("Board.ResolveMove() match region highlighted"));
                    Level.MagicSquares++;

                    Events.Raise(new BoardMagicSquareEvent
                                 {
                                     Board = this,
                                     MagicSquares = Level.MagicSquares
                                 });

                    yield return StartCoroutine(AnimateHighlightClear());
                }
            }

            Log.Debug(String.Format("Board.ResolveMove() finished, waiting for tokens to stop moving"));

            // Make sure all tokens are at rest
            yield return StartCoroutine(WaitForTokens());
            // A level up runs bonus scoring to completion, then starts LevelUp without waiting for
            // it, so this coroutine ends while LevelUp is still running.
            if (Level.IsLevelUp)
            {
                yield return StartCoroutine(DoBonusScoring());
                StartCoroutine(LevelUp());
            }
            else
            {
                // Resolved clears moved and all token flags through SetState before the next-turn
                // checks.
                State = BoardState.Resolved;

                // all tokens are at rest
                bool hasMove = HasMove();
                // Play continues only while some move remains and the caller has not passed
                // ForceGameOver; otherwise GameOver runs. When play continues, the move-resolved
                // and checkpoint-save events go out before Ready re-marks moveable tokens.
                if (hasMove && !flags.HasFlag(BoardFlags.ForceGameOver))
                {
                    Log.Debug(String.Format("Board.ResolveMove() done, all tokens at rest, setting state to Ready"));

                    // raise event so subscribers can react to board resolution
                    Events.Raise(new MoveResolvedEvent
                                 {
                                     Board = this
                                 });
                    Events.Raise(new Checkpoint.CheckpointSaveEvent
                                 {
                                     Handled = false
                                 });

                    State = BoardState.Ready;
                }
                else
                {
                    Log.Debug(String.Format("Board.ResolveMove() done, no moves left, setting state to GameOver"));
                    StartCoroutine(GameOver());
                }
            }
        }

        // main entry point for subclass resolution of the board (clearing matches, refilling, scoring)
        protected virtual IEnumerator DoResolveMove()
        {
            // The base version does nothing, so ResolveMove goes straight on to the highlight and
            // level checks.
            Log.Warning(String.Format("Board.DoResolveMove() should be handled by subclasses"));
            yield break;
        }

        protected virtual IEnumerator DoBonusScoring()
        {
            Log.Debug(String.Format("Board.DoBonusScoring() should be handled by subclasses"));
            // The base version yields one frame and scores nothing.
            yield return null;
        }

        // await the acknowledgement that all Tokens are at-rest in their current position
        // allowMoving == false requires all tokens to be ready, not moving
        public virtual IEnumerator WaitForTokens(bool allowMoving = true)
        {
            // A count mismatch is only logged; the loop below then keeps failing AreTokensReady
            // until the timer runs out.
            if (Tokens.Count != ActiveTiles.Count)
            {
                Log.Warning(
                            String.Format("Board.WaitForTokens(allowMoving: {0}) tokens.Count ({1})!= ActiveTiles.Count ({2})", allowMoving, Tokens.Count,
                                          ActiveTiles.Count));
            }

            // Gives up after about three seconds of frames, so a stuck token cannot hold the board
            // forever; the caller then carries on as if the tokens were ready.
            float timer = 3.0f;
            while (AreTokensReady(allowMoving) == false)
            {
                yield return null;
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    Log.Error(String.Format("Board.WaitForTokens() failsafe timer aborting"));
                    break;
                }
            }
        }

        public IEnumerator WaitFor(BoardState _state)
        {
            // No timeout: this waits as long as the state differs.
            while (State != _state)
            {
                yield return null;
            }
        }

        // wait for the board to return to a specific state
        public IEnumerator WaitFor(List<BoardState> states)
        {
            while (states.Contains(State) == false)
            {
                yield return null;
            }
        }

        public IEnumerator WaitForFailsafe(BoardState _state, float duration = 5.0f)
        {
            // Same wait, but it stops after duration seconds (5 by default) with a warning, and
            // the caller cannot tell a timeout from success.
            float timer = duration;
            while (State != _state)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    Log.Warning(String.Format("Board.WaitForFailsafe({0}, {1}) failsafe timer aborting", _state, duration));
                    break;
                }
                yield return null;
            }
        }

        public IEnumerator WaitForFailsafe(List<BoardState> states, float duration = 5.0f)
        {
            float timer = duration;
            while (states.Contains(State) == false)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    Log.Warning(String.Format("Board.WaitForFailsafe({0}, {1}) failsafe timer aborting", State, duration));
                    break;
                }
                yield return null;
            }
        }

        //
        // NOTE: tokens movement behaviors
        //

        // spawn a token and set the active prefab (and board animation states)
        public virtual Token CreateToken(TokenSerializer tokenSerializer)
        {
            // The pooled object is reparented, reset to its design scale with no rotation, and
            // given the board's move and restore animation settings. It is not positioned here, so
            // callers place it right after.
            Token token = ObjectPool.Spawn(TokenAsset).GetComponent<Token>();
            token.transform.parent = transform;
            token.transform.localScale = token.designScale;
            token.transform.localRotation = Quaternion.identity;
            token.Serializer = tokenSerializer;
            token.animations.moveDuration = animations.moveDuration;
            token.animations.moveEaseType = animations.moveEaseType;
            token.animations.restoreDuration = animations.restoreDuration;
            token.animations.restoreEaseType = animations.restoreEaseType;

            Events.Raise(new TokenCreateEvent
                         {
                             Board = this,
                             Token = token
                         });

            return (token);
        }

        // spawn a new token based on the stack the shufflebag belongs to
        public virtual Token NextToken(ShuffleBag shuffleBag)
        {
            Token token;
            // Draws the next serializer from the bag and spawns a token built from it.
            TokenSerializer tokenSerializer = shuffleBag.Next();
            token = CreateToken(tokenSerializer);
            return (token);
        }

        // convenience function to generate token from non-spawn stack tiles
        public Token NextToken(BoardStack stack = null)
        {
            Log.Debug(String.Format("NextToken(stack: {0})", stack));
            ShuffleBag shuffleBag;
            if (stack == null)
            {
                // Without a stack the first stack's bag is used, which with the base stacks is
                // pair 1, segment A (2:0..2:3).
                shuffleBag = stacks[0].ShuffleBag;
            }
            else
            {
                shuffleBag = stack.ShuffleBag;
            }
            return (NextToken(shuffleBag));
        }

        public virtual BoardMove PossibleMove(Coordinate from, Coordinate to)
        {
            // Without MoveValidation every pair counts as a Swap, so GetPossibleMoves records
            // every south and east neighbour, including keys off the board.
            if (Rules.HasFlag(GameRules.MoveValidation) == false)
            {
                Log.Debug(String.Format("Board.PossibleMove({0}, {1}) MoveValidation is false, skipping validation and returning BoardMove.Swap", from, to));
                return BoardMove.Swap;
            }

            // Example with default rules: 2:2 to 2:1 passes, because both keys are active, 2:2
            // lies in MatchRegion, and they are one step apart in a column. With
            // SwapInMatchAreaOnly it fails, since 2:1 is outside MatchRegion.
            string fromKey = from.Key;
            string toKey = to.Key;

            // basic bounds checking
            if (ActiveTiles.Contains(fromKey) == false)
            {
                return (BoardMove.None);
            }
            if (ActiveTiles.Contains(toKey) == false)
            {
                return (BoardMove.None);
            }

            // non-match area selection (at least one token needs to be in the match area, or both tokens if SwapInMatchAreaOnly
            if (Rules.HasFlag(GameRules.SwapInMatchAreaOnly))
            {
                if (!MatchRegion.Contains(fromKey) || !MatchRegion.Contains(toKey))
                {
                    return (BoardMove.None);
                }
            }
            else
            {
                if (MatchRegion.Contains(fromKey) == false && MatchRegion.Contains(toKey) == false)
                {
                    return (BoardMove.None);
                }
            }

            // extra safety paranoia
            if (!MatchRegion.Contains(fromKey) && !MatchRegion.Contains(toKey))
            {
                return (BoardMove.None);
            }

            // valid move (orthogonal movement only)
            if (from.Position.x != to.Position.x)
            {
                if (from.Position.y != to.Position.y)
                {
                    // diagonal are not considered valid move positions
                    return (BoardMove.None);
                }
            }

            // cardinal movement only
            if (Math.Abs(from.Position.x - to.Position.x) != 1)
            {
                // Together with the diagonal check, this leaves only pairs one step apart in a row
                // or column. Example: 3:3 to 5:3 has x distance 2 and y distance 0, so it is
                // rejected.
                if (Math.Abs(from.Position.y - to.Position.y) != 1)
                {
                    return (BoardMove.None);
                }
            }

            return (BoardMove.Swap);
        }

        public virtual BoardMove ValidMove(Coordinate from, Coordinate to)
        {
            // PossibleMoves only stores south and east pairs, keyed "from,to", so both orders are
            // looked up. Because this method is virtual, subclasses can add game-specific checks.
            var key1 = string.Format("{0},{1}", from.Key, to.Key);
            var key2 = string.Format("{0},{1}", to.Key, from.Key);
            if (PossibleMoves.ContainsKey(key1) || PossibleMoves.ContainsKey(key2))
            {
                return (BoardMove.Swap);
            }

            return (BoardMove.None);
        }

        // move a token (issue an animation, assumes move is valid)
        public virtual void MoveToken(Coordinate from, Coordinate to, bool animate = true)
        {
            Token token;

            // Coordinate.ToString and Coordinate.Key are both used as Tokens keys across this
            // class, so both have to give the same "x:y" text.
            string fromKey = from.ToString();
            string toKey = to.ToString();

            // make sure not to overwrite a token
            if (Tokens.ContainsKey(toKey))
            {
                // An occupied destination is refused and logged, and that tile is left as it was.
                Log.Error(
                          String.Format(
                                        "Board.MoveToken({0}, {1}) but destination token already exists", from, to));
                return;
            }

            // make sure we have a token to move
            if (Tokens.ContainsKey(fromKey))
            {
                token = Tokens[fromKey]; // existing token
            }
            else
            {
                // take a new token out of the pool to fill in
                token = NextToken(FindStack(from, to)); // spawn Token

                // set this ASAP or the pools can be blank if we're still being initialized
                token.transform.localPosition = new Vector3(from.Position.x, from.Position.y, 0);
                // With no token at from, a new one is drawn from the stack running from from
                // toward to, placed at from and registered there. The shared move code below then
                // handles both cases the same way.
                Tokens[fromKey] = token;
            }

            // move token to new position
            Tokens[to.ToString()] = token;
            // The token is re-keyed from from to to before the animation starts, so the dictionary
            // already shows the final layout while tokens are still moving.
            Tokens.Remove(fromKey);

            if (animate)
            {
                token.Move(to.Position, animations.moveDuration, animations.moveEaseType);
            }
            else
            {
                // Setting both localPosition and Location places the token at once, with no tween.
                token.transform.localPosition = to.Position;
                token.Location = new Vector3(to.Position.x, to.Position.y, 0);
            }

            ChangeTokenAlpha(token, to);
        }

        public virtual void Move(Coordinate from, Coordinate to, BoardMove boardMove)
        {
            Log.Debug(String.Format("Board.Move(from: {0}, to: {1}, boardMove: {2})", from, to, boardMove));
            // Only Swap and Add are dispatched, and the base Add just logs, so Add moves need a
            // subclass.
            switch (boardMove)
            {
                case BoardMove.Swap:
                    Swap(from, to);
                    break;

                case BoardMove.Add:
                    Add(from, to);
                    break;

                default:
                    Log.Error(String.Format("Board.Move(from: {0}, to: {1}, boardMove: {2}) unhandled BoardMove", from, to, boardMove));
                    break;
            }
        }

        // called to swap two tokens around the board
        public virtual void Swap(Coordinate from, Coordinate to)
        {
            Log.Debug(String.Format("Board.Swap(from: {0}, to: {1})", from, to));

            // raise event so listeners can update their pre-move state
            State = BoardState.Moving;
            // State Moving has already set moved. The command event is raised with Handled true,
            // which this board's own OnBoardMoveCommand treats as a cue to clear the token flags
            // of the previous selection.
            Events.Raise(new BoardMoveCommandEvent
                         {
                             Handled = true,
                             Board = this,
                             Player = Player,
                             From = from,
                             To = to,
                             Campaign = Campaign
                         });

            // swap actual tokens
            Token from_token = Tokens[from.ToString()];
            Token to_token = Tokens[to.ToString()];

            // Both keys are swapped in Tokens before the animations start; the token objects then
            // tween to each other's positions.
            Tokens[to.ToString()] = Tokens[from.ToString()];
            Tokens[from.ToString()] = to_token;

            // Same x means a column swap; Matches uses this axis to order its region checks.
            if (to.Position.x - from.Position.x == 0)
            {
                lastMove = BoardAxis.File;
            }

            else
            {
                lastMove = BoardAxis.Rank;
            }

            from_token.Move(to.Position, animations.swapDuration, animations.swapEaseType);
            to_token.Move(from.Position, animations.swapDuration, animations.swapEaseType);

            // Leaving the swap in State Select puts Phase in Select, and ResolveMove moves the
            // state on from there.
            State = BoardState.Select;
        }

        public virtual void Add(Coordinate from, Coordinate to)
        {
            Log.Error(string.Format("Board.Add(from: {0}, to: {1}) override me", from, to));
        }

        public virtual IEnumerator GameOver()
        {
            Log.Debug(String.Format("Board.GameOver() Campaign={0}", Campaign));

            // Waits until every token is fully Ready, not just moving, and clears highlights
            // before the final state. Events go out in order: move resolved, checkpoint save, then
            // game over.
            yield return StartCoroutine(WaitForTokens(false));
            yield return StartCoroutine(AnimateHighlightClear());

            State = BoardState.GameOver;

            // raise event so subscribers can react to board resolution
            Events.Raise(new MoveResolvedEvent
                         {
                             Board = this
                         });

            Events.Raise(new Checkpoint.CheckpointSaveEvent
                         {
                             Handled = false
                         });

            Events.Raise(new BoardGameOverEvent
                         {
                             Board = this,
                             Campaign = Campaign
                         });
        }

        // level up is bit of an event inside an event
        // BoardState.LevelUp->BoardState.LevelUpDone
        public virtual IEnumerator LevelUp()
        {
            // After tokens settle and highlights clear, State LevelUp puts Phase in LevelUp. The
            // same two events as in GameOver are raised before all tokens fade out.
            Log.Debug(String.Format("Board.LevelUp() Campaign={0}", Campaign));
            yield return StartCoroutine(WaitForTokens(false));
            yield return StartCoroutine(AnimateHighlightClear());

            State = BoardState.LevelUp;

            // raise event so subscribers can react to board resolution
            Events.Raise(new MoveResolvedEvent
                         {
                             Board = this
                         });

            Events.Raise(new Checkpoint.CheckpointSaveEvent
                         {
                             Handled = false
                         });

            // fade out entire board
            yield return StartCoroutine(FadeTo());

            // the last level has been completed
            if (Campaign.Levels.Count > 1 && Level.Number + 1 > Campaign.Levels.Count)
            {
                // Reached when the campaign has more than one level and Level.Number + 1 exceeds
                // the level count. Example: with 5 levels, Number 4 gives 5 > 5, which is false,
                // so play continues; Number 5 gives 6 > 5 and ends the game. A one-level campaign
                // never ends here.
                StartCoroutine(GameOver());
            }

            else
            {
                Events.Raise(new BoardLevelUpEvent
                             {
                                 Board = this,
                                 Campaign = Campaign,
                                 Level = Level
                             });
                // Phase is LevelUp at this point, so AdvancePhase sets State to LevelingUp before
                // LevelUpDone below.
                AdvancePhase();
            }
            // LevelUpDone is set on both branches, including after GameOver has been started.
            State = BoardState.LevelUpDone;
        }

        public IEnumerator GotoLevelIndex(int index)
        {
            // Switches the campaign level, resets per-level board state and lays out a fresh
            // board. It reports NewLevel while the tokens are sent in, and Ready once all have
            // been sent.
            Log.Debug(String.Format("Board.GotoLevelIndex(index: {0})", index));

            // get the new level
            Campaign.GotoLevelIndex(index, LevelKind.Campaign);

            // reset state to new level spawn statuses and shufflebag contents
            Reset();

            // initial board layout of visible tiles
            CreateInitialLayout();

            // trigger animation
            State = BoardState.NewLevel;
            yield return StartCoroutine(AnimateNewBoard());
            State = BoardState.Ready;
        }

        public IEnumerator GotoLevelId(string id)
        {
            // Same sequence as GotoLevelIndex, but the level is chosen by id.
            Log.Debug(String.Format("Board.GotoLevelId(id: {0})", id));

            // get the new level
            Campaign.GotoLevelId(id);

            // reset state to new level spawn statuses and shufflebag contents
            Reset();

            // initial board layout of visible tiles
            CreateInitialLayout();

            // trigger animation
            State = BoardState.NewLevel;
            yield return StartCoroutine(AnimateNewBoard());
            State = BoardState.Ready;
        }

        public void HighlightRegion(List<List<string>> regions)
        {
            Log.Debug(String.Format("Board.HighlightRegion() regions.Count={0}", regions.Count));

            // for each of the regions
            foreach (var region in regions)
            {
                HighlightRegion(region);
            }
        }

        // clear all highlights out
        public void HighlightClear()
        {
            // Only MatchRegion tiles have their highlight switched off, while the tracking list is
            // cleared in full.
            Log.Debug(String.Format("Board.HighlightClear()"));

            // for each of the match region tiles, remove their highlight
            foreach (var key in MatchRegion)
            {
                Tile tile = tiles[key];
                tile.Highlight = false;
            }

            // track match regions for serialization
            HighlightedTiles.Clear();
        }

        // clear all highlights out
        public IEnumerator AnimateHighlightClear()
        {
            Log.Debug(String.Format("Board.AnimateHighlightClear()"));
            HighlightClear();
            // Clears at once, then waits highlightClearDuration, so callers pause for that long
            // before continuing.
            yield return BRIREVAN.WaitFor.Seconds(animations.highlightClearDuration);
        }

        public void HighlightRegion(List<string> region)
        {
            Log.Debug(String.Format("Board.HighlightRegion()"));
            // Union keeps HighlightedTiles free of duplicates. Each key must exist in tiles, or
            // the indexer throws.
            HighlightedTiles = HighlightedTiles.Union(region).ToList();

            // for each of the highlighted tiles, turn on the highlight
            foreach (var key in region)
            {
                Tile tile = tiles[key];
                tile.Highlight = true;
            }
        }

        public IEnumerator FadeTo()
        {
            return FadeTo(animations.fadeToTarget, animations.fadeToDuration, animations.fadeToEaseType);
        }

        // fade to a target alpha for all tokens on the board
        public IEnumerator FadeTo(float target, float duration, AutoMotion.EaseType easeType)
        {
            Log.Debug(String.Format("Board.FadeTo({0}, {1}, {2})", target, duration, easeType));

            // Each token's fade joins a parallel group named "FadeTo". The runner kept is the one
            // from the last token, and its count is polled until it reaches zero; with no tokens,
            // runner stays null and the method ends at once.
            var runner = default(RunnerInfo);
            foreach (Token token in Tokens.Values)
            {
                runner = token.FadeTo(target, duration, easeType).Parallel("FadeTo");
            }

            if (runner != null)
            {
                while (runner.count > 0)
                {
                    yield return null;
                }
            }
        }

        // calculate all of the possible moves per player turn
        protected virtual Dictionary<string, List<Coordinate>> GetPossibleMoves()
        {
            // cache the list internally
            if (possibleMoves == null)
            {
                // Built on first access and kept in possibleMoves, so later calls return the same
                // dictionary, reflecting the Rules and regions in force at that first call. Each
                // active tile is paired only with its south and east neighbours; ValidMove covers
                // the reverse directions by checking both key orders. Example: 3:3 yields the keys
                // "3:3,3:2" and "3:3,4:3".
                possibleMoves = new Dictionary<string, List<Coordinate>>();

                // check all of the board tiles
                foreach (var tile in ActiveTiles)
                {
                    Coordinate from = new Coordinate(tile);

                    // get the tile below
                    Coordinate to = CoordinateAt(from, Compass.South);

                    // PossibleMoves is a record of possible moves, which might not be valid for domain specific reasons
                    if (PossibleMove(from, to) != BoardMove.None)
                    {
                        var key = string.Format("{0},{1}", from.Key, to.Key);
                        possibleMoves[key] = new List<Coordinate> { from, to };
                    }

                    // get the tile to the right
                    to = CoordinateAt(from, Compass.East);

                    // PossibleMoves is a record of possible moves, which might not be valid for domain specific reasons
                    if (PossibleMove(from, to) != BoardMove.None)
                    {
                        var key = string.Format("{0},{1}", from.Key, to.Key);
                        possibleMoves[key] = new List<Coordinate> { from, to };
                    }
                }
            }

            return (possibleMoves);
        }

        // is there any valid move left on the board?
        public virtual bool HasMove()
        {
            // for each of the possible moves
            bool result = false;
            // With the base ValidMove every entry of PossibleMoves qualifies, so this is true
            // whenever any possible move exists; an overriding ValidMove makes it stricter.
            foreach (var entry in PossibleMoves.Values)
            {
                Coordinate from = entry[0];
                Coordinate to = entry[1];

                // see if any of them is a valid move
                if (ValidMove(from, to) != BoardMove.None)
                {
                    result = true;
                    break;
                }
            }

            return (result);
        }

        // get all of the valid moves
        protected virtual List<List<Coordinate>> GetMoves()
        {
            // Returns the shared _moves list, cleared and refilled on each call.
            _moves.Clear();

            // check all of the possible moves, seeing if they are valid in the current state
            foreach (var possible in PossibleMoves.Values)
            {
                Coordinate from = possible[0];
                Coordinate to = possible[1];

                if (ValidMove(from, to) != BoardMove.None)
                {
                    _moves.Add(possible);
                }
            }

            return (_moves);
        }

        // find the stack whose first tile is the given key
        protected virtual BoardStack FindStack(Coordinate id)
        {
            // Matches only a stack whose first (spawn) tile is the key. A key found elsewhere in a
            // stack, or in no stack, logs an error and gives null.
            foreach (BoardStack stack in stacks)
            {
                var index = stack.Tiles.IndexOf(id.Key);
                if (index == 0)
                {
                    return stack;
                }
            }

            Log.Error(String.Format("Board.FindStack(id: {0}) no stack found", id));
            return (null);
        }

        // find the stack by tile keys
        protected virtual BoardStack FindStack(Coordinate from, Coordinate to)
        {
            // Of the stacks whose Bottom equals the direction of travel, picks the first one
            // containing the destination. Example: 2:-1 to 2:2 is North, and among the
            // North-bottomed column stacks only 2:0..2:3 holds 2:2.
            Compass direction = MovementDirection(from, to);

            // find all of the stacks that we can use
            var filtered = stacks.Where(x => x.Bottom == direction).ToList();

            // look through our constrained set of stacks for one containing the destination
            foreach (BoardStack stack in filtered)
            {
                var index = stack.Tiles.IndexOf(to.Key);
                if (index >= 0)
                {
                    return stack;
                }
            }

            Log.Error(String.Format("Board.FindStack(from: {0}, to: {1}) no stack found", from, to));

            return (null);
        }

        //
        // accessors
        //

        private BoardState GetState()
        {
            return (state);
        }

        private void SetState(BoardState value)
        {
            // Repeated values are ignored, so setting the current state runs nothing below and
            // raises no event. The new value is stored before the side effects, so anything they
            // reach already reads the new State.
            if (state != value)
            {
                state = value;

                switch (State)
                {
                    case BoardState.New:
                        Phase = BoardPhase.None;
                        break;

                    case BoardState.Ready:
                        SwipeAction = SwipeAction.None;
                        // Entering Ready clears any swipe action, returns to the Move phase, and
                        // re-marks which tokens take part in a valid move.
                        Phase = BoardPhase.Move;
                        TokensSetMoveable();
                        break;

                    case BoardState.Moving:
                        moved = true;
                        break;

                    case BoardState.Select:
                        Phase = BoardPhase.Select;
                        break;

                    case BoardState.Resolve:
                        Phase = BoardPhase.Resolve;
                        break;

                    case BoardState.LevelUp:
                        Phase = BoardPhase.LevelUp;
                        break;

                    case BoardState.Resolved:
                        moved = false;
                        TokensReset();
                        break;

                    default:
                        // do nothing
                        break;
                }

                // Raised after the side effects, so any BoardPhaseEvent from the same change
                // reaches listeners before this BoardStateEvent.
                Events.Raise(new BoardStateEvent
                             {
                                 Board = this,
                                 Campaign = Campaign,
                                 State = state
                             });
            }
        }

        private BoardPhase GetPhase()
        {
            return (phase);
        }

        private void SetPhase(BoardPhase value)
        {
            // No event is raised for an unchanged phase.
            if (phase != value)
            {
                phase = value;

                Events.Raise(new BoardPhaseEvent
                             {
                                 Board = this,
                                 Phase = value
                             });
            }
        }

        private SwipeAction GetSwipeAction()
        {
            return (swipeAction);
        }

        private void SetSwipeAction(SwipeAction value)
        {
            if (swipeAction != value)
            {
                swipeAction = value;
            }
        }

        private Compass GetSwipeDirection()
        {
            return (swipeDirection);
        }

        private void SetSwipeDirection(Compass value)
        {
            swipeDirection = value;
        }

        protected virtual bool GetNeedsCursor()
        {
            if (CanHandleInput())
            {
                return (needsCursor);
            }
            return false;
        }

        protected virtual void SetNeedsCursor(bool value)
        {
            Log.Debug(String.Format("Board.SetNeedsCursor(value: {0})", value));
            // Initialize calls ConfigureInputMode after CreateSelectors, so at that point the
            // cursor exists and its visibility is applied right away.
            needsCursor = value;
            if (Cursor != null)
            {
                Cursor.Visible = needsCursor;
            }
        }

        private GameRules GetGameRules()
        {
            return (Game.Campaign.Rules);
        }

        //
        // event handlers
        //

        protected virtual void OnSimpleTap2Fingers(Gesture gesture)
        {
            // A two-finger tap advances the phase by one step.
            Log.Debug(String.Format("Board.SimpleTap2Fingers({0})", gesture));
            AdvancePhase();
        }

        // triggered when swipe begins
        protected virtual void OnSwipeStart(Gesture gesture)
        {
            // Only the first finger counts. The action is cleared here so OnSwipe can choose it
            // afresh.
            if (gesture.fingerIndex == 0)
            {
                var position = Camera.main.ScreenToWorldPoint(gesture.position);
                Log.Debug(
                          String.Format(
                                        "Board.OnSwipeStart() Phase={0}, State={1}, SwipeAction={2}, SwipeDirection={3}, position={4}", Phase, State,
                                        SwipeAction, SwipeDirection, position));

                SwipeAction = SwipeAction.None;
            }
        }

        // triggered while swiping
        protected virtual void OnSwipe(Gesture gesture)
        {
            if (gesture.fingerIndex == 0)
            {
                var position = Camera.main.ScreenToWorldPoint(gesture.position);

                // The action depends on the state. A swipe with a token picked means Swap, over a
                // match-region tile during selection means Select, while resolving or filling
                // means Fill, and during LevelUp means AdvancePhase.
                switch (State)
                {
                    case BoardState.Move:
                        SwipeAction = SwipeAction.Swap;
                        break;

                    case BoardState.Select:
                    case BoardState.Selecting:
                    case BoardState.Unselecting:
                        Tile tile = TileAt(position);
                        if (tile != null)
                        {
                            if (MatchRegion.Contains(tile.id))
                            {
                                SwipeAction = SwipeAction.Select;
                            }
                        }
                        break;

                    case BoardState.Resolve:
                    case BoardState.Resolving:
                    case BoardState.Fill:
                        SwipeAction = SwipeAction.Fill;
                        break;

                    case BoardState.LevelUp:
                        SwipeAction = SwipeAction.AdvancePhase;
                        break;

                    default:
                        Log.Warning(String.Format("Board.OnSwipe() unhandled State={0}", State));
                        break;
                }
            }
        }

        protected virtual void OnSwipeEnd(Gesture gesture)
        {
            if (gesture.fingerIndex == 0)
            {
                var position = Camera.main.ScreenToWorldPoint(gesture.position);
                Log.Debug(
                          String.Format(
                                        "Board.OnSwipeEnd() Phase={0}, State={1}, SwipeAction={2}, SwipeDirection={3}, position={4}", Phase, State,
                                        SwipeAction, SwipeDirection, position));

                // capture the swipe direction
                switch (gesture.swipe)
                {
                    // Horizontal swipes map to East, and all others, including no direction, to
                    // North.
                    case EasyTouch.SwipeDirection.Left:
                    case EasyTouch.SwipeDirection.Right:
                        SwipeDirection = Compass.East;
                        break;

                    case EasyTouch.SwipeDirection.None:
                    case EasyTouch.SwipeDirection.Up:
                    case EasyTouch.SwipeDirection.Down:
                    case EasyTouch.SwipeDirection.UpLeft:
                    case EasyTouch.SwipeDirection.UpRight:
                    case EasyTouch.SwipeDirection.DownLeft:
                    case EasyTouch.SwipeDirection.DownRight:
                    case EasyTouch.SwipeDirection.Other:
                        SwipeDirection = Compass.North;
                        break;

                    default:
                        Log.Error(string.Format("Board.OnSwipeEnd() unhandled EasyTouch.SwipeDirection"));
                        break;
                }

                // each swipeMove has specific actions on the actual board
                switch (SwipeAction)
                {
                    case SwipeAction.None:
                        // A plain tap (no action chosen during the swipe) advances the phase when
                        // it lands off the board or outside the match region; taps inside the
                        // match region do nothing here.
                        Tile tile = TileAt(position);
                        if (tile == null)
                        {
                            // clicked offboard
                            SwipeAction = SwipeAction.AdvancePhase;
                            AdvancePhase();
                        }
                        else
                        {
                            if (MatchRegion.Contains(tile.id) == false)
                            {
                                // clicked outside the match region
                                SwipeAction = SwipeAction.AdvancePhase;
                                AdvancePhase();
                            }
                        }
                        break;

                    case SwipeAction.Swap:
                        // do nothing
                        break;

                    case SwipeAction.Select:
                        // do nothing
                        break;

                    case SwipeAction.Fill:
                        State = BoardState.Filling;
                        break;

                    case SwipeAction.AdvancePhase:
                        AdvancePhase();
                        break;

                    case SwipeAction.Resolve:
                        // do nothing
                        break;

                    default:
                        Log.Error(String.Format("Board.OnSwipeEnd() unhandled SwipeAction"));
                        break;
                }

                // Cleared at the end so the next gesture starts fresh.
                SwipeAction = SwipeAction.None;
            }
        }

        // called when a tile is added to the selection
        private void OnCoordinateSelectionAdd(CoordinateSelection sender, Coordinate coordinate)
        {
            // Mirrors the selection onto the tile's Selected flag, which
            // Matches(Dictionary<string, Tile>) later reads.
            Tile tile = TileAt(coordinate);

            if (tile != null)
            {
                tile.Selected = true;
            }
            else
            {
                Log.Error(String.Format("Board.OnCoordinateSelectionAdd() no tile at coordinate={0}", coordinate));
            }
        }

        // called when a tile is removed from the selection
        private void OnCoordinateSelectionRemove(CoordinateSelection sender, Coordinate coordinate)
        {
            Tile tile = TileAt(coordinate);

            if (tile != null)
            {
                tile.Selected = false;
            }
            else
            {
                Log.Error(String.Format("Board.OnCoordinateSelectionRemove() no tile at coordinate={0}", coordinate));
            }

            // all tokens are deselected that could be deselected
            if (sender.Count < 1)
            {
                // When the last coordinate is removed while unselecting, the board returns to
                // Selecting if a swap happened this turn, and to Ready otherwise.
                if (State == BoardState.Unselecting)
                {
                    if (Moved)
                    {
                        State = BoardState.Selecting;
                    }
                    else
                    {
                        State = BoardState.Ready;
                    }
                }
            }
        }

        // poll for input each frame
        public void Update()
        {
            // if a screen is open block Board input from being considered
            if (ScreenManager.IsOpen)
            {
                return;
            }

            // prevent accidentally processing Board input when the Board isn't handling IO
            if (!CanHandleInput())
            {
                return;
            }

            // ReInput may not have been ready in Start, so the player is fetched here until found.
            if (input == null)
            {
                Log.Debug(String.Format("Board.Update() looking for player 0"));
                input = ReInput.players.GetPlayer(0);
            }

            // Action2 cancels a selection by re-selecting the marked coordinate, which takes the
            // deselect branch of SelectedCoordinate; with nothing selected it opens the main menu
            // instead. This runs before the UI-pointer check, so it works even with the pointer
            // over UI.
            if (input != null && input.GetButtonDown("Action2"))
            {
                Log.Debug(String.Format("Board.Update() overriding scene BoardScene.OnMenu()"));

                Coordinate coordinate = SelectedCoordinate();
                if (coordinate != null)
                {
                    SelectedCoordinate(coordinate);
                }
                else
                {
                    Events.Raise(new BRIREVAN.Events.UI.MenuOpenEvent { ScreenId = ScreenId.MainMenu });
                }
            }

            // ignore clicks on UI elements
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // Only local and remote players drive the board from here, and when networked only if
            // NetworkManager.IsOwner accepts the player. AI and NPC players never take this input.
            switch (Player.Kind)
            {
                case PlayerKind.Local:
                    // if we're networked and we're not the owner
                    if (Networked)
                    {
                        if (NetworkManager.IsOwner(Player) == false)
                        {
                            return;
                        }
                    }
                    break;

                case PlayerKind.Remote:
                    if (Networked)
                    {
                        if (NetworkManager.IsOwner(Player) == false)
                        {
                            return;
                        }
                    }
                    break;

                case PlayerKind.AI:
                    return;

                case PlayerKind.NPC:
                    return;

                default:
                    Log.Error(string.Format("Board.Update() unhandled Player.Kind={0}", Player.Kind));
                    return;
            }

            HandleInput();
        }

        // look for input, convert it in an action
        protected virtual void HandleInput()
        {
            if (!CanHandleInput())
            {
                return;
            }

            // A press is the first frame of the left button, and held is any later frame; nothing
            // happens while the button is up.
            bool leftMousePressed = Input.GetMouseButtonDown(0);
            bool leftMouseDown = false;
            if (!leftMousePressed)
            {
                leftMouseDown = Input.GetMouseButton(0);
            }

            if (!leftMousePressed && !leftMouseDown)
            {
                return;
            }

            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            int layerMask = 0;
            Ray ray;
            RaycastHit hit;
            Tile tile = null;
            Token selectedToken = null;

            switch (Phase)
            {
                case BoardPhase.None:
                case BoardPhase.Resolve:
                case BoardPhase.LevelUp:
                    // do nothing
                    break;

                case BoardPhase.Move:

                    // select tokens to move (on left mouse down)
                    if (leftMousePressed)
                    {
                        List<string> region;

                        // when editing the full board is a valid region
                        if (EditorMode)
                        {
                            // The editor can start a move anywhere on the board, while play limits
                            // it to MoveRegion.
                            region = ActiveTiles;
                        }
                        else
                        {
                            region = MoveRegion;
                        }

                        tile = TileAt(position);

                        // clicks on tiles outside the region switch to selecting
                        if (tile != null && region.Contains(tile.id) == false)
                        {
                            // A press on a tile outside that area switches the board to selecting
                            // instead of picking up a token. A press that hits no tile still goes
                            // on to the token raycast.
                            State = BoardState.Select;
                        }
                        else
                        {
                            // raycast for the token that was clicked on
                            Log.Verbose(String.Format("Board.Update() leftMousePressed"));
                            // The raycast only hits objects on the Tokens layer, so tiles under a
                            // token do not block it.
                            layerMask = (1 << (LayerMask.NameToLayer("Tokens") & 0x1f));
                            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                            {
                                selectedToken = hit.collider.GetComponent<Token>();
                                if (selectedToken != null)
                                {
                                    Log.Debug(String.Format("Board.HandleInput() token={0}", selectedToken));
                                    // Only Ready or Moving tokens can be grabbed. The touch-down
                                    // event is handled by OnTokenTouchDown, which applies the area
                                    // rules.
                                    if (selectedToken.State == TokenState.Ready || selectedToken.State == TokenState.Moving)
                                    {
                                        Events.Raise(new TokenTouchDownEvent
                                                     {
                                                         Token = selectedToken,
                                                         PointerLocation = Input.mousePosition,
                                                         Drag = true
                                                     });
                                    }
                                }
                            }
                        }
                    }
                    break;

                case BoardPhase.Select:
                    // changing the marker position
                    layerMask = (1 << LayerMask.NameToLayer("Tiles"));
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    // we're touching a tile
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                    {
                        tile = hit.collider.GetComponent<Tile>();
                        if (tile != null)
                        {
                            // only accept clicks in the match area
                            if (MatchRegion.Contains(tile.id))
                            {
                                // On a press, or while still in plain Select, the tile decides the
                                // mode: an already selected tile starts Unselecting, and any other
                                // starts Selecting. The mode then holds for the rest of the drag,
                                // because State is no longer Select.
                                if (leftMousePressed || State == BoardState.Select)
                                {
                                    if (tile.Selected)
                                    {
                                        State = BoardState.Unselecting;
                                    }
                                    else
                                    {
                                        State = BoardState.Selecting;
                                    }
                                }

                                // add to selection
                                if (leftMousePressed || SwipeAction == SwipeAction.Select)
                                {
                                    // Tiles are added or removed on the press itself, and after
                                    // that only while a swipe is in the Select action; with a bare
                                    // held button, tiles passed over after the first are left
                                    // alone.
                                    if (State == BoardState.Selecting)
                                    {
                                        CoordinateSelection.Add(tile.Coordinate);
                                    }
                                    else
                                    {
                                        CoordinateSelection.Remove(tile.Coordinate);
                                    }
                                }
                            }
                        }
                    }
                    break;

                default:
                    Log.Warning(string.Format("Board.HandleInput() unhandled Phase={0}", Phase));
                    break;
            }
        }

        // called when input mode changed
        protected virtual void OnInputModeChange(InputModeChangeEvent e)
        {
            Log.Debug(String.Format("Board.OnInputModeChange({0})", e));

            if (CanHandleInput())
            {
                // update cursor visibility
                ConfigureInputMode(e.InputMode);
            }
        }

        protected virtual void ConfigureInputMode(InputMode inputMode = InputMode.None)
        {
            Log.Debug(String.Format("Board.ConfigureInputMode(inputMode: {0})", inputMode));

            // None means use the game's current mode. Mouse hides the cursor, and Keyboard or
            // Controller show it. Any other value, including None with no Game, leaves the cursor
            // unchanged and logs an error.
            if (inputMode == InputMode.None)
            {
                if (Game != null)
                {
                    inputMode = Game.InputMode;
                }
            }

            switch(inputMode) {
            case InputMode.Mouse:
                NeedsCursor = false;
                break;

            case InputMode.Keyboard:
            case InputMode.Controller:
                NeedsCursor = true;
                break;

            default:
                Log.Error(string.Format("Board.ConfigureInputMode(inputMode: {0}) unexpected inputMode", inputMode));
                break;
            }
        }

        // advance the board in response to a user action
        public virtual void OnTokenTouchDown(TokenTouchDownEvent e)
        {
            Log.Debug(string.Format("Board.OnTokenTouchDown() e={0}, Board.State={1}", e, State));

            // Touches count only in Ready or Move, the states where a first or second pick is
            // expected.
            Token token = e.Token;

            // board isn't accepting movement
            if (State == BoardState.Move || State == BoardState.Ready)
            {
                Coordinate coordinate = CoordinateAt(token);
                Coordinate currentlySelected = SelectedCoordinate();

                Log.Debug(
                          string.Format(
                                        "Board.OnTokenTouchDown() token.sortingOrder={0}, coordinate={1}, token.transform.position={2}, token.transform.localPosition={3}, currentlySelected={4}",
                                        token.sprite.sortingOrder, coordinate, token.transform.position, token.transform.localPosition, currentlySelected));

                // let players touch toggle/untoggle a token
                if (coordinate != null)
                {
                    // Example: with default rules a token at 6:3 (in MoveRegion) can be touched
                    // and one at 7:3 cannot; with SwapInMatchAreaOnly, 6:3 is refused too. Outside
                    // the editor, tokens whose CanTouch is false are always refused.
                    bool canTouch = false;

                    // in the level editing board we need to be able to touch all tokens 
                    if (EditorMode)
                    {
                        canTouch = true;
                    }

                    // tokens can only be touched if they are in the associated area
                    else if (token.CanTouch)
                    {
                        // some games only allow you to swap in the match area
                        if (Rules.HasFlag(GameRules.SwapInMatchAreaOnly))
                        {
                            if (MatchRegion.Contains(coordinate.Key))
                            {
                                canTouch = true;
                            }
                        }

                        // by default you are allowed to swap in the move area
                        else
                        {
                            if (MoveRegion.Contains(coordinate.Key))
                            {
                                canTouch = true;
                            }
                        }
                    }

                    if (canTouch)
                    {
                        // if we touch a new token (not the same token as before)
                        if (coordinate != currentlySelected)
                        {
                            // A touch on a token other than the selected one raises the pickup
                            // (which marks its swap partners), records whether it was grabbed
                            // while moving, and lifts it. Touching the selected token again skips
                            // this and only deselects.
                            Events.Raise(new BoardPickupEvent
                                         {
                                             Board = this,
                                             Token = token
                                         });
                            SetHurryTokens(token);
                            token.Pickup(e.PointerLocation, e.Drag);
                        }

                        // Example: with nothing selected, touching 3:3 selects it and sets State
                        // Move. A later drop on 3:2 makes OnTokenTouchUp call
                        // SelectedCoordinate(3:2), which performs the swap.
                        SelectedCoordinate(coordinate);
                    }
                    else
                    {
                        Log.Verbose(
                                    string.Format(
                                                  "Board.OnTokenTouchDown() e={0}, rejected touch due to canTouch=false Board.State={1}", e, State));
                    }
                }
                else
                {
                    Log.Verbose(
                                string.Format(
                                              "Board.OnTokenTouchDown() e={0}, rejected touch due to no Coordinate found for touched token Board.State={1}", e,
                                              State));
                }
            }
            else
            {
                Log.Verbose(
                            string.Format(
                                          "Board.OnTokenTouchDown() e={0}, rejected touch due to Board.State={1}", e, State));
            }
        }

        public virtual void OnTokenTouchUp(TokenTouchUpEvent e)
        {
            Log.Debug(string.Format("Board.OnTokenTouchUp() e={0}, State={1}", e, State));

            Token token = e.Token;

            if (token != null)
            {
                // determine if we need to move token to new space before triggering a move request
                if (State == BoardState.Move)
                {
                    Tile tile = null;
                    int layerMask = 0;
                    layerMask |= 1 << (LayerMask.NameToLayer("Tiles") & 0x1f);
                    RaycastHit hit;
                    // The drop target is the first tile hit by a ray cast from the token along its
                    // forward axis, that is, the tile under the dragged token.
                    if (Physics.Raycast(token.transform.position, token.transform.forward, out hit, Mathf.Infinity, layerMask))
                    {
                        tile = hit.collider.GetComponent<Tile>();
                    }

                    Coordinate coordinate = (tile == null) ? null : tile.Coordinate;

                    Coordinate currentlySelected = SelectedCoordinate();
                    Log.Debug(
                              string.Format("Board.OnTokenTouchUp() move detection, tile coordinate={0}, currentlySelected={1}",
                                            coordinate, currentlySelected));

                    // trigger action to move tokens (if we've moved from one tile to another tile)
                    if (coordinate != null)
                    {
                        // Dropping back on the selected tile keeps the selection; dropping on
                        // another tile makes it the second pick and attempts the move.
                        if (coordinate != currentlySelected)
                        {
                            Log.Debug(
                                      string.Format(
                                                    "Board.OnTokenTouchUp() token dropped on another token/tile at coordinate={0}", coordinate));
                            SelectedCoordinate(coordinate);
                        }
                    }
                }

                // fire release event
                Events.Raise(new BoardReleaseEvent
                             {
                                 Board = this,
                                 Token = token
                             });

                // Release runs after the move attempt, so a valid swap has already re-keyed the
                // token by the time it is released.
                token.Release();

                // With no cursor, the cursor is snapped back onto the marker; the selection
                // stays, so a second click can make the move.
                if (NeedsCursor == false )
                {
                    // snap the visible selection to the same point as the marker selection
                    Coordinate coordinate = SelectedCoordinate();
                    if (coordinate != null)
                    {
                        Cursor.Coordinate = coordinate;
                    }
                }
            }
        }

        // translate a model move object into an animation move on a board object
        protected virtual void OnBoardMoveCommand(BoardMoveCommandEvent e)
        {
            Log.Debug(String.Format("Board.OnBoardMoveCommand({0})", e));

            // Handled commands come from Swap on this board and only clear token flags. Unhandled
            // ones are played out: commentary and an animated command first, then either a
            // simulated drag or two direct selections.
            if (e.Handled)
            {
                // hide shadows from previous selection
                TokensReset();
            }
            else
            {
                // support for non-default commentary
                if (e.Commentary != null)
                {
                    Events.Raise(new Tips.CommentaryDisplayCommandEvent {
                            Handled    = true,
                            Commentary = e.Commentary
                        });
                }
                else
                {
                    Log.Debug(String.Format("Board.OnBoardMoveCommand(e: {0}) no commentary, not even blank commentary, to display", e));
                }

                Events.Raise(new Commands.AnimatedCommandEvent
                             {
                                 Handled = false,
                                 Text = e.Text,
                                 Show = e.Show,
                                 Hide = e.Hide,
                                 Ping = e.Ping,
                                 Shake = e.Shake
                             });

                // if we have a start and end, move the tokens
                if ((e.From != null) &&
                    (e.To   != null))
                {
                    // are we simulating the player drag?
                    if (e.Duration > 0)
                    {
                        // A positive Duration replays the move as a drag of the token at From.
                        Token token = TokenAt(e.From);
                        if (token != null)
                        {
                            StartCoroutine(SimulateDragToken(token: token, from: e.From, to: e.To, mapPlane: MapPlane.XY, boardAnimations: e.BoardAnimations));
                        }
                        else
                        {
                            Log.Error(String.Format("Board.OnBoardMoveCommand(e: {0}) failed to find token at e.From={1}", e, e.From));
                        }
                    }

                    // select both coordinates
                    else
                    {
                        // With nothing selected beforehand, the first call selects From. The
                        // second call is then the second pick and attempts the move to To, so both
                        // happen in this frame.
                        SelectedCoordinate(e.From);
                        SelectedCoordinate(e.To);
                    }
                }
                else
                {
                    Log.Debug(String.Format("Board.OnBoardMoveCommand(e: {0}) no move to make", e));
                }
            }
        }

        // simulate the act of a human using a drag motion on the token
        public virtual IEnumerator SimulateDragToken(Token token, Coordinate from, Coordinate to, MapPlane mapPlane = MapPlane.XY, BoardAnimations boardAnimations = null)
        {
            Log.Debug(String.Format("Board.SimulateDragToken(token: {0}, from: {1}, to: {2})", token, from, to));

            // Uses the event's animation settings when given, and the board's otherwise. The drag
            // is produced entirely through the same touch events a player causes, so the selection
            // and move rules are identical.
            float moveDuration = animations.moveDuration;
            float timeScale = 1.0f;

            if (boardAnimations != null)
            {
                moveDuration = boardAnimations.moveDuration;
                timeScale = boardAnimations.timeScale;
            }

            // touch down
            Vector3 pointerLocation = Camera.main.WorldToScreenPoint(token.transform.position);
            Events.Raise(new TokenTouchDownEvent
                         {
                             Token = token,
                             PointerLocation = pointerLocation,
                             Drag = false
                         });

            // raise it up slightly to make it feel like we're dragging it
            float offset = 0.2f;
            Vector3 directionToPlane;
            if (mapPlane == MapPlane.XY)
            {
                directionToPlane = -token.transform.forward;
            }
            else
            {
                directionToPlane = token.transform.up;
            }
            // Lifts the token 0.2 units off the board plane, along -forward for the XY plane or
            // along up otherwise; the tween target below keeps the same offset.
            token.transform.position = token.transform.position + (directionToPlane * offset);
            token.State = TokenState.Dragging;

            // move to the other token
            var localPosition = new Vector3(to.Position.x, to.Position.y, 0) + (directionToPlane * offset);
            var tween = token.transform.DOLocalMove(localPosition, moveDuration);
            // Under DOTween, a timeScale above 1 plays the tween faster and one below 1 slower.
            tween.timeScale = timeScale;
            yield return tween.WaitForCompletion();

            // drop it onto the other token
            pointerLocation = Camera.main.WorldToScreenPoint(token.transform.position);
            // The drop raises TokenTouchUpEvent; OnTokenTouchUp finds the tile under the token and
            // makes it the second pick.
            Events.Raise(new TokenTouchUpEvent
                         {
                             Token = token,
                             PointerLocation = pointerLocation
                         });
        }

        protected virtual void OnCheckpointLoadController(Checkpoint.CheckpointLoadControllerEvent e)
        {
            // Acts only once the event comes back handled. Null data means no saved board, so
            // Initialize lays out a new game.
            if (e.Handled)
            {
                Log.Debug(String.Format("Board.OnCheckpointLoadController({0})", e));

                State = BoardState.Loading;

                // might be null json
                if (e.Data != null)
                {
                    Initialize(e.Data.ToString());
                }
                else
                {
                    Initialize(null);
                }
            }
        }

        // return to normal board game state
        protected virtual void OnBoardScoreBonusDone(BoardScoreBonusDoneEvent e)
        {
            Log.Debug(String.Format("Board.OnBoardScoreBonusDone({0})", e));

            // Only sets LevelBonusDone; SetState has no side effect for that state beyond the
            // BoardStateEvent.
            State = BoardState.LevelBonusDone;
        }

        // subclass override this if you want to handle this event
        protected virtual void OnTokenSetOwner(TokenSetOwnerEvent e)
        {
            // do nothing
        }

        // mark the tokens the picked up token can be swapped with
        protected virtual void OnBoardPickup(BoardPickupEvent e)
        {
            // Clears every token's flags, then marks as Moveable each of the four neighbours that
            // ValidMove accepts together with the picked-up token.
            Log.Debug(String.Format("Board.OnBoardPickup({0}", e));

            IBoard board = e.Board;
            Coordinate from = board.CoordinateAt(e.Token);
            TokensReset();

            Coordinate with;
            List<Compass> directions = new List<Compass>{ Compass.North, Compass.South, Compass.East, Compass.West };
            foreach (Compass direction in directions)
            {
                with = board.CoordinateAt(coordinate: from, direction: direction, distance: 1);

                if (with != null)
                {
                    if (board.ValidMove(from, with) != BoardMove.None)
                    {
                        Token withToken = board.Tokens[with.Key];
                        withToken.Moveable = true;
                    }
                }
            }
        }

        // mark all tokens that are part of a valid move as moveable
        protected virtual void TokensSetMoveable()
        {
            Log.Debug(String.Format("Board.TokensSetMoveable()"));

            // Flattens all valid move pairs into one list of coordinates and flags each token
            // found there. Nothing is cleared here; TokensReset clears the flags at Resolved and
            // on pickup.
            var moves = Moves;

            // get all coordinates that we can work with
            var allMoves = moves.SelectMany(m => m).ToList();

            // for each of the tokens, check and see if it's one of our valid moves
            foreach(Token token in Tokens.Values)
            {
                Coordinate atCoordinate = CoordinateAt(token);
                if (allMoves.Contains(atCoordinate))
                {
                    token.Moveable = true;
                }
            }
        }

        // make a token selectable if nobody owns it
        protected virtual void TokensSetSelectable(Token token)
        {
            Log.Debug(String.Format("Board.TokensSetSelectable()"));

            if (token != null)
            {
                // Only tokens with no owner become selectable; owned tokens keep their flag as it
                // was.
                if (string.IsNullOrEmpty(token.Owner))
                {
                    token.Selectable = true;
                }
            }
        }

        // all tokens become unselectable/unmoveable
        protected virtual void TokensReset()
        {
            Log.Debug(String.Format("Board.TokensReset() State={0}", State));
            foreach(Token token in Tokens.Values)
            {
                token.Selectable = false;
                token.Moveable = false;
            }
        }

        // hurry tokens when a moving token is picked up
        protected virtual bool SetHurryTokens(Token token)
        {
            bool result;
            // Example: with the feature on and the grabbed token still sliding (Moving), the
            // result is true; a Ready token, or the feature switched off, gives false.
            if (enableHurryTokens == false)
            {
                result = false;
            }
            else if (token.State != TokenState.Moving)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            Log.Debug(String.Format("Board.SetHurryTokens() returning {2} token State={0}, enableHurryTokens = {1}", token.State, enableHurryTokens, result));

            hurryTokens = result;
            return result;
        }

        // return false if a modal is open and the Board might be processing input for the wrong state
        protected bool CanHandleInput()
        {
            // True only while the application is in Normal mode for this board. Other modes block
            // input here, and also make NeedsCursor read as false.
            if (ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this))
            {
                return true;
            }

            return false;
        }

        // pulse the token at a coordinate
        public virtual void PulseToken(Coordinate at, TokenPulseKind pulseKind = TokenPulseKind.Punch)
        {
            Log.Verbose(String.Format("Braletix.Board.PulseToken(at: {0})", at));
            if (at != null)
            {
                // Tokens outside MoveRegion are never pulsed by this method, and a null coordinate
                // is only logged.
                if (MoveRegion.Contains(at.Key))
                {
                    Token token = TokenAt(at);
                    if (token != null)
                    {
                        token.Pulse(pulseKind);
                    }
                }
            }
            else
            {
                Log.Error(String.Format("Braletix.Board.PulseToken(at: {0}) at is null", at));
            }
        }

        // pulse the given token
        public virtual void PulseToken(Token token, TokenPulseKind pulseKind = TokenPulseKind.Punch)
        {
            Log.Verbose(String.Format("Braletix.Board.PulseToken(token: {0})", token));
            // A token that is not on the board has no coordinate and is skipped without a log.
            Coordinate at = CoordinateAt(token);
            if (at != null)
            {
                PulseToken(at, pulseKind);
            }
        }

        // toggle the autoplayer on and off
        public virtual void ToggleAutoplay()
        {
            CreateAutoplayer();       // this is a component on the board object, so there can only be one active anyways

            // The settings are rewritten on every toggle; then the autoplayer is stopped if it is
            // running, or started on this board otherwise.
            Autoplayer.SingleShot   = false;
            Autoplayer.Randomize    = true;
            Autoplayer.PauseDuration = 3.0f;
            Autoplayer.FluidPlay = true;
            Autoplayer.MaxTurns = 0;
            Autoplayer.MaxLevel = 0;

            if (Autoplayer.IsRunning)
            {
                Autoplayer.Stop(true);
            }
            else
            {
                Autoplayer.Play(this);
            }
        }

        // create the autoplayer component on the board
        public virtual void CreateAutoplayer()
        {
            // Created only once; later calls keep the existing component.
            if (Autoplayer == null)
            {
                var node = new GameObject("Autoplayer");
                node.transform.parent = transform;

                Autoplayer = gameObject.AddComponent<BoardAutoplayer>();
            }
        }

        // take a screenshot of the board and save it to the SettingsKey.ShareCapture file
        public IEnumerator TakeScreenshot()
        {
            Log.Debug(String.Format("Board.TakeScreenshot()"));

            // the ScreenCaptureBeforeEvent might need the filename reserved
            var captureFilename = Settings.FilenameFromKey(SettingsKey.ShareCapture, ".png");

            // The filename is resolved first and passed in the before-event so listeners can
            // prepare for it. The capture waits for the end of the frame, so the rendered image is
            // complete.
            Events.Raise(new BRIREVAN.Events.UI.ScreenCaptureBeforeEvent { Filename = captureFilename, Sender = this });

            yield return new WaitForEndOfFrame();

            // The captured texture is encoded to PNG and written with File.WriteAllBytes, which
            // replaces any existing file of that name.
            var capture = ApplicationHelper.CaptureTexture(gameObject, -10);
            var bytes = capture.EncodeToPNG();

            File.WriteAllBytes(captureFilename, bytes);
            Log.Debug(String.Format("Board.TakeScreenshot() screenshot written to captureFilename {0}", captureFilename));

            Events.Raise(new BRIREVAN.Events.UI.ScreenCaptureAfterEvent { Filename = captureFilename, Sender = this });
        }

        //
        // Board overrides
        //

        public override string ToString()
        {
            // Rows are printed from y = height-1 down to 0, so the top of the board comes first.
            // Empty keys show "-", null tokens "?", and tokens their Number. Example row for y=0
            // with the base stacks: "-,-,3,1,4,2,-,-".
            if (Tokens == null)
            {
                return (base.ToString());
            }

            List<List<string>> board = new List<List<string>>();

            // iterate over the rows in reverse, so the top row is printed first
            for (var y = (height - 1); y >= 0; y--)
            {
                List<string> row = new List<string>();
                for (var x = 0; x < width; x++)
                {
                    string key;
                    key = string.Format("{0}:{1}", x, y);

                    if (Tokens.ContainsKey(key))
                    {
                        if (Tokens[key] == null)
                        {
                            Debug.LogError(String.Format("Board.ToString() tried to reference null token at coordinate={0}", key));
                            row.Add("?");
                        }
                        else
                        {
                            row.Add(Tokens[key].Number.ToString());
                        }
                    }
                    else
                    {
                        row.Add("-");
                    }
                }

                board.Add(row);
            }

            List<string> rows = new List<string>();
            foreach (List<string> row in board)
            {
                rows.Add(String.Join(",", row.ToArray()));
            }

            return (string.Format("Board\n{0}", String.Join("\n", rows.ToArray())));
        }
    }
}
