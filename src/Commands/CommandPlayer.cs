namespace BRIREVAN.Commands {
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters;
    using System.Text;
    using BRIREVAN.Animations;
    using BRIREVAN.Boards;
    using BRIREVAN.Checkpoint;
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;
    using BRIREVAN.Extensions;
    using BRIREVAN.Products;
    using BRIREVAN.Serializers;
    using UnityEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Command player state
    /// </summary>
    public enum CommandPlayerState {
        NoChange,
        Loading,
        Loaded,
        Ready,
        Playing,
        Stepping,
        Paused,
        Finished,
        Unloaded,
        Disabled
    };

    /// <summary>
    /// Command Player
    /// </summary>
    public class CommandPlayer : BRIREVAN.Events.EventHandler, IAnimation, IResetable, IStoppable {
        /// <summary>
        /// Available time stops for adjusting the playback speed
        /// </summary>
        public float[] timeStops 
            = new float[] { 0.3f, 0.4f, 0.5f, 0.8f, 1f, 2f, 3f, 5f, 7f };

        /// <summary>
        /// Configured playback timeScale
        /// </summary>
        public float timeScale = 1f;

        /// <summary>
        /// Serializer settings for playback
        /// </summary>
        protected JsonSerializerSettings serializerSettings;

        /// <summary>
        /// Serializer settings used to deserialize each command
        /// </summary>
        public JsonSerializerSettings SerializerSettings {
            get { return GetSerializerSettings(); }
        }

        /// <summary>
        /// The symbolic command player state
        /// </summary>
        protected CommandPlayerState state = CommandPlayerState.Unloaded;

        /// <summary>
        /// The symbolic command player state
        /// </summary>
        public CommandPlayerState State {
            get { return GetState(); }
            set { SetState(value); }
        }

        /// <summary>
        /// Sequence of commands to execute
        /// </summary>
        public List<string> Commands { get; set; }

        /// <summary>
        /// type to cast an unassigned command
        /// </summary>
        public System.Type DefaultEventType {
            get { return GetDefaultEventType(); }
        }

        /// <summary>
        /// Process Index within list of events serialized in Commands
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Process Index within list of events serialized in Commands
        /// </summary>
        public int Index {
            get { return GetIndex(); }
            set { SetIndex(value); }
        }

        /// <summary>
        /// Optional Index offset, such as for multiple command banks for a device
        /// </summary>
        public int IndexOffset { get; protected set; }

        /// <summary>
        /// Total count of events serialized in Commands
        /// </summary>
        public int Count {
            get {
                if(Commands != null)
                    return Commands.Count;
                return 0;
            }

        }

        /// <summary>
        /// When Index > 0, the previous command
        /// </summary>
        public CommandEvent CurrentEvent { get; protected set; }

        /// <summary>
        /// last Time.time captured when a command event is raised
        /// </summary>
        float lastIndexTime = 0f;

        /// <summary>
        /// should player be playing
        /// </summary>
        bool running = false;

        /// <summary>
        /// has playback started
        /// </summary>
        public bool IsRunning {
            get { return GetIsRunning(); }
        }

        /// <summary>
        /// filename used for the last load
        /// </summary>
        protected string filename = string.Empty;

        /// <summary>
        /// Flag for if this instance is loading from a filepath or a resource name
        /// </summary>
        protected bool loadFromResource = false;

        #region white list
        /// <summary>
        /// list of valid values for $type
        /// </summary>
        [System.NonSerialized]
        public string[] WhiteList = new string[] {
            "BRIREVAN.Commands.CommandPlayerLoadEvent",
            "BRIREVAN.Commands.CommandPlayerPlaybackSpeedEvent",
            "BRIREVAN.Commands.CommandPlayerPlayEvent" ,
            "BRIREVAN.Commands.CommandPlayerPlaySingleEvent",
            "BRIREVAN.Commands.CommandPlayerReloadEvent",
            "BRIREVAN.Commands.CommandPlayerStateEvent",
            "BRIREVAN.Commands.CommandPlayerStepEvent",
            "BRIREVAN.Commands.CommandPlayerStopEvent" ,
            "BRIREVAN.Commands.CommandPlayerUnloadEvent",
            "BRIREVAN.Commands.AnimatedCommandEvent",
            "BRIREVAN.Commands.CommandRecorderSaveEvent",
            "BRIREVAN.Commands.CommandRecorderStateEvent",
            "BRIREVAN.Commands.ScreenCaptureCommandEvent",
            "BRIREVAN.Commands.GamePlayCommandEvent",
            "BRIREVAN.Boards.BoardMoveCommandEvent",
            "BRIREVAN.Events.UI.MenuOpenEvent",
            "BRIREVAN.Events.UI.LoadSceneCommandEvent",
            "BRIREVAN.Checkpoint.CheckpointLoadGameEvent",
            "BRIREVAN.Checkpoint.CheckpointLoadControllerEvent",
            "BRIREVAN.Events.AchievementPlaySoundEvent"
            };
        #endregion

        #region Event management
        /// <summary>
        /// enable
        /// </summary>
        protected override void OnEnable() {
            Log.Debug(string.Format("CommandPlayer.OnEnable()"));
            base.OnEnable();

            // caching
            serializerSettings = SerializerSettings;
            Commands = new List<string>();

            Reset();
        }

        protected virtual void OnDestroy() {
            Log.Debug(string.Format("CommandPlayer.OnDestroy() this={0}", this));
        }

        public override void SubscribeEvents() {
            Log.Debug(string.Format("CommandPlayer.SubscribeEvents()"));
            Events.AddListener<CommandPlayerLoadEvent>(OnCommandPlayerLoad);
            Events.AddListener<CommandPlayerUnloadEvent>(OnCommandPlayerUnload);
            Events.AddListener<CommandPlayerStepEvent>(OnCommandPlayerStep);
            Events.AddListener<CommandPlayerPlayEvent>(OnCommandPlayerPlay);
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.AddListener<CommandPlayerReloadEvent>(OnCommandPlayerReload);
            Events.AddListener<CommandPlayerStopEvent>(OnCommandPlayerStop);
            Events.AddListener<CommandPlayerPlaybackSpeedEvent>(OnCommandPlayerPlaybackSpeed);
            Events.AddListener<AnimatedCommandEvent>(OnAnimatedCommand);
        }

        public override void UnsubscribeEvents() {
            Log.Debug(string.Format("CommandPlayer.UnsubscribeEvents()"));
            Events.RemoveListener<CommandPlayerLoadEvent>(OnCommandPlayerLoad);
            Events.RemoveListener<CommandPlayerUnloadEvent>(OnCommandPlayerUnload);
            Events.RemoveListener<CommandPlayerStepEvent>(OnCommandPlayerStep);
            Events.RemoveListener<CommandPlayerPlayEvent>(OnCommandPlayerPlay);
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.RemoveListener<CommandPlayerReloadEvent>(OnCommandPlayerReload);
            Events.RemoveListener<CommandPlayerStopEvent>(OnCommandPlayerStop);
            Events.RemoveListener<CommandPlayerPlaybackSpeedEvent>(OnCommandPlayerPlaybackSpeed);
            Events.RemoveListener<AnimatedCommandEvent>(OnAnimatedCommand);
        }
        #endregion

        #region event handlers
        /// <summary>
        /// animated text event handler
        /// </summary>
        /// <param name="e"></param>
        protected void OnAnimatedCommand(AnimatedCommandEvent e) {
            // Every handler reacts only to unhandled requests; the player re-raises the same event
            // type with Handled set as a notification, and handling that again would loop.
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnAnimatedCommand(e: {0})", e));
                if (e.Text != null) {
                    // Each animation part runs as its own coroutine on this player, so all given
                    // parts run at the same time and are all cut by Stop with force.
                    StartCoroutine(e.Text.Execute());
                }
                if (e.Show != null) {
                    StartCoroutine(e.Show.Execute());
                }
                if (e.Hide != null) {
                    StartCoroutine(e.Hide.Execute());
                }
                if (e.Ping != null) {
                    StartCoroutine(e.Ping.Execute());
                }
                if (e.Shake != null) {
                    StartCoroutine(e.Shake.Execute());
                }
            }
        }

        /// <summary>
        /// Event handler for CommandPlayerPlaybackSpeedEvent,
        /// which allows slowing down/speeding up playback 
        /// by finding nearest stops in timeStops
        /// and assigning that to timeScale,
        /// or by assigning the exact value in TimeScale
        /// if override is true
        /// </summary>
        /// <param name="e"></param>
        protected void OnCommandPlayerPlaybackSpeed(CommandPlayerPlaybackSpeedEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerPlaybackSpeed(e: {0})", e));
                if (e.Override) {
                    // Override takes TimeScale as given, even outside the timeStops range or
                    // between stops.
                    timeScale = e.TimeScale;
                } else if (e.IncreaseSpeed) {
                    // Picks the first stop strictly above the current scale, so it needs timeStops
                    // sorted ascending; from 1 it gives 2, and at the top stop 7 nothing changes.
                    for (int i = 0; i < timeStops.Length; i++) {
                        if (timeStops[i] > timeScale) {
                            timeScale = timeStops[i];
                            break;
                        }
                    }
                }
                else {
                    // Walks down to the largest stop strictly below the current scale; from 1 it
                    // gives 0.8, and from an off-stop value like 1.5 it gives 1.
                    for (int i = timeStops.Length-1; i >= 0; i--) {
                        if (timeStops[i] < timeScale) {
                            timeScale = timeStops[i];
                            break;
                        }
                    }
                }
                // Rebroadcasts the change with Handled set, so this handler ignores its own echo
                // and listeners get the clamped timeScale instead of the request.
                Events.Raise(new CommandPlayerPlaybackSpeedEvent() { Handled = true, IncreaseSpeed = e.IncreaseSpeed, Override = e.Override, TimeScale = timeScale });
                // to adjust CommandPlayerButtonController state
                Events.Raise(new CommandPlayerStateEvent(this) { Handled = true, State = state });
            }
        }

        /// <summary>
        /// Event handler for CommandPlayerStopEvent
        /// </summary>
        /// <param name="e"></param>
        protected void OnCommandPlayerStop(CommandPlayerStopEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerStop(e: {0})", e));
                Stop(e.Force);
            }
        }

        /// <summary>
        /// Event handler for CommandPlayerStateEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerState(CommandPlayerStateEvent e) {
            if (!e.Handled) {
                // set the state in Sender, this instance
                Log.Verbose(string.Format("CommandPlayer.OnCommandPlayerState(e: {0})", e));
                Events.Raise(new CommandPlayerStateEvent(this) { Handled = true, State = state });
            }
        }

        /// <summary>
        /// Handler for CommandPlayerLoadEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerLoad(CommandPlayerLoadEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerLoad(e: {0})", e));
                if (e.LoadFromResource) {
                    LoadFromResource(e.Filename, e);
                } else {
                    Load(e.Filename, e);
                }
            } else {
                // A handled load event is the player's own notice that commands are in, so Ready
                // follows Loaded from this second pass through the handler.
                OnCommandPlayerLoaded();
            }
        }

        /// <summary>
        /// Set state to Ready when player has been loaded with commands
        /// </summary>
        protected virtual void OnCommandPlayerLoaded() {
            Log.Debug(string.Format("CommandPlayer.OnCommandPlayerLoaded()"));
            State = CommandPlayerState.Ready;
        }

        /// <summary>
        /// Handler for CommandPlayerUnloadEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerUnload(CommandPlayerUnloadEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerUnload(e: {0})", e));
                Unload();
            } else {
                // A handled unload event is the notice raised by Unload, which moves the state
                // from Unloaded on to Disabled.
                State = CommandPlayerState.Disabled;
            }
        }

        /// <summary>
        /// Handler for CommandPlayerReloadEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerReload(CommandPlayerReloadEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerReload(e: {0})", e));
                Reload();
            }
        }

        /// <summary>
        /// Handler for CommandPlayerStepEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerStep(CommandPlayerStepEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerStep(e: {0})", e));
                Step();
            }
        }

        /// <summary>
        /// Handler for CommandPlayerPlayEvent
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommandPlayerPlay(CommandPlayerPlayEvent e) {
            if (!e.Handled) {
                Log.Debug(string.Format("CommandPlayer.OnCommandPlayerPlay(e: {0})", e));
                Play();
            }
        }
        #endregion

        #region public API
        /// <summary>
        /// Clear Commands and stand by to Load another playlist.
        /// </summary>
        public void Reset() {
            if (Commands != null) {
                Commands.Clear();
            }
            CurrentEvent = null;
            // Assigns the field directly so a subclass's SetIndex override is not run during reset
            // or from OnEnable.
            index = 0; // do not call SetIndex()
            // Clears the global Time.timeScale too, since PlaySingle may have left it at the
            // playback scale if it was stopped mid-command.
            Time.timeScale = 1f;
            timeScale = 1f;
        }

        /// <summary>
        /// Start playback
        /// </summary>
        public void Play() {
            Log.Debug(string.Format("CommandPlayer.Play()"));
            Events.Raise(new CommandPlayerPlayEvent() { Handled = true });
            StartCoroutine(DoPlay());
        }

        /// <summary>
        /// Async playback entry
        /// </summary>
        /// <returns></returns>
        public IEnumerator DoPlay() {
            Log.Debug(string.Format("CommandPlayer.DoPlay()"));
            State = CommandPlayerState.Playing;
            running = true;
            // running is checked only between commands; a Stop without force lets the current
            // command finish, then ends the loop in Paused.
            while (running && Index < Commands.Count) {
                string json = Commands[Index];
                // A line that fails the whitelist or does not parse gives null and is skipped, but
                // index still moves on past it.
                CurrentEvent = DeserializeCommandEvent(json);
                if (CurrentEvent != null) {
                    CurrentEvent.Sender = this;
                    yield return StartCoroutine(PlaySingle(CurrentEvent));
                    Log.Verbose(string.Format("CommandPlayer.DoPlay() finished with Index {0}", Index));
                }
                // Uses the field, not Index, so the increment bypasses the SetIndex override while
                // the loop condition reads it through Index.
                index++;
                Log.Verbose(string.Format("CommandPlayer.DoPlay() incremented index to {0}, Commands.Count {1}", index, Commands.Count));
            }
            Log.Verbose(string.Format("CommandPlayer.DoPlay() exiting Index {0}, Commands.Count {1}", Index, Commands.Count));
            if (Index >= Commands.Count) {
                State = CommandPlayerState.Finished;
            } else { 
                State = CommandPlayerState.Paused;
            }
        }

        /// <summary>
        /// Execute a single command based on whether matching ExecuteFlags are set
        /// </summary>
        /// <param name="e">with ExecuteFlags determining whether to execute in this context</param>
        /// <returns></returns>
        public virtual IEnumerator PlaySingle(CommandEvent e) {
            Log.Debug(string.Format("CommandPlayer.PlaySingle() Index {0}, Id {1}, Delta Time {2:0.##}, Time.time {3:0.##}, e {4}", 
                Index, 
                e.Id, 
                Time.time - lastIndexTime, 
                Time.time, 
                e));
            lastIndexTime = Time.time;
            Events.Raise(new CommandPlayerPlaySingleEvent() { Handled = true, CommandEvent = e });
            // Skip commands are announced through CommandPlayerPlaySingleEvent but never raised,
            // in both play and step modes.
            if (e.Flags.HasFlag(CommandPlayerFlags.Skip)) {
                yield break;
            }
            if (e.Flags.HasFlag(CommandPlayerFlags.NoPlay)) {
                if (State == CommandPlayerState.Playing) {
                    yield break;
                }
            }
            if (e.Flags.HasFlag(CommandPlayerFlags.NoStep)) {
                if (State == CommandPlayerState.Stepping) {
                    yield break;
                }
            }
            // The global time scale is applied only while this command runs, so WaitFor's wait and
            // the game react at playback speed, then it returns to 1.
            Time.timeScale = timeScale;
            Events.Raise(e);
            // A zero or negative Duration waits one frame so the raised event has a frame to take
            // effect before the next command.
            if (e.Duration > 0f) {
                yield return WaitFor.Seconds(e.Duration);
            } else { 
                yield return null;
            }
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Execute a single command and return control to parent State after each step
        /// </summary>
        public void Step() {
            StartCoroutine(DoStep());
        }

        /// <summary>
        /// Get the next event in the command sequence without incrementing Index
        /// </summary>
        public CommandEvent NextEvent {
            get {
                // Looks one past Index because DoStep calls this before it advances past the
                // current command.
                int i = Index + 1;
                if (i < Commands.Count) {
                    try {
                        string json = Commands[i];
                        // return deserialized CommandEvent
                        return DeserializeCommandEvent(json);
                    } catch (System.Exception e) {
                        Log.Error(string.Format("CommandPlayer.NextEvent failed deserialize NextEvent {0}", e));
                        return null;
                    }
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Async stepping entry
        /// </summary>
        /// <returns></returns>
        public IEnumerator DoStep() {
            State = CommandPlayerState.Stepping;
            bool keepStepping = true;
            while (keepStepping && Index < Commands.Count) {
                string json = Commands[Index];
                CurrentEvent = DeserializeCommandEvent(json);
                if (CurrentEvent != null) {
                    CurrentEvent.Sender = this;
                    Events.Raise(new CommandPlayerStepEvent() { Handled = true, CommandEvent = CurrentEvent });
                    Log.Debug(string.Format("CommandPlayer.DoStep() Index {0}, CurrentEvent {1}", Index, CurrentEvent));
                    yield return StartCoroutine(PlaySingle(CurrentEvent));
                }
                CommandEvent nextEvent = NextEvent;
                if(nextEvent != null) {
                    // An AutoPlay flag on the next command chains it into the same step, so a run
                    // of AutoPlay commands plays from one Step press.
                    if (nextEvent.Flags.HasFlag(CommandPlayerFlags.AutoPlay)) {
                        Log.Debug(string.Format("CommandPlayer.DoStep() Index {0}, nextEvent {1} found AutoPlay flag incrementing Index and playing next step", Index, nextEvent));
                        Index++;
                    } else {
                        keepStepping = false;
                    }
                } else {
                    keepStepping = false;
                }
            }
            // The final increment moves past the last command played; together with the loop's
            // increments each played command is passed exactly once.
            Index++;
            if (Index >= Commands.Count) {
                State = CommandPlayerState.Finished;
            } else {
                State = CommandPlayerState.Paused;
            }
        }

        /// <summary>
        /// Stop playback, optionally forcing stop of all running coroutines
        /// </summary>
        /// <param name="force">To force stop all coroutines / force a CommandPlayerButtonController</param>
        public virtual void Stop(bool force = true) {
            Log.Debug(string.Format("CommandPlayer.Stop(force: {0})", force));
            timeScale = 1f;
            // Puts the global time scale back at once, because a forced stop kills PlaySingle
            // before it can reset the scale itself.
            Time.timeScale = 1f;
            Events.Raise(new CommandPlayerStopEvent() { Handled = true });
            running = false;
            if (force) {
                // StopAllCoroutines also stops animation coroutines started from OnAnimatedCommand
                // and any resource load in progress.
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// Reload the same playlist from file played in previous session.
        /// </summary>
        public void Reload() {
            Log.Debug(string.Format("CommandPlayer.Reload() filename {0}", filename));
            if (!string.IsNullOrEmpty(filename)) {
                // The handled reload event is raised both before and after the load, so listeners
                // can react on each side of it.
                Events.Raise(new CommandPlayerReloadEvent() { Handled = true });
                if (loadFromResource) {
                    // A resource reload runs as a coroutine, so the second reload event fires
                    // before its commands are in.
                    LoadFromResource(filename);
                } else {
                    Load(filename);
                }
                Events.Raise(new CommandPlayerReloadEvent() { Handled = true });
            } else {
                Log.Error(string.Format("CommandPlayer.Reload() called but no filename loaded"));
            }
        }

        /// <summary>
        /// Unload the loaded commands
        /// </summary>
        public void Unload() {
            Log.Debug(string.Format("CommandPlayer.Unload()"));
            Reset();
            State = CommandPlayerState.Unloaded;
            Events.Raise(new CommandPlayerUnloadEvent() { Handled = true });
        }

        /// <summary>
        /// Load playlist from file
        /// </summary>
        /// <param name="name">Filename of playlist to load</param>
        /// <returns>true if load was successful</returns>
        public bool Load(string name, CommandPlayerLoadEvent e = null) {
            Log.Debug(string.Format("CommandPlayer.Load(name: {0}, e:{1})", name, e));
            loadFromResource = false;
            State = CommandPlayerState.Loading;
            filename = name;
            // The name is tried in turn as a plain path, then as a recordings key with .txt, then
            // under app assets for the product; filename keeps the last path tried, which Reload
            // then reuses.
            if (!File.Exists(filename)) {
                // try SaveDirectory with extensions
                Log.Debug(string.Format("CommandPlayer.Load(name: {0}) file not found={1}, will check next in recordings", name, filename));
                filename = Settings.FilenameFromKey(SettingsKey.Recordings.ToString() + name, ".txt");
                if (!File.Exists(filename)) {
                    // try resources with extensions
                    Log.Debug(string.Format("CommandPlayer.Load(name: {0}) file not found={1}, will check next in resources", name, filename));
                    filename = string.Format("{0}/{1}/Recordings/{2}.txt",
                        ApplicationHelper.AppAssets,
                        Product.ProductCode.ToString(),
                        name);
                    if (!File.Exists(filename)) {
                        // fail
                        Log.Error(string.Format("CommandPlayer.Load(name: {0}) file not found={1}", name, filename));
                        return false;
                    }
                }
            }
            // Commands are cleared only after a file is found, so a failed lookup leaves the
            // loaded playlist in place, though the state stays Loading.
            Reset();
            try {
                string line;
                // Read the file line by line.
                StreamReader file = new StreamReader(filename, System.Text.Encoding.Default);
                using (file) {
                    do {
                        line = file.ReadLine();
                        if (line != null) {
                            line = line.Trim();
                            // Only lines that begin with { and end with } and are longer than two
                            // characters are kept, so blank lines, comments and {} are dropped.
                            if (line.Length > 2 && line[0] == '{' && line.Substring(line.Length - 1) == "}") {
                                // name/value pair
                                Log.Verbose(string.Format("CommandPlayer.Load() loading line {0}", line));
                                Commands.Add(CompileScript(line));
                            }
                        }
                    } while (line != null);
                    file.Close();
                    Log.Debug(string.Format("CommandPlayer.Load() loaded {0} serialized objects", Commands.Count));
                    // set to Count to playback from bottom, else to 0
                    Index = 0; // IMPORTANT to reset this after Commands.Clear()
                    bool skipControllerInitialization = e == null ? false : e.SkipControllerInitialization;

                    // open to raise loaded event
                    State = CommandPlayerState.Loaded;
                    // The handled load event reaches OnCommandPlayerLoad, which sets Ready; the
                    // raw name is sent, not the resolved path.
                    Events.Raise(new CommandPlayerLoadEvent() { Handled = true, Filename = name, SkipControllerInitialization = skipControllerInitialization });

                    return true;
                }
              
            } catch (System.Exception e1) {
                Log.Error(string.Format("CommandPlayer.Load() failed: {0}", e1.Message));
                return false;
            }
        }

        /// <summary>
        /// Load playlist from resource
        /// </summary>
        /// <param name="resourceName">Resource name of playlist to load</param>
        public void LoadFromResource(string resourceName, CommandPlayerLoadEvent e=null) {
            StartCoroutine(LoadFromResourceAsync(resourceName, e));
        }

        /// <summary>
        /// Load playlist from resource
        /// </summary>
        /// <param name="resourceName">Resource name of playlist to load</param>
        /// <returns></returns>
        public IEnumerator LoadFromResourceAsync(string resourceName, CommandPlayerLoadEvent e = null) {
            loadFromResource = true;
            filename = resourceName;

            // use regular ResourceRequest, cause UnityEngine.Time.timeScale can be set to 0f, which stops UnityEngine.AssetBundleRequest
            string resource = string.Format("{0}/Recordings/{1}",
                    Product.ProductCode.ToString(),
                    resourceName);

            Log.Debug(string.Format("CommandPlayer.LoadFromResource(resourceName: {0}, e:{1}) loading resource {2}", resourceName, e, resource));
            State = CommandPlayerState.Loading;
            
            ResourceRequest request = Resources.LoadAsync(resource, typeof(TextAsset));
            yield return request;
            TextAsset textData = (TextAsset)request.asset;

            if (textData != null) {
                string line;
                Reset();
                try {
                    string compiledScript = CompileScript(textData.text);
                    // Read the text line by line.
                    string[] lines = compiledScript.Split("\n"[0]);
                    foreach (string l in lines) {
                        line = l;
                        if (line != null) {
                            line = line.Trim();
                            if (line.Length > 2 && line[0] == '{' && line.Substring(line.Length - 1) == "}") {
                                // name/value pair
                                Log.Verbose(string.Format("CommandPlayer.LoadFromResource() adding record {0}", line));
                                Commands.Add(line);
                            }
                        }
                    }
                    Log.Debug(string.Format("CommandPlayer.Load() loaded {0} moves", Commands.Count));
                    // set to Count to playback from bottom, else to 0
                    Index = 0; // IMPORTANT to reset this after Commands.Clear()

                    bool skipControllerInitialization = e == null ? false : e.SkipControllerInitialization;

                    // open to raise loaded event
                    State = CommandPlayerState.Loaded;
                    Events.Raise(new CommandPlayerLoadEvent() { Handled = true, Filename = resourceName, SkipControllerInitialization = skipControllerInitialization });

                } catch (System.Exception ex) {
                    Log.Error(string.Format("CommandPlayer.Load() failed: {0}", ex.Message));
                }
            } else {
                Log.Error(string.Format("CommandPlayer.Load() failed to load resourceName {0} from resource {1}", resourceName, resource));
            }
        }

        /// <summary>
        /// Compile script
        /// </summary>
        /// <param name="source">raw script</param>
        /// <returns>compiled script</returns>
        public string CompileScript(string source) {
            return source;
        }

        /// <summary>
        /// Looks for $type, if defined, deserialize via JsonConvert using $type; otherwise deserialize immediately resulting in CommandEvent.
        /// Use validateType to prevent arbitrary code execution
        /// </summary>
        /// <param name="json"></param>
        public CommandEvent DeserializeCommandEvent(string json) {
            CommandEvent e = null;
            string typeName = null;
            if (ValidateCommand(json, out typeName)) {
                if (typeName != null) {
                    Log.Verbose(string.Format("CommandPlayer.DeserializeCommandEvent(json: {0}) $type {1}", json, typeName));
                    // Relies on the settings' TypeNameHandling to build the type named in $type;
                    // the cast throws if that type is not a CommandEvent.
                    e = (CommandEvent)JsonConvert.DeserializeObject(json, serializerSettings);
                } else {
                    e = (CommandEvent)JsonConvert.DeserializeObject(json, DefaultEventType, serializerSettings);
                }
            }
            return e;
        }

        /// <summary>
        /// Validate command
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public bool ValidateCommand(string json, out string type) {
            type = null;
            bool isValid;
            try {
                JObject o = JObject.Parse(json);
                // Commands without $type are accepted and later read as DefaultEventType.
                if (o["$type"] != null) {
                    type = (string)o["$type"];
                    // ensure $type is in our WhiteList
                    if (WhiteList.Contains(type)) {
                        isValid = true;
                    } else {
                        isValid = false;
                        Log.Error(string.Format("CommandPlayer.ValidateCommand(json: {0}) $type {1} not in WhiteList", json, type));
                    }
                } else {
                    isValid = true;
                }
            } catch (System.Exception e) {
                isValid = false;
                Log.Error(string.Format("CommandPlayer.ValidateCommand(json: {0}) failed: {1}", json, e.Message));
            }
            return isValid;
        }
        #endregion

        #region virtual behavior

        /// <summary>
        /// Get index property for overriding
        /// </summary>
        /// <returns></returns>
        protected int GetIndex() {
            return index;
        }

        /// <summary>
        /// Set index property for overriding
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetIndex(int value) {
            index = value;
        }

        /// <summary>
        /// used to cast a non-$type event for playback
        /// </summary>
        /// <returns></returns>
        protected virtual System.Type GetDefaultEventType() {
            return typeof(CommandEvent);
        }

        /// <summary>
        /// Get state property for overriding
        /// </summary>
        /// <returns></returns>
        protected virtual CommandPlayerState GetState() {
            return state;
        }

        /// <summary>
        /// Set state property for overriding
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetState(CommandPlayerState value) {
            Log.Debug(string.Format("CommandPlayerState.SetState(value: {0})", value));
            // An event is raised only on a real change, so setting the same state twice does not
            // refresh the buttons.
            if (state != value) {
                state = value;
                // raise state event for UI to update
                Events.Raise(new CommandPlayerStateEvent(this) { Handled = true, State = state });
            }
        }

        /// <summary>
        /// used to deserialze each command
        /// </summary>
        /// <returns></returns>
        protected virtual JsonSerializerSettings GetSerializerSettings() {
            // note the includeType must match given CommandEvent.Type
            return new JsonSerializerSettings {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
                Binder = new TypeNameHandler()
            };
        }


        /// <summary>
        /// get running property for overriding
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetIsRunning() {
            return running;
        }

        #endregion

        public override string ToString() {
            return string.Format("{0}, State {1}, Index {2}, Count {3}", base.ToString(), State, Index, Count);
        }
    }
}
