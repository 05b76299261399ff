/*
 * Keeps keyboard and controller focus on a fitting playback button as the command player changes
 * state, and turns F8 and F9 into step and play requests. Each handled state event stores both the
 * previous and the current player state and then reruns ConfigureInputMode. The chosen button can
 * therefore depend on the transition, not just on the current state.
 */
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.UI;

namespace BRIREVAN.Commands
{
    public class CommandPlayerInputHandler : UIContainer
    {
        /// <summary>
        /// Focus targets for ConfigureInputMode; buttonReload is never selected by this class.
        /// </summary>
        public GameObject buttonPlay;
        public GameObject buttonPause;
        public GameObject buttonStep;
        public GameObject buttonReload;

        private CommandPlayerState PreviousState { get; set; }
        private CommandPlayerState State { get; set; }

        public override void SubscribeEvents()
        {
            Log.Verbose(string.Format("CommandPlayerInputHandler.SubscribeEvents()"));

            base.SubscribeEvents();
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Verbose(string.Format("CommandPlayerInputHandler.UnsubscribeEvents()"));

            base.UnsubscribeEvents();
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        /// <summary>
        /// Only handled events carry the player's state; unhandled ones are requests and are
        /// skipped.
        /// </summary>
        private void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            if (e.Handled)
            {
                Log.Verbose(string.Format("CommandPlayerInputHandler.OnCommandPlayerState(e: {0})", e), gameObject);
                PreviousState = State;
                State = e.State;
                ConfigureInputMode();
            }
        }

        /// <summary>
        /// The base class decides the input mode. Buttons are selected only for keyboard or
        /// controller, and for any other mode focus is left alone.
        /// </summary>
        protected override InputMode ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Debug(string.Format("CommandPlayerInputHandler.ConfigureInputMode(inputMode: {0}, State {1}, PreviousState {2})", mode, State, PreviousState));

            mode = base.ConfigureInputMode(mode);

            if (mode == InputMode.Keyboard || mode == InputMode.Controller)
            {
                switch (State)
                {
                    case CommandPlayerState.Stepping:
                        // Focus is already on the step button, leave it where it is.
                        break;

                    case CommandPlayerState.Ready:
                        SetSelected(buttonPlay);
                        break;

                    // Paused reached from Stepping keeps focus on step so it can be pressed again;
                    // paused from any other state puts focus on play.
                    case CommandPlayerState.Paused:
                        if (PreviousState == CommandPlayerState.Stepping)
                        {
                            SetSelected(buttonStep);
                        }
                        else
                        {
                            SetSelected(buttonPlay);
                        }
                        break;

                    case CommandPlayerState.Playing:
                        // Only on entering Playing. Repeated Playing reports leave focus wherever
                        // the user moved it.
                        if (PreviousState != CommandPlayerState.Playing)
                        {
                            SetSelected(buttonPause);
                        }
                        break;

                    default:
                        // Any other state falls back to the first enabled selectable under this
                        // object, if there is one.
                        GameObject go = FindFirstEnabledSelectable(gameObject);
                        if (go != null)
                        {
                            Log.Debug(string.Format("CommandPlayerInputHandler.ConfigureInputMode() calling SetSelected({0})", go), go);
                            SetSelected(go);
                        }
                        break;
                }
            }

            return mode;
        }

        public void Update()
        {
            HandleInput();
        }

        protected virtual void HandleInput()
        {
            // GetKeyDown is true only on the frame the key is pressed, so holding F8 raises one
            // step event.
            if (Input.GetKeyDown(KeyCode.F8))
            {
                // F8 is checked before F9 and the two are joined by else, so if both keys go down
                // in the same frame only the step is raised.
                Events.Raise(new CommandPlayerStepEvent()
                {
                    Handled = false,
                });
            }
            else if (Input.GetKeyDown(KeyCode.F9))
            {
                Events.Raise(new CommandPlayerPlayEvent()
                {
                    Handled = false,
                });
            }
        }
    }
}
