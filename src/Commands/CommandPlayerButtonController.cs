namespace BRIREVAN.Commands {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;
    using BRIREVAN.UI;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Command player button kind
    /// </summary>
    public enum CommandPlayerButtonKind {
        None,
        Reload,
        Play,
        Pause,
        Slower,
        Faster,
        Step,
        Quit,
        Next,
        MenuMain,
        MenuMainOptions,
        MenuPlayers,
        Settings,
        EditText,
        Clear,
        NumPad0,
        NumPad1,
        NumPad2,
        NumPad3,
        NumPad4,
        NumPad5,
        NumPad6,
        NumPad7,
        NumPad8,
        NumPad9,
        Backspace,
        EnterText,
        MenuCategory, // switch Questions between categories kind, not value
        SaveSettings,
        Star,
        OK,
        NumPad1Single,
        NumPad2Single,
        NumPad3Single,
        NumPad4Single,
        NumPad5Single,
        Message,
        Ignore,
        PlayOrPent,
        StepOrButt,
        CallBoard, // name for CallWhammy && Abracadabra
        CallBoardPairs,
        Accept,
        AcceptSingle
    };

    /// <summary>
    /// Command player button controller
    /// </summary>
    [RequireComponent(typeof(SelectableController))]
    public class CommandPlayerButtonController : BRIREVAN.Events.EventHandler {
        /// <summary>
        /// kind of button this is
        /// </summary>
        public CommandPlayerButtonKind kind;

        /// <summary>
        /// list of states in which this command is selectable
        /// </summary>
        public List<CommandPlayerState> selectableIf;

        /// <summary>
        /// SelectableController
        /// </summary>
        SelectableController selectableController;

        /// <summary>
        /// flag for having @started been configured
        /// </summary>
        bool configured = false;

        /// <summary>
        /// Setup
        /// </summary>
        protected override void OnEnable() {
            Log.Verbose(string.Format("CommandPlayerButtonController.OnEnable()"));
            base.OnEnable();
            selectableController = GetComponent<SelectableController>();
            if (selectableController == null) {
                Log.Error(string.Format("CommandPlayerButtonController.OnEnable() did not find a selectable controller"));
            }
        }

        /// <summary>
        /// Setup
        /// </summary>
        protected void Start() {
            Log.Verbose(string.Format("CommandPlayerButtonController.Start()"));
            if (!configured) {
                Log.Debug(string.Format("CommandPlayerButtonController.Start() not configured yet, requesting CommandPlayerState"));
                // A button that starts before any state event asks the player for its state with
                // an unhandled event; the answer comes back as a handled one.
                Events.Raise(new CommandPlayerStateEvent(this) { Handled = false });
            }
        }

        /// <summary>
        /// Setup event handling
        /// </summary>
        public override void SubscribeEvents() {
            Log.Verbose(string.Format("CommandPlayerButtonController.SubscribeEvents()"));
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        /// <summary>
        /// Cleanup event handling
        /// </summary>
        public override void UnsubscribeEvents() {
            Log.Verbose(string.Format("CommandPlayerButtonController.UnsubscribeEvents()"));
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        // parent Sender must be specified in the uGUI Button

        /// <summary>
        /// Reload the player
        /// </summary>
        public void OnReload() {
            Events.Raise(new CommandPlayerReloadEvent() { Handled = false });
        }
        /// <summary>
        /// Play the player
        /// </summary>
        public void OnPlay() {
            Events.Raise(new CommandPlayerPlayEvent() { Handled = false });
        }
        /// <summary>
        /// Pause the player
        /// </summary>
        public void OnPause() {
            // Pause greys itself out at once instead of waiting for the player's next state event.
            selectableController.Interactable = false;
            Events.Raise(new CommandPlayerStopEvent() { Handled = false });
        }
        /// <summary>
        /// slow down the player
        /// </summary>
        public void OnSlower() {
            Events.Raise(new CommandPlayerPlaybackSpeedEvent() { Handled = false, IncreaseSpeed = false });
        }
        /// <summary>
        /// speed up the player
        /// </summary>
        public void OnFaster() {
            Events.Raise(new CommandPlayerPlaybackSpeedEvent() { Handled = false, IncreaseSpeed = true });
        }
        /// <summary>
        /// Step through the player
        /// </summary>
        public void OnStep() {
            Events.Raise(new CommandPlayerStepEvent() { Handled = false });
        }
        /// <summary>
        /// Quit the player
        /// </summary>
        public void OnQuit() {
            // Force stops every player coroutine before unloading, so no command plays after the
            // menu goes back.
            Events.Raise(new CommandPlayerStopEvent() { Handled = false, Force = true });
            Events.Raise(new CommandPlayerUnloadEvent() { Handled = false });
            Events.Raise(new MenuBackEvent());
        }

        /// <summary>
        /// Handle CommandPlayerStateEvent
        /// </summary>
        /// <param name="e"></param>
        void OnCommandPlayerState(CommandPlayerStateEvent e) {
            if (e.Handled) {
                Log.Verbose(string.Format("CommandPlayerButtonController.OnCommandPlayerState(e: {0}) name: {1}", e, name), gameObject);
                ToggleSelectable(e);
            }
        }

        /// <summary>
        /// toggle this controller's selectable property
        /// based on the specified state
        /// </summary>
        /// <param name="e"></param>
        void ToggleSelectable(CommandPlayerStateEvent e) {
            bool selectable;
            // cast to get timeScale
            CommandPlayer player = null;
            // The sender is not always a player; this controller raises state events with itself
            // as sender, so the speed limits are checked only when a player sent it.
            if (e.Sender != null && typeof(CommandPlayer).IsAssignableFrom(e.Sender.GetType())) {
                player = (CommandPlayer)e.Sender;
            }
            float minTimeStop = player != null ? player.timeStops.First() : 0f;
            float maxTimeStop = player != null ? player.timeStops.Last() : 0f;
            switch (kind) {
                case CommandPlayerButtonKind.Slower:
                    selectable = selectableIf.Contains(e.State);
                    if (player != null) {
                        // Slower stays enabled only while timeScale is above the lowest stop,
                        // matching where OnCommandPlayerPlaybackSpeed can still step down.
                        selectable = selectable && (player.timeScale > minTimeStop);
                    }
                    break;
                case CommandPlayerButtonKind.Faster:
                    selectable = selectableIf.Contains(e.State);
                    if (player != null) {
                        // Faster is disabled at the highest stop, 7 with the default list, because
                        // no step up is left.
                        selectable = selectable && (player.timeScale < maxTimeStop);
                    }
                    break;
                default:
                    selectable = selectableIf.Contains(e.State);
                    break;
            }
            Log.Verbose(string.Format("CommandPlayerButtonController.IsSelectable(state: {0}) selectable {1}, name: {2}", e.State, selectable, name), gameObject);
            selectableController.Interactable = selectable;
            // Once any handled state has arrived, Start no longer asks for the state.
            configured = true;
        }
    }
}
