using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Scenes;
using BRIREVAN.UI;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// A controller which opens, closes, and switches between screens.
    /// </summary>
    /// ScreenController
    /// https://gamedev.stackexchange.com/questions/137590/in-unity-how-do-i-animate-a-navigable-ui-main-menu
    /// https://answers.unity.com/questions/882133/get-selected-gameobject-from-eventsystemscurrentse.html
    /// https://answers.unity.com/questions/1452165/unity-ui-how-to-solve-the-problem-while-hovering-a.html
    public class ScreenController : UIContainer
    {
        private const string OpenTransitionName = "Open";
        private const string ClosedStateName = "Closed";

        /// <summary>
        /// Not serialized, so it stays None unless set from code before Start; None falls back to
        /// the design time screen.
        /// </summary>
        [System.NonSerialized]
        public ScreenId initiallyOpen;

        private Animator openAnimation;
        private int openParameterId;

        /// <summary>
        /// Gets the screens.
        /// </summary>
        /// <value>The screens.</value>
        public Dictionary<ScreenId, Screen> Screens { get; set; }

        /// <summary>
        /// Gets the design time screen.
        /// </summary>
        /// <value>The design time screen.</value>
        public Screen DesignTimeScreen { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is design show design time screen.
        /// </summary>
        /// <value>True if show design time screen; otherwise, false.</value>
        public bool ShowDesignTimeScreen { get; set; }

        /// <summary>
        /// Gets the current screen.
        /// </summary>
        /// <value>The current screen.</value>
        public Screen CurrentScreen { get; private set; }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            Log.Debug($"ScreenController.Awake()");
            Screens = new Dictionary<ScreenId, Screen>();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            Log.Debug($"ScreenController.Start()");

            // Caches the screens by id for faster lookup
            Screens.Clear();
            // Includes inactive children, so screens hidden in the editor are still registered.
            var screens = transform.GetComponentsInChildren<Screen>(true);
            foreach(var screen in screens)
            {
                if(screen.id != ScreenId.None)
                {
                    // When several screens are active in the editor, the last one found becomes
                    // DesignTimeScreen.
                    if(screen.gameObject.activeSelf)
                    {
                        DesignTimeScreen = screen;
                    }

                    // A screen listed as a scene in the manifest is destroyed here, so the version
                    // loaded from that scene through InitializeScreens replaces it.
                    if(MenuManager.Instance.ApplicationManifest.FindScene(screen.id) == null)
                    {
                        Log.Verbose($"ScreenController.Start() add screen={screen} to Screens");
                        Screens[screen.id] = screen;
                        // Every registered screen starts inactive; only OpenScreen turns one on.
                        screen.gameObject.SetActive(false);
                    }
                    else
                    {
                        Log.Verbose($"ScreenController.Start() found screen override, removing screen={screen}");
                        // DestroyImmediate runs at once, so this id is gone before any open below;
                        // DesignTimeScreen can still point at the destroyed screen.
                        DestroyImmediate(screen.gameObject);
                    }
                }
                else
                {
                    Log.Error($"ScreenController.Start() screen={screen} does not have an id assigned");
                }
            }

            // Retrieve the ID from the Animator open bool parameter
            openParameterId = Animator.StringToHash(OpenTransitionName);

            // Display the initially open screen
            if (initiallyOpen != ScreenId.None)
            {
                // Only ids registered in Screens can open; overridden screens must first be added
                // by InitializeScreens.
                if (!OpenScreen(initiallyOpen))
                {
                    Log.Error($"ScreenController.Start() failed to find initiallyOpen screenId={initiallyOpen}");
                }
            }
            else if (ShowDesignTimeScreen)
            {
                if (DesignTimeScreen != null)
                {
                    if (!OpenScreen(DesignTimeScreen.id))
                    {
                        Log.Error($"ScreenController.Start() failed to find DesignTimeScreen screen={DesignTimeScreen}");
                    }
                }
                else
                {
                    Log.Error($"ScreenController.Start() DesignTimeScreen is null, unable to show it");
                }
            }
        }

        /// <summary>
        /// IInputModeController: ConfigureInputMode.
        /// </summary>
        /// <param name="mode">Mode.</param>
        protected override InputMode ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Debug($"ScreenController.ConfigureInputMode(mode: {mode}) for CurrentScreen {CurrentScreen}");
            // The base class settles the actual mode first; selection below depends on the result.
            mode = base.ConfigureInputMode(mode);
            if(CurrentScreen != null)
            {
                switch (mode)
                {
                    case InputMode.Mouse:
                        break;
                    case InputMode.Keyboard: // keyboard or controller use same logic
                    case InputMode.Controller:
                        var selected = CurrentScreen.Selected;
                        if(selected == null)
                        {
                            Log.Debug($"ScreenController.ConfigureInputMode() CurrentScreen.Selected is null");
                            // Falls back to the first enabled selectable under the animator object
                            // when nothing was remembered.
                            selected = UIContainer.FindFirstEnabledSelectable(CurrentScreen.animator.gameObject);
                        }
                        UIContainer.SetSelected(selected);
                        break;
                    default:
                        Log.Error($"ScreenController.ConfigureInputMode({mode}) unexpected InputMode");
                        break;
                }
            }
            return mode;
        }

        /// <summary>
        /// Opens the screen.
        /// </summary>
        /// <param name="screenId">Screen identifier.</param>
        public bool OpenScreen(ScreenId screenId)
        {
            // Returns false for ids that are not registered, so callers can log it.
            if (Screens.ContainsKey(screenId))
            {
                OpenScreen(Screens[screenId]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Open a screen and set the selected button.
        /// If there is a screen currently open, close that.
        /// </summary>
        /// <param name="screen"></param>
        public void OpenScreen(Screen screen)
        {
            Log.Debug($"ScreenController.OpenScreen({screen})");

            // The screen's animator must be assigned; a null animator throws below.
            var animator = screen.animator;

            // If it's the same panel, do nothing
            if (openAnimation == animator)
            {
                return;
            }

            // Raised before any state change, so icon and title listeners update while the switch
            // is under way.
            this.Events.Raise(new ScreenOpenEvent() { Screen = screen });

            if (CurrentScreen != null)
            {
                CurrentScreen.State = ScreenState.Closing;
            }
            screen.State = ScreenState.Opening;

            // Activate the GameObject.
            animator.gameObject.SetActive(true);

            // Close current first, CloseCurrent() starts the DisablePanelDelayed() coroutine
            // to time-slice waiting for close to finish before disabling it
            CloseCurrent();

            var selected = screen.Selected;
            if (selected == null)
            {
                Log.Debug($"ScreenController.OpenScreen() screen.Selected is null");
                selected = UIContainer.FindFirstEnabledSelectable(animator.gameObject);
            }
            UIContainer.SetSelected(selected);
            // Set only after CloseCurrent, which still passes the old screen to the close
            // coroutine.
            CurrentScreen = screen;

            // In case no input mode has yet to be assigned.
            if(inputMode == InputMode.None)
            {
                // Run once CurrentScreen is set, so the first screen gets its initial focus.
                inputMode = ConfigureInputMode(InputMode.None);
            }

            // Switch to new screen.
            openAnimation = animator;
            openAnimation.SetBool(openParameterId, true);
            // Marked Active at once, without waiting for the open animation to end.
            CurrentScreen.State = ScreenState.Active;
        }

        /// <summary>
        /// Initialize the screens.
        /// </summary>
        /// <param name="sceneName">SceneName name.</param>
        public void InitializeScreens(string sceneName)
        {
            Log.Debug($"ScreenController.InitializeScreens(sceneName: {sceneName})");
            var scene = GameObject.Find(sceneName);
            if(scene != null)
            {
                // Includes inactive screens, then moves each one under this controller, replacing
                // any screen with the same id.
                var screens = scene.GetComponentsInChildren<Screen>(true);
                foreach (var screen in screens)
                {
                    if (screen.id != ScreenId.None)
                    {
                        Log.Debug($"ScreenController.InitializeScreens() add screen={screen} to Screens");
                        Screens[screen.id] = screen;
                        screen.gameObject.SetActive(false);
                        screen.transform.SetParent(transform);
                        var rectTransform = screen.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            rectTransform.localPosition = Vector3.zero;
                            // Zero size delta with full anchors makes the screen fill its new
                            // parent.
                            rectTransform.sizeDelta = Vector2.zero;
                            rectTransform.anchoredPosition = Vector2.zero;
                            rectTransform.localScale = Vector3.one;
                        }
                    }
                    else {
                        Log.Error($"ScreenController.InitializeScreens() screen={screen} does not have an id assigned");
                    }
                }
                // The scene root is destroyed immediately after its screens are moved out, then
                // the scene itself is queued for unload.
                DestroyImmediate(scene);

                // Queue unload scene sceneName.
                this.Events.Raise(new UnloadSceneCommandEvent() { Handled = false, SceneName = sceneName });
            }
            else
            {
                Log.Error($"ScreenController.InitializeScreens(sceneName: {sceneName}) failed to find sceneName GameObject in scene");
            }
        }

        /// <summary>
        /// Closes the currently open panel and sets the current selected to null
        /// </summary>
        public void CloseCurrent()
        {
            Log.Debug($"ScreenController.CloseCurrent()");
            // Don't close the panel if there is no panel open.
            if (openAnimation == null)
                return;

            // For unity ui animator component base transitions,
            // closed state (ClosedStateName) is entered once the transition is complete.
            // http://answers.unity3d.com/questions/855018/waiting-for-onanimationcomplete.html

            // Tell the animator the panel should no longer be open.
            openAnimation.SetBool(openParameterId, false);
            
            // Wait for panel to close if it is closing via coroutine
            // https://answers.unity.com/questions/1101158/coroutines-and-time-slicing.html
            // https://answers.unity.com/questions/1187419/how-to-time-a-coroutine-properly.html
            // https://answers.unity.com/questions/78255/coroutines-and-overhead.html
            StartCoroutine(DisablePanelDelayed(openAnimation, CurrentScreen));

            // Cleared so the next OpenScreen treats no screen as open.
            openAnimation = null;
        }

        /// <summary>
        /// Disables the panel object after delay, given its animator.
        /// </summary>
        /// <param name="anim">Animator</param>
        /// <returns></returns>
        private IEnumerator DisablePanelDelayed(Animator anim, Screen screen)
        {
            Log.Debug($"ScreenController.DisablePanelDelayed(anim: {anim}, screen: {screen})");
            bool closedStateReached = false;
            bool wantToClose = true;
            // Stops when the Closed state is reached, or when the Open flag is set again because
            // the same screen reopened.
            while (!closedStateReached && wantToClose)
            {
                // animator returns false from anim.IsInTransition(0) when state is Closed.
                if (!anim.IsInTransition(0))
                    closedStateReached = anim.GetCurrentAnimatorStateInfo(0).IsName(ClosedStateName);

                // Reading the flag each frame lets a reopen during the close keep the object
                // active.
                wantToClose = !anim.GetBool(openParameterId);

                yield return new WaitForEndOfFrame();
            }

            // Deactivates only if no reopen happened; a reopened screen keeps its active state.
            if (wantToClose)
            {
                anim.gameObject.SetActive(false);
                if(screen != null)
                {
                    screen.State = ScreenState.Inactive;
                }
            }
        }
    }
}
