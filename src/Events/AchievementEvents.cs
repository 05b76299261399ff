/*
 * Defines the payload classes passed through the event system for achievements, audio volume,
 * board play, campaigns, game lifecycle, input, cloud sync, store purchases and tokens. Each class
 * derives from Event, CloudEvent or CommandEvent and carries its data in properties that the
 * raiser fills after construction, as Entity does with new EntityDiedEvent() { Entity = this }.
 * Most override ToString to put base.ToString() first and then a few fields for logging, so any
 * field that ToString dereferences must be set before the event is formatted. GameSyncEvent holds
 * the only logic: it fixes its cloud key and can pull a score out of its serialized snapshot.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FullSerializer;
using BRIREVAN.Achievements;
using BRIREVAN.Boards;
using BRIREVAN.Campaigns;
using BRIREVAN.Cloud;
using BRIREVAN.Commands;
using BRIREVAN.Controllers.Game;
using BRIREVAN.Entities;
using BRIREVAN.Events;
using BRIREVAN.Leaderboards;
using BRIREVAN.Levels;
using BRIREVAN.Players;
using BRIREVAN.Store;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Events
{
    /// <summary>
    /// Achievement earned event.
    /// </summary>
    public class AchievementEarnedEvent : Event
    {
        /// <summary>
        /// Empty constructor; the handler is assigned afterwards through the property, as with
        /// every event in this file except GameSyncEvent.
        /// </summary>
        public AchievementEarnedEvent()
        { 

        }

        /// <summary>
        /// ToString only formats this value, so a null handler prints as empty text rather than
        /// throwing.
        /// </summary>
        public AchievementHandler AchievementHandler
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, AchievementHandler {1}",
                          base.ToString(),
                          AchievementHandler);
        }
    }

    /// <summary>
    /// Ambient music volume event.
    /// </summary>
    public class AmbientVolumeEvent : Event
    {
        public AmbientVolumeEvent()
        {

        }

        /// <summary>
        /// Carries the AudioSource itself rather than a number, so the volume is read from the
        /// source at the time it is used.
        /// </summary>
        public AudioSource AudioSource
        {
            get;
            set;
        }

        /// <summary>
        /// Reads AudioSource.volume directly, so AudioSource must be set before the event is
        /// formatted or a NullReferenceException follows.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Volume {1}",
                          base.ToString(),
                          AudioSource.volume);
        }
    }

    /// <summary>
    /// Board game over event.
    /// </summary>
    public class BoardGameOverEvent : Event
    {
        /// <summary>
        /// No ToString override, so logs show only the base text without the board or campaign.
        /// </summary>
        public BoardGameOverEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public ICampaign Campaign
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Board level up event.
    /// </summary>
    public class BoardLevelUpEvent : Event
    {
        public BoardLevelUpEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public ILevel Level
        {
            get;
            set;
        }

        /// <summary>
        /// Only Level is printed; Board and Campaign are left out of the log text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Level {1}",
                          base.ToString(),
                          Level);
        }
    }

    /// <summary>
    /// Invalid move event assocated with a board.
    /// </summary>
    public class BoardInvalidMoveEvent : Event
    {
        public BoardInvalidMoveEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public IPlayer Player
        {
            get;
            set;
        }

        /// <summary>
        /// From and To are the two coordinates of the move; FromToken and ToToken are the tokens
        /// paired with them in ToString.
        /// </summary>
        public Coordinate From
        {
            get;
            set;
        }

        public Coordinate To
        {
            get;
            set;
        }

        public Token FromToken
        {
            get;
            set;
        }

        public Token ToToken
        {
            get;
            set;
        }

        /// <summary>
        /// Formats as base text followed by From=FromToken and To=ToToken pairs, each part using
        /// its type's own ToString; Board and Player are not printed.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, From {1}={2}, To {3}={4}",
                          base.ToString(),
                          From,
                          FromToken,
                          To,
                          ToToken);
        }
    }

    /// <summary>
    /// Board magic square event.
    /// </summary>
    public class BoardMagicSquareEvent : Event
    {
        public BoardMagicSquareEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        /// <summary>
        /// A count rather than a list of squares; ToString prints it after the label MagicSquares
        /// =.
        /// </summary>
        public int MagicSquares
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, MagicSquares = {1}",
                          base.ToString(),
                          MagicSquares);
        }
    }

    /// <summary>
    /// Board match event.
    /// </summary>
    public class BoardMatchEvent : Event
    {
        public BoardMatchEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public List<List<string>> Matches
        {
            get;
            set;
        }

        /// <summary>
        /// Reports only the outer count of the nested list and reads Matches.Count, so Matches must
        /// be non-null when the event is formatted; for two inner lists it prints Matches.Count 2.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Matches.Count {1}",
                          base.ToString(),
                          Matches.Count);
        }
    }

    /// <summary>
    /// Board overlay message event.
    /// </summary>
    public class BoardOverlayMessageEvent : Event
    {
        public BoardOverlayMessageEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Prints the message verbatim; Board is not included.
            return string.Format("{0}, Message {1}",
                          base.ToString(),
                          Message);
        }
    }

    /// <summary>
    /// Board pickup event.
    /// </summary>
    public class BoardPickupEvent : Event
    {
        /// <summary>
        /// Pickup and release share the same shape, Board plus Token, and the same ToString text,
        /// so only the type name tells them apart in logs.
        /// </summary>
        public BoardPickupEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public Token Token
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}",
                          base.ToString(),
                          Token);
        }
    }

    /// <summary>
    /// Board release event.
    /// </summary>
    public class BoardReleaseEvent : Event
    {
        public BoardReleaseEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public Token Token
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}",
                          base.ToString(),
                          Token);
        }
    }

    /// <summary>
    /// Board state event.
    /// </summary>
    public class BoardStateEvent : Event
    {
        public BoardStateEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public BoardState State
        {
            get;
            set;
        }

        /// <summary>
        /// Prints Campaign and State but not Board.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Campaign {1}, State {2}",
                          base.ToString(),
                          Campaign,
                          State);
        }
    }

    /// <summary>
    /// Board token sound event.
    /// </summary>
    public class BoardTokenSoundEvent : Event
    {
        public BoardTokenSoundEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public Coordinate Coordinate
        {
            get;
            set;
        }

        public bool SoundOn
        {
            get;
            set;
        }

        /// <summary>
        /// Prints the Coordinate value under the label Token, followed by SoundOn as True or False.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Token {1}, SoundOn={2}",
                          base.ToString(),
                          Coordinate,
                          SoundOn);
        }
    }

    /// <summary>
    /// Carries only a board; ToString adds nothing beyond the base text, the same as
    /// BoardAutoplayerStopEvent.
    /// </summary>
    public class BoardAutoplayerPlayEvent : Event
    {
        public BoardAutoplayerPlayEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Board autoplayer stop event.
    /// </summary>
    public class BoardAutoplayerStopEvent : Event
    {
        public BoardAutoplayerStopEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Campaign change player event.
    /// </summary>
    public class CampaignChangePlayerEvent : Event
    {
        public CampaignChangePlayerEvent()
        {

        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public IPlayer Player
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Unlike the other formats in this file there is no comma after the base text, so
            // output reads as base text, a space, then Campaign=..., Player=....
            return string.Format("{0} Campaign={1}, Player={2}",
                          base.ToString(),
                          Campaign,
                          Player);
        }
    }

    /// <summary>
    /// Debug flag change event.
    /// </summary>
    public class DebugFlagChangeEvent : Event
    {
        public DebugFlagChangeEvent()
        {

        }

        public DebugFlags Flags
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Prints the DebugFlags value with the enum's own formatting.
            return string.Format("{0}, Flags {1}",
                          base.ToString(),
                          Flags);
        }
    }

    /// <summary>
    /// Board score bonus done event.
    /// </summary>
    public class BoardScoreBonusDoneEvent : Event
    {
        /// <summary>
        /// Signal-only event with no properties and no ToString override; its type alone carries
        /// the meaning.
        /// </summary>
        public BoardScoreBonusDoneEvent()
        {

        }
    }

    /// <summary>
    /// Pairs a board with a BoardPhase value and has no ToString override, so logs show only the
    /// base text.
    /// </summary>
    public class BoardPhaseEvent : Event
    {
        public BoardPhaseEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        public BoardPhase Phase
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Entity died event.
    /// </summary>
    public class EntityDiedEvent : Event
    {
        public EntityDiedEvent()
        {

        }

        /// <summary>
        /// Typed as IEntity, so any implementer can be reported; Entity.OnCollisionEnter raises
        /// this when the squared impact speed exceeds terminalVelocity squared, e.g. with
        /// terminalVelocity 4 a relative speed above 4 (sqrMagnitude above 16).
        /// </summary>
        public IEntity Entity
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Entity {1}",
                          base.ToString(), Entity);
        }

    }

    /// <summary>
    /// Game controller initialization event.
    /// </summary>
    public class GameControllerInitializeEvent : Event
    {
        /// <summary>
        /// The initialize and initialized events both carry only an IGameController and format it
        /// the same way, so only the type name separates them in logs.
        /// </summary>
        public GameControllerInitializeEvent()
        {

        }

        public IGameController Controller
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Controller {1}",
                          base.ToString(),
                          Controller);
        }
    }

    /// <summary>
    /// Game controller initialized event.
    /// </summary>
    public class GameControllerInitializedEvent : Event
    {
        public GameControllerInitializedEvent()
        {

        }

        public IGameController Controller
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Controller {1}",
                          base.ToString(),
                          Controller);
        }
    }

    /// <summary>
    /// Game reset event.
    /// </summary>
    public class GameResetEvent : Event
    {
        public GameResetEvent()
        {

        }

        /// <summary>
        /// Refers to the concrete GameManager rather than an interface, unlike the controller
        /// events that use IGameController.
        /// </summary>
        public GameManager Game
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Game {1}",
                          base.ToString(),
                          Game);
        }
    }

    /// <summary>
    /// Game state event.  Games are finite state machines.
    /// An event is generated each time the state of the game changes.
    /// </summary>
    public class GameStateEvent : Event
    {
        public GameStateEvent()
        {

        }

        public GameManager Game
        {
            get;
            set;
        }

        public GameState State
        {
            get;
            set;
        }

        /// <summary>
        /// Prints only State; Game is not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, State {1}",
                          base.ToString(),
                          State);
        }
    }

    /// <summary>
    /// Game sync event.  Carries the game snapshot stored in the cloud.
    /// </summary>
    public class GameSyncEvent : CloudEvent
    {
        /// <summary>
        /// Both constructors set CloudKey to BRIREVAN.CloudKey.Game, so every sync event uses the
        /// same cloud key whichever constructor is called.
        /// </summary>
        public GameSyncEvent()
        {
            CloudKey = BRIREVAN.CloudKey.Game;
        }

        /// <summary>
        /// Reads level.Number and level.Turn once here; later changes to the level are not
        /// reflected, a null level throws NullReferenceException, and Snapshot is left unset.
        /// </summary>
        public GameSyncEvent(ILevel level)
        {
            CloudKey = BRIREVAN.CloudKey.Game;
            LevelNumber = level.Number;
            Turn = level.Turn;
        }

        /// <summary>
        /// The fsProperty attribute marks LevelNumber, Turn and Snapshot as members for
        /// FullSerializer to serialize.
        /// </summary>
        [fsProperty]
        public int LevelNumber
        {
            get;
            set;
        }

        [fsProperty]
        public int Turn
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized game state as text; Score scans it for a quoted score field.
        /// </summary>
        [fsProperty]
        public string Snapshot
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the score parsed from the snapshot, empty if not found.
        /// </summary>
        public string Score
        {
            // Computed on every read from Snapshot, with no caching.
            get
            {
                // Starts empty so that no match or a failed parse returns an empty string rather
                // than null.
                string score = string.Empty;
                try
                {
                    // Finds the first quoted score key followed directly by a colon and digits:
                    // "score":1250 yields 1250, while "score": 1250 with a space, or a negative
                    // value, does not match.
                    Match match = Regex.Match(Snapshot, "[\\\"]score[\\\"]:(\\d+)");
                    // Groups[1] succeeds only when the whole pattern matched; Captures[0] is then
                    // the digit run.
                    if (match.Groups[1].Success)
                    {
                        score = match.Groups[1].Captures[0].Value;
                    }
                }
                catch
                {
                    // Reached for example when Snapshot is null, since Regex.Match throws
                    // ArgumentNullException on null input; the error is logged and the empty score
                    // is returned.
                    Log.Error(string.Format("GameSyncEvent.Score() failed to parse snapshot"));
                }
                return score;
            }
        }

        public override string ToString()
        {
            // Calls the Score getter, so each formatting of this event rescans Snapshot.
            return string.Format("{0}, LevelNumber {1}, Turn {2}, Score {3}",
                          base.ToString(),
                          LevelNumber,
                          Turn,
                          Score);
        }
    }

    /// <summary>
    /// Input any key down event.
    /// </summary>
    public class InputAnyKeyDownEvent : Event
    {
        /// <summary>
        /// Carries no data; the event type alone is the signal.
        /// </summary>
        public InputAnyKeyDownEvent()
        {

        }
    }

    /// <summary>
    /// Input mode change event.
    /// </summary>
    public class InputModeChangeEvent : Event
    {
        public InputModeChangeEvent()
        {

        }

        public InputMode InputMode
        {
            get;
            set;
        }

        public ControllerKind ControllerKind
        {
            get;
            set;
        }

        public override string ToString ()
        {
            // Prints InputMode and ControllerKind together after the base text.
            return string.Format("{0}, InputMode {1}, ControllerKind {2}",
                          base.ToString (), 
                          InputMode,
                          ControllerKind);
        }
    }

    /// <summary>
    /// Game input action event.
    /// </summary>
    public class InputActionEvent : Event
    {
        public InputActionEvent()
        {

        }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        /// <value>
        /// The sender.
        /// </value>
        public MonoBehaviour Sender
        {
            // The MonoBehaviour stored as the sender; printed after InputAction in ToString.
            get;
            set;
        }

        /// <summary>
        /// Gets the input action.
        /// </summary>
        ///
        /// <value>
        /// The input action.
        /// </value>
        public InputAction InputAction
        {
            get;
            set;
        }
        public override string ToString()
        {
            return string.Format("{0}, InputAction {1}, Sender {2}",
                          base.ToString(),
                          InputAction,
                          Sender);
        }
    }

    /// <summary>
    /// Score is a long here, unlike the int fields elsewhere in this file, so values above
    /// 2,147,483,647 still fit.
    /// </summary>
    public class LeaderboardScoreEvent : Event
    {
        public LeaderboardScoreEvent()
        {

        }

        public LeaderboardHandler LeaderboardHandler
        {
            get;
            set;
        }

        public long Score
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Prints both the handler and the score after the base text.
            return string.Format("{0}, LeaderboardHandler {1}, Score {2}",
                          base.ToString(),
                          LeaderboardHandler,
                          Score);
        }
    }

    /// <summary>
    /// Music volume event.
    /// </summary>
    public class MusicVolumeEvent : Event
    {
        public MusicVolumeEvent()
        {

        }

        public AudioSource AudioSource
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Volume {1}",
                          base.ToString(),
                          AudioSource.volume);
        }
    }

    /// <summary>
    /// Modal wait event.  This pauses the game until all active views are done.
    /// e.g. victory dance
    /// </summary>
    public class ModalWaitEvent : Event
    {
        /// <summary>
        /// Carries no fields; ToString adds nothing to the base text.
        /// </summary>
        public ModalWaitEvent()
        {

        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Puzzle move end event.  One complete path this event is always thrown
    /// even if a match does not occur.
    /// </summary>
    public class MoveEndEvent : Event
    {
        /// <summary>
        /// Carries only a campaign; MoveStartEvent has the same shape, while MoveResolvedEvent
        /// carries a board instead.
        /// </summary>
        public MoveEndEvent()
        {

        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Puzzle move resolved event.  This events indicates that the ruleset
    /// has finished processing and the board is in a quiescent state.
    /// </summary>
    public class MoveResolvedEvent : Event
    {
        public MoveResolvedEvent()
        {

        }

        /// <summary>
        /// The board is the only payload; ToString does not print it.
        /// </summary>
        public IBoard Board
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Puzzle move start event.
    /// </summary>
    public class MoveStartEvent : Event
    {
        public MoveStartEvent()
        {

        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}",
                          base.ToString());
        }
    }

    /// <summary>
    /// Achievement play sound event.
    /// </summary>
    public class AchievementPlaySoundEvent : CommandEvent
    {
        /// <summary>
        /// The only event in this file built on CommandEvent; it adds no members of its own.
        /// </summary>
        public AchievementPlaySoundEvent()
        {

        }
    }

    /// <summary>
    /// Show Unity banner ad event.
    /// </summary>
    public class BannerAdShowEvent : Event
    {
        /// <summary>
        /// Show and hide are two separate empty types rather than one event with a flag.
        /// </summary>
        public BannerAdShowEvent()
        {

        }
    }

    /// <summary>
    /// Hide Unity banner ad event.
    /// </summary>
    public class BannerAdHideEvent : Event
    {
        public BannerAdHideEvent()
        {

        }
    }

    /// <summary>
    /// Object pool create event.
    /// </summary>
    public class ObjectPoolCreateEvent : Event
    {
        /// <summary>
        /// Data-less signal with no ToString override.
        /// </summary>
        public ObjectPoolCreateEvent()
        {

        }
    }

    /// <summary>
    /// Sfx volume event.
    /// </summary>
    public class SfxVolumeEvent : Event
    {
        public SfxVolumeEvent()
        {

        }

        public AudioSource AudioSource
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Like the other volume events, reads AudioSource.volume directly, so AudioSource must
            // be set before formatting.
            return string.Format("{0}, Volume {1}",
                          base.ToString(),
                          AudioSource.volume);
        }
    }

    /// <summary>
    /// Store purchase event.
    /// </summary>
    public class StorePurchaseEvent : Event
    {
        public StorePurchaseEvent()
        {

        }

        /// <summary>
        /// Carries the purchase as an IAPFlags value, printed by ToString.
        /// </summary>
        public IAPFlags IAPFlag
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, IAPFlag {1}",
                          base.ToString(),
                          IAPFlag);
        }
    }

    /// <summary>
    /// Token create event.
    /// </summary>
    public class TokenCreateEvent : Event
    {
        public TokenCreateEvent()
        {

        }

        public Token Token
        {
            get;
            set;
        }

        public IBoard Board
        {
            get;
            set;
        }

        /// <summary>
        /// Prints Token only; Board is not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Token {1}",
                          base.ToString(),
                          Token);
        }
    }

    /// <summary>
    /// Token set owner event.
    /// </summary>
    public class TokenSetOwnerEvent : Event
    {
        public TokenSetOwnerEvent()
        {

        }

        public Token Token
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Prints the token after a bare comma with no label.
            return string.Format("{0}, {1}",
                          base.ToString(),
                          Token);
        }
    }

    /// <summary>
    /// Token touch down event.
    /// </summary>
    public class TokenTouchDownEvent : Event
    {
        public TokenTouchDownEvent()
        {

        }

        public Token Token
        {
            get;
            set;
        }

        public Vector3 PointerLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Only the touch-down event has a Drag flag; TokenTouchUpEvent carries the same Token and
        /// PointerLocation without it.
        /// </summary>
        public bool Drag
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}, PointerLocation {2}, Drag {3}",
                          base.ToString(),
                          Token,
                          PointerLocation,
                          Drag);
        }
    }

    /// <summary>
    /// Token touch up event.
    /// </summary>
    public class TokenTouchUpEvent : Event
    {
        public TokenTouchUpEvent()
        {

        }

        public Token Token
        {
            get;
            set;
        }

        /// <summary>
        /// PointerLocation is a Vector3, printed with Unity's default vector formatting.
        /// </summary>
        public Vector3 PointerLocation
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}, PointerLocation {2}",
                          base.ToString(),
                          Token,
                          PointerLocation);
        }
    }

    /// <summary>
    /// Game controller destroy event.
    /// </summary>
    public class GameControllerDestroyEvent : Event
    {
        /// <summary>
        /// Same shape and ToString text as the initialize and initialized controller events.
        /// </summary>
        public GameControllerDestroyEvent()
        {

        }

        public IGameController Controller
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Controller {1}",
                          base.ToString(),
                          Controller);
        }
    }
}
