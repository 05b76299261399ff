/*
 * Shows the player a hint for an available move by animating the source token of one of the
 * board's moves toward its target, and decides when tips are shown by raising
 * TipDisplayCommandEvent. Viewed-tip lists are loaded in OnEnable, and the tip lists for the
 * current level are reloaded when the game state becomes Ready or NewLevel. A hint request first
 * tries to show an unviewed auto tip, and plays the move animation only when no auto tip is shown.
 * nextMove steps through the board's moves on successive hints and goes back to 0 when a move
 * resolves or the game resets. Viewed auto tip ids stay in memory, while viewed general tip ids
 * are saved to a file by ShowTip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.UI;
using DG.Tweening;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Serializers;
using BRIREVAN.Tokens;
using BRIREVAN.UI;
using BRIREVAN.Tips;

namespace BRIREVAN.Boards
{
    public class BoardHint : Animations.AnimationHandler
    {
        /// <summary>
        /// Stop increments this after every hint, so each hint shows the following move;
        /// AnimateShowHint wraps it back to 0 once it reaches the number of moves.
        /// </summary>
        protected int nextMove;    //index of the next possible move to display
        
        /// <summary>
        /// Both are set by AnimateShowHint and put back in place by Stop; they stay null until the
        /// first hint, and Stop logs an error if they are still null.
        /// </summary>
        protected Token fromToken, toToken;     //Tokens for the move being displayed

        /// <summary>
        /// Overwritten with fromToken's scale at the start of each hint; Stop applies it to both
        /// tokens.
        /// </summary>
        protected Vector3 scaleOriginal = Vector3.one;      //scale of the touched token
        /// <summary>
        /// Peak scale of the pulse that AnimateShowHint plays before sliding the token.
        /// </summary>
        protected Vector3 scaleTo = new Vector3(1.3f, 1.3f, 1.3f);   //scale to move to

        /// <summary>
        /// Captured before fromToken fades to zero so the fade back and Stop can restore it.
        /// </summary>
        protected float originalAlpha = 1.0f;   //the original alpha of the touched sprite

        /// <summary>
        /// Auto tips are the TipKind.Tip entries for the current level, shown one per call of
        /// ShowAutoTip in list order.
        /// </summary>
        protected List<Tip> AutoTips { get; set; }
        /// <summary>
        /// Tutorial tips for the current level; their position is tracked by TutorialTipIndex.
        /// </summary>
        protected List<Tip> TutorialTips { get; set; }
        /// <summary>
        /// All tips loaded with TipKind.None and no level id; ShowTip and ShowTipWarning search
        /// this list by id and send it with the index to display.
        /// </summary>
        protected List<Tip> Tips { get; set; }

        /// <summary>
        /// Recreated empty in OnEnable and never written to a file, so auto tips can show again
        /// after the component is re-enabled.
        /// </summary>
        protected List<string> ViewedAutoTipIds { get; set; }
        /// <summary>
        /// Loaded from the ViewedTips settings file; ShowTip appends to it and saves it again, and
        /// OnTipResetCommand clears it in memory.
        /// </summary>
        protected List<string> ViewedTipIds { get; set; }
        /// <summary>
        /// Only the count of this list is used, as the starting TutorialTipIndex.
        /// </summary>
        protected List<string> ViewedTutorialTipIds { get; set; }

        /// <summary>
        /// Position of the next auto tip in AutoTips; set back to 0 whenever the tip lists are
        /// reloaded.
        /// </summary>
        protected int AutoTipIndex { get; set; }
        /// <summary>
        /// Starts at the number of viewed tutorial ids, so with 3 ids already viewed the next
        /// tutorial tip is at index 3.
        /// </summary>
        protected int TutorialTipIndex { get; set; }

        /// <summary>
        /// True when at least one auto tip id is missing from ViewedAutoTipIds; false when either
        /// list is null or AutoTips is empty. With auto tips A and B and only A viewed, the loop
        /// stops at B and returns true.
        /// </summary>
        public bool HasAutoTip
        {
            get
            {
                bool _hasTip = false;
                if (this.AutoTips != null && this.ViewedAutoTipIds != null)
                {
                    foreach (Tip _tip in this.AutoTips)
                    {
                        Log.Debug(string.Format("BoardHint.HasAutoTip checking tip.Id {0}", _tip.Id));
                        if (!this.ViewedAutoTipIds.Contains(_tip.Id))
                        {
                            Log.Debug(string.Format("BoardHint.HasAutoTip tip.Id {0} not found, returning true", _tip.Id));
                            _hasTip = true;
                            break;
                        }
                    }
                }
                return _hasTip;
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("BoardHint.OnEnable()"));

            base.OnEnable();

            // Empty lists until OnGameState loads the real ones, so ShowAutoTip and ShowTip find
            // nothing before then.
            this.Tips = new List<Tip>();
            this.AutoTips = new List<Tip>();
            this.TutorialTips = new List<Tip>();

            // Each list is read from a file named after its settings key with a .txt extension.
            this.ViewedTipIds = JsonIO.Load<List<string>>(Settings.FilenameFromKey(SettingsKey.ViewedTips, ".txt"), true);
            this.ViewedTutorialTipIds = JsonIO.Load<List<string>>(Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips, ".txt"), true);
            this.ViewedAutoTipIds = new List<string>();

            this.AutoTipIndex = 0;
            this.TutorialTipIndex = 0;
            // If the load gives null, the tutorial index stays at 0.
            if (this.ViewedTutorialTipIds != null)
            {
                this.TutorialTipIndex = this.ViewedTutorialTipIds.Count();
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("BoardHint.SubscribeEvents() this={0}", this));

            Events.AddListener<GameResetEvent>(OnGameResetEvent);
            Events.AddListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.AddListener<MoveResolvedEvent>(OnMoveResolved);
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.AddListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<TipResetCommandEvent>(OnTipResetCommand);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("BoardHint.UnsubscribeEvents() this={0}", this));

            Events.RemoveListener<GameResetEvent>(OnGameResetEvent);
            Events.RemoveListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.RemoveListener<MoveResolvedEvent>(OnMoveResolved);
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.RemoveListener<BoardMoveCommandEvent>(OnBoardMoveCommand);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<TipResetCommandEvent>(OnTipResetCommand);
        }

        /// <summary>
        /// Clears only when the event arrives with Handled set; the saved file keeps the old ids
        /// until ShowTip saves the list again.
        /// </summary>
        protected virtual void OnTipResetCommand(TipResetCommandEvent e)
        {
            Log.Debug(string.Format("BoardHint.OnTipResetCommand({0})", e));

            if (e.Handled)
            {
                this.ViewedTipIds.Clear();
            }
        }
        
        /// <summary>
        /// Shows the first auto tip as soon as the game controller is ready, moving AutoTipIndex to
        /// 1 if it is shown.
        /// </summary>
        protected virtual void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            Log.Debug(string.Format("BoardHint.OnGameControllerInitialized({0})", e));

            this.ShowAutoTip();
        }

        /// <summary>
        /// When tips are on and the board becomes Ready with an unviewed auto tip, asks the hint
        /// button to pulse. The event goes out with Handled false so BoardHintButton acts on it and
        /// re-raises it handled.
        /// </summary>
        protected virtual void OnBoardState(BoardStateEvent e)
        {
            if (!Game.ShowTips)
            {
                return;
            }

            switch (e.State)
            {
                case BoardState.Ready:
                    if (this.HasAutoTip)
                    {
                        Log.Debug(string.Format("BoardHint.OnBoardState({0}) HasAutoTip, raising AnimateTipButtonCommandEvent", e));
                        Events.Raise(new AnimateTipButtonCommandEvent() { Handled = false });
                    }
                    break;
            }
        }

        /// <summary>
        /// Ready and NewLevel reload the same three tip lists for the current level and reset both
        /// indexes; other states change nothing.
        /// </summary>
        protected virtual void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.Ready:
                    this.Tips = TipIO.Load(TipKind.None, null);
                    this.AutoTips = TipIO.Load(TipKind.Tip, Game.Campaign.Level.Id);
                    this.AutoTipIndex = 0;
                    this.TutorialTips = TipIO.Load(TipKind.Tutorial, Game.Campaign.Level.Id);
                    this.TutorialTipIndex = 0;

                    if (this.ViewedTutorialTipIds != null)
                    {
                        this.TutorialTipIndex = this.ViewedTutorialTipIds.Count();
                    }
                    break;
                case GameState.NewLevel:
                    this.Tips = TipIO.Load(TipKind.None, null);
                    this.AutoTips = TipIO.Load(TipKind.Tip, Game.Campaign.Level.Id);
                    this.AutoTipIndex = 0;
                    this.TutorialTips = TipIO.Load(TipKind.Tutorial, Game.Campaign.Level.Id);
                    this.TutorialTipIndex = 0;
                    if (this.ViewedTutorialTipIds != null)
                    {
                        this.TutorialTipIndex = this.ViewedTutorialTipIds.Count();
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Only unhandled requests, such as the button's click, are acted on; AnimateShowHint
        /// re-raises the request with Handled set when it ends, and that copy is ignored here.
        /// </summary>
        protected virtual void OnBoardHintRequest(BoardHintRequestEvent e)
        {
            if (!e.Handled)
            {
                Log.Debug(string.Format("BoardHint.OnBoardHintRequest(e: {0})", e));

                // An auto tip takes the place of the move animation; the move animation plays only
                // when ShowAutoTip returns false.
                if (!this.ShowAutoTip())
                {
                    Play(e);
                }
            }
        }

        /// <summary>
        /// Returns true only when it raised a display for a new auto tip. With 2 auto tips, the
        /// first call shows index 0 and the second shows index 1; the third finds AutoTipIndex 2
        /// past the end, raises a TipDisplayCommandEvent with no tips and returns false.
        /// </summary>
        protected bool ShowAutoTip()
        {
            Log.Debug(string.Format("BoardHint.ShowAutoTip()"));

            // With tips turned off, raises the event with no tips and shows nothing.
            if (!Game.ShowTips)
            {
                Events.Raise(new TipDisplayCommandEvent() { Handled = true });
                return false;
            }

            Log.Debug(string.Format("BoardHint.ShowAutoTip() Tips.Count {0}", AutoTips.Count));
            if (AutoTips.Count > 0)
            {
                if (AutoTipIndex >= AutoTips.Count)
                {
                    Events.Raise(new TipDisplayCommandEvent() { Handled = true });
                    return false;
                }

                string _id = AutoTips[AutoTipIndex].Id;
                // An id already viewed returns false without advancing AutoTipIndex, so the next
                // call checks the same entry again.
                if (this.ViewedAutoTipIds.Contains(_id))
                {
                    Log.Debug(string.Format("BoardHint.ShowAutoTip(id: {0}) already viewed, skipping", _id));
                    return false;
                }

                Events.Raise(new TipDisplayCommandEvent() { Handled = true, Tips = AutoTips, Index = AutoTipIndex });
                
                // Marked viewed and advanced only after the display event has been raised.
                this.ViewedAutoTipIds.Add(AutoTips[AutoTipIndex].Id);
                this.AutoTipIndex ++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only when tips are turned off and the application is in Normal mode; it shows the
        /// tip with the given id, by default TipsPreference, from Tips. Warnings are not recorded
        /// as viewed, and the method returns whether one was shown.
        /// </summary>
        protected bool ShowTipWarning(string WarningId = "TipsPreference")
        {
            Log.Debug(string.Format("BoardHint.ShowTipWarning({0})", WarningId));

            if (Game.ShowTips)
            {
                Log.Debug(string.Format("BoardHint.ShowTipWarning called with Tips preference set to on, no tip shown"));
                return false;
            }
            if (ApplicationManager<GameManager>.Mode != ApplicationMode.Normal)
            {
                Log.Debug(string.Format("BoardHint.ShowTipWarning called in invalid ApplicationMode, no tip shown"));
                return false;
            }

            int _index = -1;
            for (int i = 0; i < this.Tips.Count; i++)
            {
                if (this.Tips[i].Id == WarningId)
                {
                    _index = i;
                    break;
                }
            }

            if (_index >= 0)
            {
                Events.Raise(new TipDisplayCommandEvent() { Handled = true, Tips = this.Tips, Index = _index });
                return true;
            }
            Log.Debug(string.Format("BoardHint.ShowTipWarning can't find tip id {0}", WarningId));

            return false;
        }

        /// <summary>
        /// Picks the first id, in argument order, that is not yet in ViewedTipIds; with ids "a" and
        /// "b" and only "a" viewed, it shows "b". Returns false when tips are off, every id is
        /// viewed, or the picked id is not in Tips.
        /// </summary>
        protected bool ShowTip(params string[] ids)
        {
            Log.Debug(string.Format("BoardHint.ShowTip(ids: {0})", string.Join(",", ids.ToArray())));

            if (!Game.ShowTips)
            {
                return false;
            }

            string _id = null;

            foreach (string _id1 in ids)
            {
                Log.Verbose(string.Format("BoardHint.ShowTip() inspecting _id {0}", _id1));

                if (!this.ViewedTipIds.Contains(_id1))
                {
                    Log.Verbose(string.Format("BoardHint.ShowTip() found unviewed _id {0}", _id1));
                    _id = _id1;
                    break;
                }
            }

            if (string.IsNullOrEmpty(_id))
            {
                Log.Verbose(string.Format("BoardHint.ShowTip() id already viewed, skipping"));
                return false;
            }

            // Set to false for EventRepeat and Tutorial tips so they are shown but never added to
            // ViewedTipIds and can appear again.
            bool _valid = true;
            int _index = -1;
            for (int i = 0; i < this.Tips.Count; i++)
            {
                if (this.Tips[i].Id == _id)
                {
                    _index = i;
                    if (this.Tips[i].Kind == TipKind.EventRepeat || this.Tips[i].Kind == TipKind.Tutorial)
                    {
                        //don't remember these ones
                        _valid = false;
                    }
                    break;
                }
            }
            // A missing id logs an error and is not marked viewed.
            if (_index >= 0)
            {
                if (_valid)
                {
                    Log.Verbose(string.Format("BoardHint.ShowTip() adding id {0} at index {1} to ViewedTipIds", _id, _index));
                    // Saved right away so the viewed state persists past this session.
                    this.ViewedTipIds.Add(_id);

                    // Store tip warnings for persistence
                    JsonIO.Save<List<string>>(this.ViewedTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTips, ".txt"), true);
                }
                else
                {
                    Log.Verbose(string.Format("BoardHint.ShowTip() keeping id {0} at index {1} in Tip Ids list", _id, _index));
                }

                Events.Raise(new TipDisplayCommandEvent() { Handled = true, Tips = this.Tips, Index = _index });
                return true;
            }

            Log.Error(string.Format("BoardHint.ShowTip() tip id {0} not found in Tips. Tips.Count {1}", _id, this.Tips.Count));

            return false;
        }
        
        /// <summary>
        /// Hint cannot be called without required event args
        /// </summary>
        public override void Play()
        {
            Log.Error(string.Format("BoardHint.Play() cannot be called without a BoardHintRequestEvent"));
        }

        /// <summary>
        /// base.Play runs first, then the hint animation starts as a coroutine.
        /// </summary>
        public virtual void Play(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("BoardPickupAnimation.Play({0})", e));

            base.Play();

            StartCoroutine(AnimateShowHint(e));
        }

        /// <summary>
        /// Only runs base.Play; no hint animation is started here.
        /// </summary>
        public virtual void PlayTutorial(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("BoardHint.PlayTutorial({0})", e));

            base.Play();
        }

        /// <summary>
        /// Advances nextMove so the next request shows the following move, then puts both tokens
        /// back at their scale and board location. AnimateShowHint calls this with force false once
        /// the animation ends.
        /// </summary>
        public override void Stop(bool force = true)
        {
            Log.Debug(string.Format("BoardHint.Stop() ID={0}", GetInstanceID()));

            base.Stop(force);

            this.nextMove++;

            if (this.fromToken != null)
            {
                this.fromToken.transform.localScale = this.scaleOriginal;
                this.fromToken.transform.localPosition = this.fromToken.Location;
                this.fromToken.Lower();

                StartCoroutine(this.fromToken.sprite.FadeTo(this.originalAlpha, 0.0f));
            }
            else
            {
                Log.Error(string.Format("BoardHint.Stop() called with null fromToken"));
            }
            if (this.toToken != null)
            {
                this.toToken.transform.localScale = this.scaleOriginal;
                this.toToken.transform.localPosition = this.toToken.Location;
            }
            else
            {
                Log.Error(string.Format("BoardHint.Stop() called with null toToken"));
            }
        }

        /// <summary>
        /// Show the player the next move of the board.
        /// </summary>
        protected virtual IEnumerator AnimateShowHint(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("BoardHint.AnimateShowHint() State={0}", e.Board.State));

            // Hints animate only while the board is Ready or Move; other states only log.
            if (e.Board.State == BoardState.Ready || e.Board.State == BoardState.Move)
            {
                List<List<Coordinate>> _moves = e.Board.Moves;

                if (_moves.Count > 0)
                {
                    // With 3 moves and nextMove at 3, the counter wraps to 0 and the first move is
                    // shown again.
                    if (_moves.Count <= this.nextMove)
                    {
                        this.nextMove = 0;  //reset the hint move counter back to zero
                    }

                    // Each move is a list of coordinates: the first is the token to move and the
                    // last is where it goes.
                    List<Coordinate> swap = _moves[this.nextMove];
                    Coordinate fromCoordinate = swap.First();
                    Coordinate toCoordinate = swap.Last();

                    // The board's tokens are looked up by each coordinate's string form.
                    this.fromToken = e.Board.Tokens[fromCoordinate.ToString()];
                    this.toToken = e.Board.Tokens[toCoordinate.ToString()];

                    // Scale, alpha and both positions are captured before any tween changes them,
                    // so they can be restored afterwards.
                    this.scaleOriginal = this.fromToken.transform.localScale;
                    this.originalAlpha = this.fromToken.sprite.color.a;

                    var toVector = this.toToken.transform.localPosition;
                    var fromVector = this.fromToken.transform.localPosition;

                    Log.Debug(string.Format("BoardHint.Play() from={0}, to={1}", fromCoordinate, toCoordinate));
                    Log.Debug(string.Format("BoardHint.Play() scaleOriginal={0}, scaleTo={1}", scaleOriginal, scaleTo));

                    //simple, semi-generic animation
                    yield return StartCoroutine(AutoMotion.Auto.ScaleTo(this.fromToken.transform, scaleTo, e.Animations.hintDuration, e.Animations.hintEaseType));
                    // The token pulses up to scaleTo and back, then is raised above its
                    // neighbours, slides to the target, fades out, snaps back with a zero-length
                    // move and fades back in.
                    yield return StartCoroutine(AutoMotion.Auto.ScaleTo(this.fromToken.transform, scaleOriginal, e.Animations.hintDuration, e.Animations.hintEaseType));

                    //set z depth to show on top
                    this.fromToken.Raise();

                    yield return StartCoroutine(AutoMotion.Auto.MoveTo(this.fromToken.transform, toVector, e.Animations.hintDuration));
                    yield return StartCoroutine(this.fromToken.sprite.FadeTo(0.0f, e.Animations.hintDuration, e.Animations.hintEaseType));

                    yield return StartCoroutine(AutoMotion.Auto.MoveTo(this.fromToken.transform, fromVector, 0.0f));
                    yield return StartCoroutine(this.fromToken.sprite.FadeTo(originalAlpha, e.Animations.hintDuration, e.Animations.hintEaseType));
            
                    this.fromToken.Lower();
                    // Stop advances nextMove and restores both tokens.
                    this.Stop(false);

                    // Signals that the hint finished; OnBoardHintRequest and BoardHintButton
                    // ignore requests with Handled set, so this does not start another hint.
                    Events.Raise(new BoardHintRequestEvent() { Handled = true, Board = e.Board, Animations = e.Animations });
                }
                else
                {
                    Log.Error(string.Format("BoardHint.Play() called without any available moves on the board"));
                }
            }
            else
            {
                Log.Debug(string.Format("BoardHint.Play() called from invalid State={0}", e.Board.State));
            }
        }

        /// <summary>
        /// When tips are on, a handled move command raises a TipDisplayCommandEvent with no tips.
        /// </summary>
        protected virtual void OnBoardMoveCommand(BoardMoveCommandEvent e)
        {
            Log.Debug(string.Format("Board.OnBoardMoveCommand({0})", e));

            if (Game.ShowTips && e.Handled)
            {
                Events.Raise(new TipDisplayCommandEvent() { Handled = true });
            }
        }

        /// <summary>
        /// After a move the board's list of moves can change, so hints start again from the first
        /// move.
        /// </summary>
        protected virtual void OnMoveResolved(MoveResolvedEvent e)
        {
            Log.Debug(string.Format("Boardhint.OnMoveResolved(e: {0})", e));

            this.nextMove = 0;  //keep the hints updated
        }

        /// <summary>
        /// A game reset also sends hints back to the first move.
        /// </summary>
        protected virtual void OnGameResetEvent(GameResetEvent e)
        {
            Log.Debug(string.Format("Boardhint.OnGameResetEvent(e: {0})", e));

            this.nextMove = 0;  //keep the hints updated
        }
    }
}
