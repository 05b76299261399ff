/*
 * Runs a demo on the start screen: once the screen sits idle past a timeout, it loads local
 * leaderboard scores, picks recorded ones at random and asks the command player to replay them one
 * after another. State moves from Waiting to Loading to Playing, and back to Loading when a replay
 * finishes. Leaving the start flow, or a key press while playing, sets Disabled, and each
 * coroutine loop exits once its state condition stops holding. Scores arrive asynchronously:
 * Initialize raises one load request per leaderboard handler, and OnLoadLeaderboardScores appends
 * the handled replies, but only while Loading.
 */
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Achievements;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Leaderboards;
using BRIREVAN.Scenes;
using BRIREVAN.UI;
using UnityEngine;

namespace BRIREVAN.Commands
{
    public class CommandPlayerDemo : EventHandler, Animations.IAnimation, IResetable, IStoppable
    {

        public CommandPlayerDemo()
        {
        }

        /// <summary>
        /// Pool of candidate scores. Initialize replaces it with a new empty list, DoPlay removes
        /// each score it tries, and handled load replies refill it.
        /// </summary>
        public List<ILeaderboardScore> Scores { get; set; }

        /// <summary>
        /// Idle seconds before the demo starts, compared against idleTimer, which adds
        /// Time.deltaTime each frame. With the default of 180, the demo begins on the first frame
        /// after three minutes without a reset.
        /// </summary>
        public int idleWaitTime = 180;
        /// <summary>
        /// Zeroed by Reset, which runs when the start screen opens and on any key press while no
        /// replay is playing.
        /// </summary>
        private float idleTimer;

        protected CommandPlayerDemoState state;
        public CommandPlayerDemoState State
        {
            get
            {
                return GetState();
            }
            set
            {
                SetState(value);
            }
        }

        /// <summary>
        /// Last state reported by a handled CommandPlayerStateEvent; it is stored in every demo
        /// state.
        /// </summary>
        public CommandPlayerState CommandPlayerState { get; set; }

        /// <summary>
        /// True only while Playing. A key press during Waiting or Loading therefore just restarts
        /// the idle wait instead of stopping the demo.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return GetIsRunning();
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("CommandPlayerDemo.OnEnable()"));

