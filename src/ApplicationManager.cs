/*
 * Application singleton base that owns the persisted ApplicationSettings, the log level and
 * log-to-file state, the input mode and controller kind, the texture scale label, and screenshot
 * capture and sharing. Initialize picks the settings folder, then loads and deserializes stored
 * settings, forces the log levels, loads the product, restores or resets the desktop video
 * configuration, and finally picks a texture scale from the resolution. Most public properties
 * wrap private Get/Set pairs that read or write ApplicationSettings; some of those setters raise
 * EventManager events or save to disk. Start launches a coroutine that polls the screen size and
 * re-runs the scale selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Rewired;

using BRIREVAN.Checkpoint;
using BRIREVAN.Cloud;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Extensions;
using BRIREVAN.Products;
using BRIREVAN.QA;
using BRIREVAN.Scenes;
using msg=BRIREVAN.Events;
using BRIREVAN.Video;
using BRIREVAN.SocialPlatforms;
using BRIREVAN.SocialPlatforms.Local;
using BRIREVAN.Audio;
using BRIREVAN.Store;
using BRIREVAN.Achievements;

namespace BRIREVAN
{
    /// <summary>
    /// Base class for application managers: persistent settings, logging, input mode, platform setup
    /// and screen capture.  Derive from this base class to create strongly typed app objects
    /// (e.g. the ApplicationManager object).
    /// </summary>
    public abstract class ApplicationManager<T> : Singleton<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Overall settings that are persistent and serialized to disk
        /// </summary>
        public ApplicationSettings ApplicationSettings { get; set; }

        /// <summary>
        /// Debug flags.
        /// </summary>
        public static DebugFlags DebugFlags { get; set; }

        /// <summary>
        /// Detected iap mode.
        /// </summary>
        public IAPFlags IAPFlags { get; set; }

        /// <summary>
        /// Use XInput for controllers
        /// </summary>
        public bool UseXInput
        {
            // Reads and writes the Rewired configuration directly rather than ApplicationSettings,
            // so SerializeSettings does not include this value.
            get { return ReInput.configuration.useXInput; }
            set { ReInput.configuration.useXInput = value; }
        }

        /// <summary>
        /// Mouse sensitivity for look
        /// </summary>
        public float MouseXYSensitivity
        {
            // The getter reads ApplicationSettings. The setter also pushes the value to Rewired
            // player 0 and calls SaveSettings, so every assignment writes the settings to disk.
            get { return this.GetMouseXYSensitivity(); }
            set { this.SetMouseXYSensitivity(value); }
        }

        /// <summary>
        /// Mouse sensitivity for list/combo fields
        /// </summary>
        public float MouseScrollSensitivity
        {
            // The setter stores the value and saves the settings immediately through SaveSettings.
            get { return this.GetMouseScrollSensitivity(); }
            set { this.SetMouseScrollSensitivity(value); }
        }

        /// <summary>
        /// Reference to achievement manager.
        /// </summary>
        BRIREVAN.Achievements.AchievementManager Achievements { get { return BRIREVAN.Achievements.AchievementManager.Instance; } }

        /// <summary>
        /// Gets the event manager.
        /// </summary>
        public BRIREVAN.Events.EventManager Events { get { return BRIREVAN.Events.EventManager.Instance; } }

        /// <summary>
        /// Gets the audio manager.
        /// </summary>
        /// <value>The audio manager.</value>
        public AudioManager AudioManager { get { return Product.Instance.AudioManager; } }

        /// <summary>
        /// Gets the name of the capture file
        /// </summary>
        public string CaptureFilename { get { return Path.Combine(Application.persistentDataPath, Product.ProductCode.ToString() + ".png"); } }

        /// <summary>
        /// Gets or sets the share manager.
        /// </summary>
        /// <value>The share manager.</value>
        public IShareManager ShareManager { get; set; }

        /// <summary>
        /// Gets or sets the cloud manager.
        /// </summary>
        /// <value>The cloud manager.</value>
        public CloudManager CloudManager { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BRIREVAN.ApplicationManager&lt;T&gt;"/> is focused.
        /// </summary>
        /// <value><c>true</c> if focused; otherwise, <c>false</c>.</value>
        public bool Focused { get; set; }

        public ScreenCapture screenCapture;

        /// <summary>
        /// Backing store for the LogLevels property, and settable in the inspector. Initialize
        /// overwrites it with Error, Warning and Info after SynchronizeSerializedProperties runs.
        /// After that, only the --verbose flag or debug mode add Verbose or Debug back.
        /// </summary>
        [UnityEngine.SerializeField, BitMask(typeof(LogLevels))]
        private LogLevels logLevels = LogLevels.Error | LogLevels.Warning | LogLevels.Info | LogLevels.Verbose | LogLevels.Debug;

        /// <summary>
        /// Set/Get logging write level
        /// </summary>
        public LogLevels LogLevels
        {
            get { return this.GetLogLevels(); }
            set { this.SetLogLevels(value); }
        }

        /// <summary>
        /// Created lazily by SetLogToFile as a child GameObject. Its enabled flag is the
        /// log-to-file state, and it stays null until file logging is first turned on.
        /// </summary>
        private Logger logger;

        /// <summary>
        /// Set/Get log file writing status
        /// </summary>
        public bool LogToFile
        {
            get { return GetLogToFile(); }
            set { SetLogToFile(value); }
        }

        /// <summary>
        /// Backing field for InputMode. It is changed only through SetInputMode, which may replace
        /// the requested value with InputModeOverride.
        /// </summary>
        private InputMode inputMode = InputMode.Mouse;

        public InputMode InputMode
        {
            get { return GetInputMode(); }
            set { SetInputMode(value); }
        }

        /// <summary>
        /// Application mode defaults to Normal.
        /// </summary>
        public static ApplicationMode Mode { get; protected set; }

        /// <summary>
        /// Validate a request to run the applicaiton in a particular mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool ValidateMode(ApplicationMode mode, object sender)
        {
            // Returns true only when the requested mode equals the current static Mode exactly.
            if (Mode == mode)
                return true;
            
            return false;
        }

        /// <summary>
        /// When this is anything other than None, SetInputMode discards the requested mode and uses
        /// this value instead, which pins the input mode.
        /// </summary>
        public InputMode InputModeOverride { get; set; }

        /// <summary>
        /// Updated only by SetInputMode, when Controller mode is requested and DetectControllerKind
        /// returns a different kind.
        /// </summary>
        private ControllerKind controllerKind = ControllerKind.None;

        public ControllerKind ControllerKind
        {
            get { return GetControllerKind(); }
            set { SetControllerKind(value); }
        }

        /// <summary>
        /// The current active controller.
        /// </summary>
        public Controller ActiveController { get; set; }

        /// <summary>
        /// Is analytics disabled or enabled
        /// </summary>
        public bool AnalyticsDisabled
        {
            get { return GetAnalyticsDisabled(); }
            set { SetAnalyticsDisabled(value); }
        }

        /// <summary>
        /// Texture density label, set to "1x" or "2x" by SetupPlatform. Initialize seeds it with
        /// "2x", so a first resolution that chooses scale 1 counts as a platform change.
        /// </summary>
        public string CurrentPlatform { get; set; }

        public bool RunInBackground
        {
            get { return GetRunInBackground(); }
            set { SetRunInBackground(value); }
        }

        /// <summary>
        /// Invert y-axis.
        /// </summary>
        /// <value><c>true</c> if invert Y axis; otherwise, <c>false</c>.</value>
        public bool InvertYAxis
        {
            get { return GetInvertYAxis(); }
            set { SetInvertYAxis(value);  }
        }

        /// <summary>
        /// Show score.
        /// </summary>
        /// <value><c>true</c> if show score; otherwise, <c>false</c>.</value>
        public bool ShowScore
        {
            get { return GetShowScore(); }
            set { SetShowScore(value);  }
        }

        /// <summary>
        /// Show tips.  Tips are only shown in normal application mode.
        /// </summary>
        public bool ShowTips
        {
            get { return GetShowTips(); }
            set { SetShowTips(value); }
        }
        public bool AutoAuthenticate
        {
            get { return GetAutoAuthenticate(); }
            set { SetAutoAuthenticate(value); }
        }

        public bool ShowBackgroundAnimations
        {
            get { return GetShowBackgroundAnimations(); }
            set { SetShowBackgroundAnimations(value); }
        }

        /// <summary>
        /// Constant true, so SetRunInBackground always stores and applies its value.
        /// </summary>
        public bool CanSuspendInBackground { get { return true; } }

        public bool DebugMode
        {
            get { return GetDebugMode(); }
            set { SetDebugMode(value); }
        }

        /// <summary>
        /// Holds the parameters given to LoadScene so the next scene can read them back through
        /// LoadLevelParams.
        /// </summary>
        private Dictionary<string, string> loadLevelParams;

        public Dictionary<string, string> LoadLevelParams
        {
            get { return GetLoadLevelParams(); }
            set { SetLoadLevelParams(value); }
        }

        /// <summary>
        /// OnEnable and OnDisable add and remove the same handler pair. This keeps repeated
        /// enable/disable cycles from stacking duplicate subscriptions.
        /// </summary>
        protected virtual void OnEnable()
        {
            Log.Debug("ApplicationManager.OnEnable() ID={0}, GameManager.Instance={1}", GetInstanceID(), GameManager.Instance);
            SubscribeEvents();
        }

        protected virtual void OnDisable()
        {
            UnsubscribeEvents();
        }

        protected virtual void SubscribeEvents()
        {
            EasyTouch.On_EasyTouchIsReady += OnEasyTouchReady;
            Events.AddListener<SceneOpenEvent>(OnSceneOpen);
        }

        protected virtual void UnsubscribeEvents()
        {
            EasyTouch.On_EasyTouchIsReady -= OnEasyTouchReady;
            Events.RemoveListener<SceneOpenEvent>(OnSceneOpen);
        }

        /// <summary>
        /// Initialize forces Application.runInBackground to true. The stored preference is applied
        /// only when the Game screen first opens. The listener is then removed, so later openings
        /// of the Game screen do not reapply the preference.
        /// </summary>
        protected virtual void OnSceneOpen(SceneOpenEvent e)
        {
            Log.Debug("ApplicationManager.OnSceneOpen(e: {0})", e);
            if (e.Scene.ScreenId == ScreenId.Game)
            {
                Log.Debug("ApplicationManager.OnSceneOpen(e: {0}) game screen detected. Configuring RunInBackground setting.", e);
                RunInBackground = ApplicationSettings.RunInBackground;

                // only need to process this once
                Events.RemoveListener<SceneOpenEvent>(OnSceneOpen);
            }
        }

        protected virtual void OnEasyTouchReady()
        {
            Log.Debug("ApplicationManager.OnEasyTouchReady()");
            EasyTouch.instance.enableSimulation = true;
        }

		protected virtual void OnDestroy()
        {
            Log.Debug("ApplicationManager.OnDestroy() ID={0}, GameManager.Instance={1}", GetInstanceID(), GameManager.Instance);
		}

        /// <summary>
        /// Pushes the inspector logLevels value through the LogLevels setter so the static
        /// Log.LogLevels matches it. Initialize calls this after stored settings are deserialized,
        /// and derived classes can extend it.
        /// </summary>
        protected virtual void SynchronizeSerializedProperties()
        {
            LogLevels = logLevels;
            Log.Debug("ApplicationManager.SynchronizeSerializedProperties() ID={0}, GameManager.Instance={1}", GetInstanceID(), GameManager.Instance);
            if (Instance != null)
            {
                Log.Debug("ApplicationManager.SynchronizeSerializedProperties() LogLevels={0}, ID={1}, Instance={2}", LogLevels, GetInstanceID(), Instance);
            }
        }

		/// <summary>
		/// In Auto density mode, both width and height must exceed this value to get scale 2. For
		/// example, 1920x1080 gives scale 2, while 1280x800 gives scale 1 because 800 is not
		/// greater than 899.
		/// </summary>
		public int textureDensityThreshold = 899;
		/// <summary>
		/// Auto compares the resolution against textureDensityThreshold, HD always gives scale 2,
		/// and any other value gives scale 1.
		/// </summary>
		public TextureDensity textureDensity;

        /// <summary>
        /// Set only to 1 or 2 by SetupPlatform, which then maps it to the CurrentPlatform label.
        /// </summary>
        private int scale = 1;
		
		#region BRIREVAN.Singleton<T>               

        /// <summary>
        /// The steps run in a fixed order, and each depends on the one before. Settings.DataPath is
        /// set before any Settings read, so later reads use the chosen folder. Log levels are
        /// forced after SynchronizeSerializedProperties, so the inspector mask does not overwrite
        /// them. Command-line --verbose is applied after that, so it can still add levels. The
        /// video resolution is settled before SetupPlatform, so the texture scale is based on it.
        /// </summary>
        protected override void Initialize()
        {
            Log.Debug("ApplicationManager.Initialize() ID={0}", GetInstanceID());
            base.Initialize();
            // Stays true until OnSceneOpen applies the stored RunInBackground preference on the
            // Game screen.
            Application.runInBackground = true;

            // load application settings
            ApplicationSettings = new ApplicationSettings();

            // static configuration, things that are static for completion
            // an actual preferences system should be used
            ApplicationGlobalConfig.Initialize();

            // Check for custom location of Settings folder.
            if (ApplicationHelper.IsDesktop())
            {
                // Any argument containing the flag triggers a regex over the joined command line.
                // The regex captures the token after the flag: either a double-quoted run or a run
                // of non-space characters. A relative path is resolved against the current
                // directory, so --settings-folder cfg becomes <cwd>/cfg.
                var cmdline = System.Environment.GetCommandLineArgs();
                var args = string.Join(" ", cmdline);
                foreach (var arg in cmdline)
                {
                    if (Regex.IsMatch(arg, @"--settings-folder"))
                    {
                        var regex = new Regex(@"--settings-folder\s+(?<path>[\""].+?[\""]|[^ ]+)");
                        var match = regex.Match(args);
                        if (match.Success)
                        {
                            var path = match.Groups["path"].Value;
                            if (!Path.IsPathRooted(path))
                            {
                                path = Path.Combine(Directory.GetCurrentDirectory(), path);
                            }

                            // Only an existing directory is accepted. Otherwise an error is logged
                            // and Settings keeps its default data path.
                            if (Directory.Exists(path))
                            {
                                Log.Debug("ApplicationManager.Initialize() Settings.DataPath: {0}", path);
                                Settings.DataPath = path;
                            }
                            else
                            {
                                Log.Error("ApplicationManager.Initialize() requested settings folder {0} does not exist", path);
                            }
                        }
                    }
                }
            }

            // process build-time debug flags
            if (DebugFlags.HasFlag(DebugFlags.LogToFile))
            {
                // DebugFlags is static and may already carry LogToFile. Going through the setter
                // creates the logger and keeps the flag set.
                LogToFile = true;
            }

            // remove cached analytics if it is too large
            try
            {
                // An analytics cache file larger than 5000 bytes is deleted at startup. Any file
                // error is only logged, so initialization continues.
                var path = ApplicationHelper.AnalyticsCacheFilename;
                if (File.Exists(path))
                {
                    var fi = new FileInfo(path);
                    if (fi.Length > 5 * 1000)
                    {
                        Log.Debug("ApplicationManager.Initialize() pruning analytics filename {0}", path);
                        File.Delete(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ApplicationManager.Initialize() failed to remove analytics cache file {0}", ex);
            }

            // CheckpointManager and CloudManager are created as child objects, so they are
            // destroyed together with this object.
            var go = new GameObject("CheckpointManager");
            go.transform.parent = this.transform;
            go.AddComponent<CheckpointManager>();

            // create an instance of the cloud manager here
            go = new GameObject("CloudManager");
            go.transform.parent = this.transform;

            // Goes through SetInputMode, so a non-None InputModeOverride takes effect here.
            // Because the field already starts as Mouse, no InputModeChangeEvent is raised unless
            // the override or a controller-kind change demands one.
            InputMode = BRIREVAN.InputMode.Mouse;

            // Adds the local CloudManager component to the child object created just above and
            // keeps a reference to it.
            CloudManager = go.AddComponent<BRIREVAN.Cloud.Local.CloudManager>();

            ShareManager = new SocialPlatforms.Local.ShareManager(this.gameObject);
            
            CurrentPlatform = "2x";
   
            // Runs before the stored application settings are read below.
            Product.Instance.Migration.Migrate();

            // deserialize common settings
            var serializedSettings = Settings.GetString(SettingsKey.Application);
            // Deserialization runs only for a non-empty stored value. Otherwise, or if
            // DeserializeSettings fails, the defaults created above remain in place.
            if (serializedSettings != string.Empty)
            {
                DeserializeSettings(serializedSettings);
            }

            // extented initialization
            SynchronizeSerializedProperties();

            // this needs to be set after the serialized properties have been synchronized
            LogLevels = LogLevels.Error | LogLevels.Warning | LogLevels.Info;
            Log.Warning("ApplicationManager.Initialize() production build has BRIREVAN_DEBUG flag set");

            // Receives the settings after deserialization. SetAnalyticsDisabled later calls Load
            // again with the same object.
            Product.Instance.Load(this.gameObject, ApplicationSettings);

            // Determine current resolution
            var videoResolution = new VideoResolution(Screen.width, Screen.height, 0, false);

            // handle command line arguments here
            if (ApplicationHelper.IsDesktop())
            {
                // Each argument is tested by a regex match. --debug turns on DebugMode, and
                // --verbose adds Verbose and Debug on top of the forced levels. --logtofile
                // enables the file logger. Either "--reset-config video" or -show-screen-selector
                // forces a video reset. -batchmode skips the vsync change and quits after video
                // handling.
                var cmdline = System.Environment.GetCommandLineArgs();
                var args = string.Join(" ", cmdline);
                // re-write UserPrefs aka Settings
                bool resetVideoConfig = false;
                bool batchMode = false;
                foreach (var arg in cmdline)
                {
                    if (Regex.IsMatch(arg, @"--debug"))
                    {
                        DebugMode = true;
                        continue;
                    }
                    if (Regex.IsMatch(arg, @"--verbose"))
                    {
                        LogLevels |= LogLevels.Verbose | LogLevels.Debug;
                        continue;
                    }
                    if (Regex.IsMatch(arg, @"--logtofile"))
                    {
                        LogToFile = true;
                        continue;
                    }
                    if (Regex.IsMatch(arg, @"--reset-config"))
                    {
                        // The video reset applies only when the joined command line contains
                        // "--reset-config video"; other --reset-config values are ignored.
                        if (Regex.IsMatch(args, @"--reset-config video"))
                        {
                            resetVideoConfig = true;
                        }
                        continue;
                    }
                    if (Regex.IsMatch(arg, @"-show-screen-selector"))
                    {
                        resetVideoConfig = true;
                        continue;
                    }
                    if (Regex.IsMatch(arg, @"-batchmode"))
                    {
                        batchMode = true;
                        continue;
                    }
                }

                Log.Debug("ApplicationManager.Initialize() Processed desktop CLI args={0}, resetVideoConfig={1}", args, resetVideoConfig);

                // determine if a video config exists
                serializedSettings = Settings.GetString(SettingsKey.Video);
                // When no stored video configuration exists, the defaults are written as if a
                // reset had been requested.
                if (serializedSettings == string.Empty)
                {
                    Log.Debug("ApplicationManager.Initialize() video settings not found, resetting to defaults");
                    resetVideoConfig = true;
                }
                Log.Debug("ApplicationManager.Initialize() resetVideoConfig={0}", resetVideoConfig);

                // A reset stores a 640x480 VideoResolution and saves it at once. vsync is set to 1
                // except in batch mode, and the stored count is whatever QualitySettings holds.
                // The videoResolution passed to SetupPlatform stays the current screen size, not
                // 640x480.
                if (resetVideoConfig)
                {
                    // wipe previous config and force a default
                    var defaultResolution = new VideoResolution(640, 480, 0, false);
                    if (!batchMode)
                    {
                        QualitySettings.vSyncCount = 1;
                    }
                    defaultResolution.VSyncCount = QualitySettings.vSyncCount;
                    Log.Debug("ApplicationManager.Initialize() resetting video configurtion serializedResolution={0}", defaultResolution);
                    serializedSettings = defaultResolution.Serialize(true);
                    Settings.SetString(SettingsKey.Video, serializedSettings);
                    Settings.Save();
                }
                else if (!Application.isEditor)
                {
                    // restore serialized rez settings>
                    if (serializedSettings != string.Empty)
                    {
                        // Only player builds reach this branch. Stored video JSON replaces the
                        // screen-size resolution that SetupPlatform will use, and its vsync count
                        // is applied right away. In the editor, stored video settings are left
                        // unapplied.
                        Log.Debug("ApplicationManager.Initialize() applying video settings from JSON");

                        // deserialize and apply this immediately, we can not wait for this to run later on
                        videoResolution = new VideoResolution(serializedSettings);
                        QualitySettings.vSyncCount = videoResolution.VSyncCount;
                    }

                    // dummy call to get "SteamTenfoot" so that Unity resets its cached value >:-x
                    try
                    {
                        // Any non-empty value other than "0" switches to fullscreen when the
                        // screen is windowed. Exceptions while reading the variable are only
                        // logged.
                        Log.Debug("ApplicationManager.Initialize() getting the environment variable 'SteamTenfoot'");
                        var steamTenfootSet = System.Environment.GetEnvironmentVariable("SteamTenfoot");
                        if (!string.IsNullOrEmpty(steamTenfootSet))
                        {
                            Log.Debug("ApplicationManager.Initialize() detected environment variable 'SteamTenfoot' {0}", steamTenfootSet);
                            if (steamTenfootSet != "0" && !Screen.fullScreen)
                            {
                                Log.Info("ApplicationManager.Initialize() detected environment variable 'SteamTenfoot'={0}, forcing fullscreen mode", steamTenfootSet);
                                Screen.fullScreen = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ApplicationManager.Initialize() failed to get environment variable 'SteamTenfoot' {0}", ex);
                    }
                }

                // Quit is requested only after any video reset has been written and saved.
                if (batchMode)
                {
                    Log.Debug("ApplicationManager.Initialize() quitting based on '-batchmode' CLI flag");
                    ApplicationHelper.Quit();
                }
            }

            // Configure texture scaling, tk2d.System is no longer static, so this must be called here
            SetupPlatform(videoResolution);

            SetupInput();
        }

        // Use this for initialization
        protected virtual void Start()
        {
            Log.Debug("ApplicationManager.Start()");

            // Going through the setter starts or stops the animation to match the stored value. If
            // no BackgroundAnimation child exists yet, it instantiates the theme's prefab.
            ShowBackgroundAnimations = ApplicationSettings.ShowBackgroundAnimations;

            // start the update queue
            StartCoroutine(EventWatcher());
        }
		
		#endregion
		
        protected void OnApplicationPause(bool pauseStatus)
        {
            Log.Debug("ApplicationManager.OnApplicationPause(pauseStatus: {0})", pauseStatus);
        }


        protected void OnApplicationFocus(bool focusStatus)
        {
            Log.Debug("ApplicationManager.OnApplicationFocus(focusStatus: {0})", focusStatus);
            // sendNavigationEvents follows focus, so navigation input does not move the UI
            // selection while the application is unfocused.
            Focused = focusStatus;

            if (EventSystem.current != null)
            {
                // if we are focused, then send events to event system
                // if we are not focused, then turn off events
                EventSystem.current.sendNavigationEvents = Focused;
            }
        }
    
        public void LoadScene(string sceneName, Dictionary<string, string> parameters)
        {
            //HACK: there seems to be a bug where all new objects are destroyed for some reason
            // saving the params in this way allows this to work
            loadLevelParams = parameters;
            // Raises a single-mode load command with Handled false. The parameters stored just
            // above are read back through LoadLevelParams.
            msg.EventManager.Instance.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = sceneName, Mode = LoadSceneMode.Single});
        }

        /// <summary>
        /// Save persistent data
        /// </summary>
        public void SaveSettings()
		{
			// Serializes the settings with indentation, writes them under the Application key and
			// flushes with Settings.Save. It then raises ApplicationSettingsCommandEvent with
			// Handled true, carrying the same settings object.
			Log.Debug("ApplicationManager.Save()");
            // serialize common settings
            var serializedSettings = SerializeSettings(true);
            Settings.SetString(SettingsKey.Application, serializedSettings);
            Settings.Save();
            msg.EventManager.Instance.Raise(new ApplicationSettingsCommandEvent() { Handled = true, ApplicationSettings = ApplicationSettings });
		}

        /// <summary>
        /// prettyPrint true produces indented JSON; false produces a single line.
        /// </summary>
        public string SerializeSettings(bool prettyPrint = true)
        {
            Log.Debug("ApplicationManager.SerializeSettings()");
            var formatting = Newtonsoft.Json.Formatting.None;
            if (prettyPrint)
            {
                formatting = Newtonsoft.Json.Formatting.Indented;
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(ApplicationSettings, formatting);
        }

        /// <summary>
        /// Loads serialized settings.
        /// </summary>
        public bool DeserializeSettings(string json)
        {
            // Null or empty input is turned into an exception so it takes the same logged-failure
            // path as malformed JSON. On a thrown failure, ApplicationSettings keeps its previous
            // object and the method returns false.
            Log.Verbose("ApplicationManager.DeserializeSettings({0}) this={1}", json, this);
            bool success = false;
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    throw new InvalidOperationException("json string is empty or null");
                }
                ApplicationSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<ApplicationSettings>(json);
                success = true;
            }
            catch (Exception ex)
            {
                Log.Error("ApplicationManager.DeserializeSettings() failed with {0}", ex.ToString());
            }
            return success;
        }

        private void SetupInput()
        {
            Log.Debug("ApplicationManager.SetupInput() Initializing input configuration");
        }

        /// <summary>
        /// Setups the platform.
        /// </summary>
        private void SetupPlatform(VideoResolution videoResolution)
        {
            // CurrentPlatform is captured first so the method can tell afterwards whether the
            // label changed.
            Log.Debug("ApplicationManager.SetupPlatform({0}) CurrentPlatform={1}, textureDensityThreshold={2}, textureDensity={3}", videoResolution, CurrentPlatform, textureDensityThreshold, textureDensity);
            var lastPlatform = CurrentPlatform;
            switch (textureDensity)
            {
                case TextureDensity.Auto:
                    // Both dimensions must exceed the threshold. For example, 1920x1200 gives
                    // scale 2, while 2560x800 gives scale 1.
                    if (videoResolution.Width > textureDensityThreshold && videoResolution.Height > textureDensityThreshold)
                    {
                        Log.Debug("ApplicationManager.SetupPlatform() requesting HD 2x textures");
                        scale = 2;
                    }
                    else
                    {
                        scale = 1;
                    }
                    break;
                case TextureDensity.HD:
                    scale = 2;
                    break;
                default:
                    scale = 1;
                    break;
            }
			
            switch (scale)
            {
                case 1:
                    CurrentPlatform = "1x";
                    break;
                case 2:
                    CurrentPlatform = "2x";
                    break;
            }

            Log.Debug("ApplicationManager.SetupPlatform() scale={0}, CurrentPlatform={1}", scale, CurrentPlatform);
            // PlatformChanged runs only on desktop and only when the label changed. For example,
            // the "2x" seed followed by 1280x720 in Auto mode becomes "1x" and triggers the call.
            if (lastPlatform != CurrentPlatform && ApplicationHelper.IsDesktop())
            {
                PlatformChanged();
            }
        }

        /// <summary>
        /// Called when the platform changed.
        /// </summary>
        void PlatformChanged()
        {
            Log.Debug("ApplicationManager.PlatformChanged() tk2dSystem.CurrentPlatform={0}", CurrentPlatform);
        }

        /// <summary>
        /// Takes the screenshot.
        /// </summary>
        /// <returns>The screenshot.</returns>
        /// <param name="go">Go.</param>
        /// <param name="filename">Filename.</param>
        /// <param name="margin">Margin.</param>
        /// <param name="maxSize">Max size.  Make sure this is a power of 2, else it won't help much for texture memory</param>
        public IEnumerator TakeScreenshot(GameObject go, string filename, int margin = 0, int maxSize = 1024)
        {
            // The before-event is raised, then the coroutine waits for the end of the frame so
            // capture reads a fully rendered frame. Oversized captures are downscaled with the
            // aspect ratio kept, the PNG is written only when a filename is given, and the
            // after-event is raised in either case.
            Log.Debug("ApplicationManager.TakeScreenshot(go: {0}, filename: {1})", go, filename);
            Texture2D capture = null;

            Events.Raise(new ScreenCaptureBeforeEvent() { Filename = filename, Sender = this });
            yield return new WaitForEndOfFrame();
            capture = ApplicationHelper.CaptureTexture(go, margin);

            // scale the texture    
            if (capture.width > maxSize || capture.height > maxSize)
            {
                double ratioX = (double)maxSize / (double)capture.width;
                double ratioY = (double)maxSize / (double)capture.height;
                // The smaller ratio keeps both sides within maxSize. For example, a 2048x1536
                // capture with maxSize 1024 gives ratios 0.5 and 0.667, so it becomes 1024x768.
                var ratio = ratioX < ratioY ? ratioX : ratioY;  // use whichever multiplier is smaller

                var scaledHeight = Convert.ToInt32(capture.height * ratio);
                var scaledWidth = Convert.ToInt32(capture.width * ratio);
                capture = ScaleTexture(capture, scaledWidth, scaledHeight);
            }

            if (!string.IsNullOrEmpty(filename))
            {
                Log.Debug("ApplicationManager.TakeScreenshot(go: {0}, filename: {1}) writing to file", go, filename);
                byte[] bytes = capture.EncodeToPNG();
                File.WriteAllBytes(filename, bytes);
            }
            else
            {
                Log.Debug("ApplicationManager.TakeScreenshot(go: {0}, filename: {1}) no filename given, no file written", go, filename);
            }
            Events.Raise(new ScreenCaptureAfterEvent() { Filename = filename, Sender = this });

            capture = null;
        }

        /// <summary>
        /// References http://forum.unity3d.com/threads/38802-Quality-of-Texture-Scaling-(Both-Down-and-Up)
        /// </summary>
        /// <returns>The texture.</returns>
        /// <param name="source">Source.</param>
        /// <param name="targetWidth">Target width.</param>
        /// <param name="targetHeight">Target height.</param>
        public Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            Log.Debug("ApplicationManager.ScaleTexture(source: {0}, targetWidth: {1}, targetHeight: {2})", source, targetWidth, targetHeight);

            // The result texture uses the source format with no mipmaps. Each target pixel samples
            // the source bilinearly in normalized 0..1 coordinates.
            var result = new Texture2D(targetWidth, targetHeight, source.format, false);
            Color[] rpixels = result.GetPixels(0);

            // These increments reduce to 1/targetWidth and 1/targetHeight: the source size cancels
            // out, leaving one normalized step per target pixel.
            float incX = (1.0f / (float)source.width) * ((float)source.width / targetWidth);
            float incY = (1.0f / (float)source.height) * ((float)source.height / targetHeight);

            for (int px = 0; px < rpixels.Length; px++)
            {
                // The flat index is split into column px % targetWidth and row px / targetWidth.
                // For example, with targetWidth 4, px 6 is column 2, row 1, which samples u = 0.5
                // and v = 1/targetHeight.
                rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
                                                       incY * Mathf.Floor(px / targetWidth));
            }

            result.SetPixels(rpixels, 0);
            result.Apply();
            rpixels = null;

            return result;
        }

        /// <summary>
        /// Shares the screen capture using the platform's shre dialog for the game object go.
        /// </summary>
        /// <returns>The screen capture.</returns>
        /// <param name="go">Go.</param>
        /// <param name="text">Text.</param>
        public IEnumerator ShareScreenCapture(GameObject go, string text = null)
        {
            Log.Debug("ApplicationManager.ShareScreenCapture(go: {0}, text: {1})", go, text);
            // Waits for the nested screenshot coroutine to finish before sharing. The capture goes
            // to CaptureFilename at up to 1024 pixels per side.
            yield return StartCoroutine(TakeScreenshot(go, CaptureFilename, 0, 1024));
            if (string.IsNullOrEmpty(text))
            {
                // With no text supplied, a default message is built from the product name and URL.
                // The URL is also passed to Share on its own.
                text = string.Format("I love {0}. Find out why at {1}", Product.Instance.ProductSettings.productName, Product.Instance.ProductSettings.url);
            }
            ShareManager.Share(CaptureFilename, text, Product.Instance.ProductSettings.url);
        }

        /// <summary>
        /// Watch for screen size and orientation changes.
        /// </summary>
        /// <returns>The watcher.</returns>
        public IEnumerator EventWatcher()
        {
            // Polls rather than subscribing to an event. A size change re-runs SetupPlatform and
            // then raises ScreenResizeEvent. A rotate event follows only when the
            // landscape/portrait classification flips, and a square screen counts as Portrait. The
            // loop runs until Unity stops the coroutine.
            Log.Debug("ApplicationManager.EventWatcher()");
            ScreenOrientation screenOrientation = Screen.width > Screen.height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;
            while (true)
            {
                if (screenWidth != Screen.width || screenHeight != Screen.height)
                {
                    screenWidth = Screen.width;
                    screenHeight = Screen.height;
                    Log.Debug("ApplicationManager.EventWatcher() screen change detected. Screen.width={0}, Screen.Height={1}", screenWidth, screenHeight);
                    SetupPlatform(new VideoResolution(screenWidth, screenHeight, 0, false));
                    EventManager.Instance.Raise(new ScreenResizeEvent() { ScreenWidth = screenWidth, ScreenHeight = screenHeight });

                    // check for rotation
                    var newScreenOrientation = Screen.width > Screen.height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
                    if (newScreenOrientation != screenOrientation)
                    {
                        EventManager.Instance.Raise(new ScreenRotateEvent() { ScreenOrientation = newScreenOrientation});
                        screenOrientation = newScreenOrientation;
                    }
                }
                yield return WaitFor.Seconds(1);
            }
        }

        /// <summary>
        /// Sets the log to file. A log will only be written if Logger.LogModes &gt;0
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        private bool GetLogToFile()
        {
            // True only when a logger has been created and is enabled.
            return logger != null && logger.enabled;
        }

        /// <summary>
        /// The logger is created only when the requested state differs from the current one.
        /// Setting false before any logger exists therefore creates nothing. The LogToFile debug
        /// flag is mirrored on every call.
        /// </summary>
        private void SetLogToFile(bool value)
        {
            if (GetLogToFile() != value)
            {
                if (logger == null)
                {
                    var go = new GameObject("Logger");
                    go.transform.parent = this.transform;
                    logger = go.AddComponent<Logger>();
                }

                if (logger.enabled != value)
                {
                    logger.enabled = value;
                }
            }
            ChangeDebugFlag(DebugFlags.LogToFile, value);
        }

        private InputMode GetInputMode()
        {
            return inputMode;
        }

        /// <summary>
        /// Each request for Controller mode re-detects the controller kind, even when the mode is
        /// already Controller. A single InputModeChangeEvent is raised if either the mode or the
        /// kind changed. For example, switching from Mouse to Controller with a PS4 pad updates
        /// both, hides the cursor, and raises one event.
        /// </summary>
        void SetInputMode(InputMode value)
        {
            if (InputModeOverride != BRIREVAN.InputMode.None)
            {
                value = InputModeOverride;
            }
            var regenerateSelectables = false;

            if (value == InputMode.Controller)
            {
                var currentKind = DetectControllerKind();
                if (currentKind != ControllerKind)
                {
                    regenerateSelectables = true;
                    ControllerKind = currentKind;
                }
            }

            if (inputMode != value)
            {
                inputMode = value;
                regenerateSelectables = true;
                // turn off mouse cursor unless input mode is mouse
                if (inputMode == InputMode.Controller)
                {
                    Cursor.visible = false;
                }
                else
                {
                    Cursor.visible = true;
                }
            }
           
            if (regenerateSelectables)
            {
                Events.Raise(new InputModeChangeEvent() { InputMode = inputMode, ControllerKind = ControllerKind });
            }
        }

        /// <summary>
        /// Falls back to Xbox360 when there is no active controller or its name matches no prefix.
        /// The prefixes are checked case-insensitively and in order. "Sony Dualshock 3" is tested
        /// before the broader "Sony ", and "Microsoft XBox 360" before "Microsoft XBox", so the
        /// more specific prefix wins. For example, "Sony DualShock 4" matches only "Sony " and
        /// becomes PS4.
        /// </summary>
        ControllerKind DetectControllerKind()
        {
            var guess = BRIREVAN.ControllerKind.None;
            guess = BRIREVAN.ControllerKind.Xbox360;
            if (ActiveController != null)
            {
                var name = ActiveController.name;
                if (Regex.IsMatch(name, @"^SteelSeries", RegexOptions.IgnoreCase))
                {
                    guess = BRIREVAN.ControllerKind.MFi;
                }
                else if (Regex.IsMatch(name, @"^Sony Dualshock 3", RegexOptions.IgnoreCase))
                {
                    guess = BRIREVAN.ControllerKind.PS3;
                }
                else if (Regex.IsMatch(name, @"^Sony ", RegexOptions.IgnoreCase))
                {
                    guess = BRIREVAN.ControllerKind.PS4;
                }
                else if (Regex.IsMatch(name, @"^Microsoft XBox 360", RegexOptions.IgnoreCase))
                {
                    guess = BRIREVAN.ControllerKind.Xbox360;
                }
                else if (Regex.IsMatch(name, @"^Microsoft XBox", RegexOptions.IgnoreCase))
                {
                    guess = BRIREVAN.ControllerKind.XboxOne;
                }
            }
            return guess;
        }

        private ControllerKind GetControllerKind()
        {
            return controllerKind;
        }

        void SetControllerKind(ControllerKind value)
        {
            if (controllerKind != value)
            {
                controllerKind = value;
            }
        }

        private bool GetAnalyticsDisabled()
        {
            return ApplicationSettings.AnalyticsDisabled;
        }

        /// <summary>
        /// Stores the flag, then calls Product.Load again only when the analytics manager's
        /// presence disagrees with the new value. That means enabling when no manager exists, or
        /// disabling while one is present.
        /// </summary>
        private void SetAnalyticsDisabled(bool value)
        {
            Log.Warning("ApplicationManager.SetAnalyticsDisabled({0}) ID={1}", value, GetInstanceID());
            ApplicationSettings.AnalyticsDisabled = value;
            if (value == false)
            {
                if (Product.Instance.AnalyticsManager == null)
                {
                    // reload analytics (assumes this method has already been called once)
                    Product.Instance.Load(this.gameObject, ApplicationSettings);
                }
            }
            else
            {
                if (Product.Instance.AnalyticsManager != null)
                {
                    Product.Instance.Load(this.gameObject, ApplicationSettings);
                }
            }
        }

        private bool GetRunInBackground()
        {
            return ApplicationSettings.RunInBackground;
        }

        /// <summary>
        /// Stores the preference, then mirrors it into Unity, writing Application.runInBackground
        /// only when the value differs.
        /// </summary>
        private void SetRunInBackground(bool value)
        {
            Log.Debug("ApplicationManager.SetRunInBackground(value: {0}) Application.runInBackground={1}", value, Application.runInBackground);
            if (!CanSuspendInBackground)
            {
                Log.Debug("ApplicationManager.SetRunInBackground(value: {0}) set ignored because CanSuspendInBackground == false", value);
                return;
            }

            ApplicationSettings.RunInBackground = value;
            if (Application.runInBackground != value)
            {
                Application.runInBackground = value;
            }
        }

        private bool GetAutoAuthenticate()
        {
            return ApplicationSettings.AutoAuthenticate;
        }

        private void SetAutoAuthenticate(bool value)
        {
            ApplicationSettings.AutoAuthenticate = value;
        }

        /// <summary>
        /// Changes a debug mode flag
        /// </summary>
        /// <returns><c>true</c>, if debug flag was changedd, <c>false</c> otherwise.</returns>
        /// <param name="flag">Flag to set.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
		private bool ChangeDebugFlag(DebugFlags flag, bool value)
		{
			// Sets or clears one bit in the static DebugFlags, which is shared by every instance.
			// Returns true only when the bit actually changed. For example, setting LogToFile on
			// Stats gives Stats|LogToFile and returns true; setting it again returns false.
			var changeDetected = false;

            var state = DebugFlags.HasFlag(flag);
			if (state != value)
			{
				if (value)
				{
					DebugFlags |= flag;
				}
				else
				{
					DebugFlags &= ~flag;
				}
				changeDetected = true;
			}
			return changeDetected;
		}

        private LogLevels GetLogLevels()
        {
            return logLevels;
        }

        private void SetLogLevels(LogLevels value)
        {
            // Updates the inspector field and the static Log.LogLevels together. A compound
            // assignment such as LogLevels |= Debug therefore reads the field and writes both.
            logLevels = value;
            Log.LogLevels = logLevels;
        }

        private bool GetInvertYAxis()
        {
            return ApplicationSettings.InvertYAxis;
        }

        private void SetInvertYAxis(bool value)
        {
            ApplicationSettings.InvertYAxis = value;
        }

        private bool GetShowScore()
        {
            return ApplicationSettings.ShowScore;
        }

        private void SetShowScore(bool value)
        {
            // The event is raised only on an actual change. Other setters here, such as
            // InvertYAxis, just store the value.
            if (value != ApplicationSettings.ShowScore)
            {
                Log.Debug("ApplicationManager.SetShowScore(value: {0})", value);
                ApplicationSettings.ShowScore = value;
                this.Events.Raise(new ApplicationSettingShowScoreEvent { Value = value });
            }
        }

        private bool GetShowTips()
        {
            // Reports false outside Normal mode even when the stored preference is true. The
            // setter stores the preference unchanged.
            return Mode == ApplicationMode.Normal && ApplicationSettings.ShowTips;
        }

        private void SetShowTips(bool value)
        {
            ApplicationSettings.ShowTips = value;
        }

        private bool GetShowBackgroundAnimations()
        {
            return ApplicationSettings.ShowBackgroundAnimations;
        }
        

        /// <summary>
        /// Cached on first use from this object's children, or from a prefab instantiated by the
        /// setter.
        /// </summary>
        private BackgroundAnimation backgroundAnimation;
        private void SetShowBackgroundAnimations(bool value)
        {
            ApplicationSettings.ShowBackgroundAnimations = value;
			if (backgroundAnimation == null)
			{
				backgroundAnimation = gameObject.GetComponentInChildren<BackgroundAnimation>();
			}

            // hack: when resetting preferences, background animation does not get loaded until after this call
            if (value && backgroundAnimation == null)
            {
                // After instantiating the prefab, the method returns at once. The Stop/Play step
                // below applies only to an animation that already exists.
                if (Product.Instance.Theme.prefabs.productBackgroundAnimation != null)
                {
                    Log.Debug("ApplicationManager.SetShowBackgroundAnimations() loading animation prefab");
                    var go = Instantiate(Product.Instance.Theme.prefabs.productBackgroundAnimation);
                    go.transform.parent = this.transform;
                    go.transform.position = transform.position;
                    backgroundAnimation = go.GetComponentInChildren<BackgroundAnimation>();
                    return;
                }
                else
                {
                    Log.Debug("ApplicationManager.SetShowBackgroundAnimations() unable to load background animation, theme has no productBackgroundAnimation.");
                }
            }

            // Acts only when the running state differs from the request. It always stops first,
            // then plays again only when enabling.
            if (backgroundAnimation != null && backgroundAnimation.IsRunning != value)
            {
                backgroundAnimation.Stop(true);
                if (value)
                {
                    backgroundAnimation.Play();
                }
			}
		}

        private float GetMouseXYSensitivity()
        {
            return ApplicationSettings.MouseXYSensitivity;
        }

        private void SetMouseXYSensitivity(float value)
        {
            ApplicationSettings.MouseXYSensitivity = value;
            // The value is applied to input behavior 0 of Rewired player 0 only when ReInput is
            // ready. Failures are only logged, and the settings are saved in every case.
            if (ReInput.isReady)
            {
                Player player = ReInput.players.GetPlayer(0);
                var inputBehavior = ReInput.mapping.GetInputBehavior(player.id, 0);
                if (inputBehavior != null)
                {
                    inputBehavior.mouseXYAxisSensitivity = value;
                }
                else
                {
                    Log.Error("ApplicationManager.SetMouseXYSensitivity(value: {0}) failed, cannot get input behavior for default player", value);
                }
            }
            else
            {
                Log.Error("ApplicationManager.SetMouseXYSensitivity(value: {0}) ReInput.isReady is false", value);
            }
            SaveSettings();
        }

        private float GetMouseScrollSensitivity()
        {
            return ApplicationSettings.MouseScrollSensitivity;
        }

        private void SetMouseScrollSensitivity(float value)
        {
            ApplicationSettings.MouseScrollSensitivity = value;
            SaveSettings();
        }

        private bool GetDebugMode()
        {
            // Debug mode is represented by the Stats debug flag.
            return DebugFlags.HasFlag(DebugFlags.Stats);
        }

        private void SetDebugMode(bool value)
        {
            // Enabling adds the Debug log level and the Stats flag and sets IAPFlags to None.
            // Disabling removes the level and the flag but does not change IAPFlags. Either way,
            // the event carries the full flag set.
            if (value)
            {
                LogLevels |= LogLevels.Debug;
                DebugFlags |= DebugFlags.Stats;
                IAPFlags = IAPFlags.None; // disable simulated IAp
            }
            else
            {
                LogLevels &= ~LogLevels.Debug;
                DebugFlags &= ~DebugFlags.Stats;
            }
            Events.Raise(new DebugFlagChangeEvent() { Flags = DebugFlags });
        }

        private Dictionary<string, string> GetLoadLevelParams()
        {
            return loadLevelParams;
        }

        private void SetLoadLevelParams(Dictionary<string, string> value)
        {
            loadLevelParams = value;
        }

        public virtual void Status()
        {
            // Derived classes can override this; the base version only raises
            // ApplicationStatusEvent.
            EventManager.Instance.Raise(new ApplicationStatusEvent());
        }
    }
}
