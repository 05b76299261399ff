/*
 * Shows or hides a container to follow the command player: visible when the player is loaded or
 * ready, hidden when it is disabled or unloaded, or the reverse when visibleWithCommandPlayer is
 * off. The container is hidden on every enable and changes only on handled state events. The
 * component asks for those by raising an unhandled state event: Start asks before any reply has
 * arrived, and OnEnable asks on later enables.
 */
using UnityEngine;
using BRIREVAN.Animations;
using BRIREVAN.Events;

namespace BRIREVAN.Commands
{
    public class CommandPlayerVisibility : EventHandler
    {
        public GameObject container;

        /// <summary>
        /// When false, the container is active exactly while the player is hidden; for example, it
        /// is shown while Disabled and hidden while Ready.
        /// </summary>
        public bool visibleWithCommandPlayer = true;

        /// <summary>
        /// Set by the first handled state event and never cleared, so at most one of Start and
        /// OnEnable raises the request for a given enable.
        /// </summary>
        private bool initialized = false;
        protected bool commandPlayerVisible = false;
        public bool CommandPlayerVisible
        {
            get
            {
                return GetCommandPlayerVisible();
            }
            set
            {
                SetCommandPlayerVisible(value);
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("CommandPlayerVisibility.OnEnable()"), gameObject);
            base.OnEnable();

            // Disable initially, it will be enabled once a state event is received
            CommandPlayerVisible = false;

            // Start does not run again on re-enable, so ask for the state here
            if (initialized)
            {
                Events.Raise(new CommandPlayerStateEvent(this)
                {
                    Handled = false,
                });
            }
        }

        public void Start()
        {
            Log.Debug(string.Format("CommandPlayerVisibility.Start()"), gameObject);
            if (!initialized)
            {
                Events.Raise(new CommandPlayerStateEvent(this)
                {
                    Handled = false,
                });
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("CommandPlayerVisibility.SubscribeEvents()"));
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("CommandPlayerVisibility.UnsubscribeEvents()"));
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        private void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            if (e.Handled)
            {
                Log.Debug(string.Format("CommandPlayerVisibility.OnCommandPlayerState(e: {0})", e), gameObject);

                initialized = true;

                // States not listed here, such as Playing, leave visibility as it was.
                switch (e.State)
                {
                    case CommandPlayerState.Disabled:
                    case CommandPlayerState.Unloaded:
                        CommandPlayerVisible = false;
                        break;
                    case CommandPlayerState.Loaded:
                    case CommandPlayerState.Ready:
                        Log.Debug(string.Format("CommandPlayerVisibility.OnCommandPlayerState(e: {0}) setting command player visible", e), gameObject);
                        CommandPlayerVisible = true;
                        break;
                }
            }
        }

        private void ToggleVisible(bool on)
        {
        }

        protected virtual bool GetCommandPlayerVisible()
        {
            return commandPlayerVisible;
        }

        protected virtual void SetCommandPlayerVisible(bool value)
        {
            // Returning before the assignment means CommandPlayerVisible keeps its old value when
            // no container is assigned.
            if (container == null)
            {
                Log.Debug(string.Format("CommandPlayerVisibility.ToggleVisible() no container is assigned"), gameObject);
                return;
            }

            commandPlayerVisible = value;

            bool on = false;
            if (visibleWithCommandPlayer)
            {
                on = commandPlayerVisible;
            }
            else
            {
                on = !commandPlayerVisible;
            }

            // SetActive is called only when the active flag actually changes.
            if (container.activeSelf != on)
            {
                Log.Debug(string.Format("CommandPlayerVisibility.SetCommandPlayerVisible(value: {0}) container.activeSelf <> on", value, on), container.gameObject);
                container.SetActive(on);
            }
        }
    }
}