            base.OnEnable();

        }

        protected virtual void OnDestroy()
        {
            Log.Debug(string.Format("CommandPlayerDemo.OnDestroy() this={0}", this));
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("CommandPlayerDemo.SubscribeEvents()"));

            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.AddListener<InputAnyKeyDownEvent>(OnInputAnyKeyDown);
            Events.AddListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
            Events.AddListener<BRIREVAN.Events.UI.ScreenOpenEvent>(OnScreenOpen);
            Events.AddListener<BRIREVAN.Events.UI.SceneOpenEvent>(OnSceneOpen);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("CommandPlayerDemo.UnsubscribeEvents()"));

            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.RemoveListener<InputAnyKeyDownEvent>(OnInputAnyKeyDown);
            Events.RemoveListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
            Events.RemoveListener<BRIREVAN.Events.UI.ScreenOpenEvent>(OnScreenOpen);
            Events.RemoveListener<BRIREVAN.Events.UI.SceneOpenEvent>(OnSceneOpen);
        }

        /// <summary>
        /// Requests scores from the local board of every registered leaderboard handler. Replies
        /// come back as handled LoadLeaderboardScoresEvents, not as a return value, so Scores is
        /// still empty when this returns.
        /// </summary>
        private void Initialize()
        {
            Log.Debug(string.Format("CommandPlayerDemo.Initialize()"));
            Scores = new List<ILeaderboardScore>();

            foreach (LeaderboardHandler leaderboardHandler in AchievementManager.Instance.leaderboardHandlers.Values)
            {
                Events.Raise(new LoadLeaderboardScoresEvent(leaderboardHandler.description.id, LeaderboardKind.Local)
                {
                    Handled = false,
                });
            }
        }
         
        protected virtual void OnScreenOpen(BRIREVAN.Events.UI.ScreenOpenEvent e)
        {
            Log.Debug(string.Format("CommandPlayerDemo.OnScreenOpen({0})", e));
            // Each time the start screen opens, a new idle wait begins; any other screen but the
            // replay's own Playback screen ends the demo.
            if (e.Screen.id == ScreenId.Start)
            {
                Reset();
                // The coroutine keeps running only while State stays Waiting, so a later Disabled
                // or Loading ends it.
                StartCoroutine(WaitForIdleTimeout());                
            }
            else if (e.Screen.id != ScreenId.Playback)
            {
                State = CommandPlayerDemoState.Disabled;
            }
        }

        private void OnSceneOpen(BRIREVAN.Events.UI.SceneOpenEvent e)
        {
            Log.Debug(string.Format("MenuManager.OnSceneOpen({0}) State {1}", e, State));

            switch (e.Scene.ScreenId)
            {
                case ScreenId.Start:
                    break;

                // Leaving for the game scene cancels a demo that is still only waiting, but not
                // one that is loading or playing, since replays run in that scene (announced as
                // Playback while a recording plays).
                case ScreenId.Game:
                case ScreenId.Playback:
                    if (State == CommandPlayerDemoState.Waiting)
                    {
                        State = CommandPlayerDemoState.Disabled;
                    }
                    break;

                // Any scene other than start, game or playback disables the demo outright.
                default:
                    State = CommandPlayerDemoState.Disabled;
                    break;
            }
        }

        /// <summary>
        /// Only handled events are replies; the unhandled ones are the requests Initialize raises.
        /// Replies arriving outside Loading are dropped, so scores do not pile up after the demo
        /// stops.
        /// </summary>
        private void OnLoadLeaderboardScores(LoadLeaderboardScoresEvent e)
        {
            if (e.Handled)
            {
                if (State == CommandPlayerDemoState.Loading)
                {
                    if (Scores != null)
                    {
                        Scores.AddRange(e.Leaderboard.scores);
                        Log.Debug(string.Format("CommandPlayerDemo.OnLoadLeaderboardScores({0}) Scores.Count {1}", e, Scores.Count));
                    }
                    else
                    {
                        Log.Error(string.Format("CommandPlayerDemo.OnLoadLeaderboardScores({0}) Scores null, State {1}", e, State));
                    }
                }
            }
        }

        /// <summary>
        /// While a replay plays, any key stops the demo and returns to the start scene; otherwise a
        /// key only pushes the idle timeout back.
        /// </summary>
        private void OnInputAnyKeyDown(InputAnyKeyDownEvent e)
        {
            if (IsRunning)
            {
                Stop();
            }
            else
            {
                Reset();
            }
        }

        /// <summary>
        /// Drives the replay sequence: a Ready player is told to play, and a Finished one sends the
        /// demo back to Loading. That releases DoPlay's inner wait so the next score is picked.
        /// </summary>
        protected virtual void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            if (e.Handled)
            {
                Log.Debug(string.Format("CommandPlayerDemo.OnCommandPlayerState(e: {0})", e));
                CommandPlayerState = e.State;

                if (State == CommandPlayerDemoState.Playing)
                {
                    if (CommandPlayerState == CommandPlayerState.Finished)
                    {
                        State = CommandPlayerDemoState.Loading;
                    }
                    else if (CommandPlayerState == CommandPlayerState.Ready)
                    {
                        Events.Raise(new CommandPlayerPlayEvent()
                        {
                            Handled = false,
                        });
                    }
                }
            }
        }

        public void Reset()
        {
            idleTimer = 0;
        }

        /// <summary>
        /// Sets Waiting and then counts idle time once per frame. Play switches the state to
        /// Loading, so the loop ends right after the timeout fires.
        /// </summary>
        IEnumerator WaitForIdleTimeout()
        {
            Log.Debug(string.Format("CommandPlayerDemo.WaitForIdleTimeout()"));

            State = CommandPlayerDemoState.Waiting;

            while (State == CommandPlayerDemoState.Waiting)
            {
                yield return null;
                idleTimer += Time.deltaTime;
                if (idleTimer > idleWaitTime)
                {
                    Play();
                }
            }
        }

        /// <summary>
        /// Scores are requested only when the pool is empty, so leftovers from an earlier run are
        /// used before a reload.
        /// </summary>
        public void Play()
        {
            Log.Debug(string.Format("CommandPlayerDemo.Play()"));

            State = CommandPlayerDemoState.Loading;

            if (Scores == null || Scores.Count < 1)
            {
                Initialize();
            }


            StartCoroutine(DoPlay());
        }

        /// <summary>
        /// Runs once per frame while Loading. A score without a recording is dropped, and the next
        /// frame tries another. A score with a recording switches to Playing, raises the playback
        /// request and waits until OnCommandPlayerState or Stop moves the state on.
        /// </summary>
        public IEnumerator DoPlay()
        {
            Log.Debug(string.Format("CommandPlayerDemo.DoPlay() State {0}", State), gameObject);

            while (State == CommandPlayerDemoState.Loading)
            {
                yield return null;

                // An empty list reloads; otherwise one of the remaining scores is picked.
                if (Scores.Count > 0)
                {
                    // Shuffling and then taking index 0 makes the pick random, and each score is
                    // tried at most once until the pool is reloaded.
                    Scores.Shuffle();

                    ILeaderboardScore score = Scores[0];
                    Scores.RemoveAt(0);

                    if (score.HasRecording)
                    {
                        State = CommandPlayerDemoState.Playing;
                        EventManager.Instance.Raise(new LeaderboardPlaybackScoreRecordingEvent()
                        {
                            Handled = false,
                            LeaderboardKind = LeaderboardKind.Local,
                            LeaderboardScore = score,
                        });

                        while (State == CommandPlayerDemoState.Playing)
                        {
                            yield return null;
                        }
                    }
                }
                else
                {
                    Log.Debug(string.Format("CommandPlayerDemo.DoPlay() State {0} reloading score data", State), gameObject);
                    Initialize();
                }
            }

            Log.Debug(string.Format("CommandPlayerDemo.DoPlay() State {0} exiting DoPlay()", State), gameObject);
        }

        /// <summary>
        /// Setting Disabled alone ends the loops on their next frame. Forcing also stops them at
        /// once with StopAllCoroutines, including DoPlay while it waits on a replay. Both paths
        /// then call Quit.
        /// </summary>
        public virtual void Stop(bool force = true)
        {
            Log.Debug(string.Format("CommandPlayerDemo.Stop(force: {0})", force));
            State = CommandPlayerDemoState.Disabled;

            if (force)
            {
                StopAllCoroutines();
            }

            Quit();
        }

        /// <summary>
        /// Tears down playback in order: force-stop the command player, unload its recording, then
        /// load the Start scene as a single scene.
        /// </summary>
        public void Quit()
        {
            Events.Raise(new CommandPlayerStopEvent()
            {
                Handled = false,
                Force = true,
            });
            Events.Raise(new CommandPlayerUnloadEvent()
            {
                Handled = false,
            });
            Events.Raise(new BRIREVAN.Events.UI.LoadSceneCommandEvent()
            {
                Handled = false,
                SceneName = "Start",
                Mode = LoadSceneMode.Single,
            });
        }

        /// <summary>
        /// These protected virtual accessors let subclasses change what counts as running and how
        /// state is read and stored.
        /// </summary>
        protected virtual bool GetIsRunning()
        {
            return (State == CommandPlayerDemoState.Playing);
        }

        protected virtual CommandPlayerDemoState GetState()
        {
            return state;
        }

        protected virtual void SetState(CommandPlayerDemoState value)
        {
            Log.Debug(string.Format("CommandPlayerDemoState.SetState(value: {0})", value));

            if (state != value)
            {
                state = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, State {1}, CommandPlayerState {2}, idleTimer {3}", base.ToString(), State, CommandPlayerState, idleTimer);
        }
    }
}
