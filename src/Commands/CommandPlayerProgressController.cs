/*
 * Shows replay progress as index/count text. It learns which CommandPlayer to read from the Sender
 * of the first handled state event, and requests one in Start if none has come yet. The text
 * resets to 0 on Ready or Unloaded and advances on every handled single-command event. Both
 * numbers leave out the first IndexOffset commands.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Animations;
using BRIREVAN.Events;

namespace BRIREVAN.Commands
{
    public class CommandPlayerProgressController : EventHandler
    {
        public Text text;
        /// <summary>
        /// Captured once from a state event and then kept. Later state events are read against this
        /// same player whoever sent them.
        /// </summary>
        private CommandPlayer commandPlayer;

        protected override void OnEnable()
        {
            Log.Verbose(string.Format("CommandPlayerProgressController.OnEnable()"));
            base.OnEnable();
            text.text = string.Empty;
        }

        protected void Start()
        {
            Log.Verbose(string.Format("CommandPlayerProgressController.Start()"));
            // An unhandled state event is a request; the handled reply is where the player
            // reference is picked up.
            if (commandPlayer == null)
            {
                Log.Debug(string.Format("CommandPlayerProgressController.Start() not configured yet, requesting CommandPlayerState"));
                Events.Raise(new CommandPlayerStateEvent(this)
                {
                    Handled = false,
                });
            }
        }

        public override void SubscribeEvents()
        {
            Log.Verbose(string.Format("CommandPlayerProgressController.SubscribeEvents()"));
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.AddListener<CommandPlayerPlaySingleEvent>(OnCommandPlayerPlaySingle);
        }

        public override void UnsubscribeEvents()
        {
            Log.Verbose(string.Format("CommandPlayerProgressController.UnsubscribeEvents()"));
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
            Events.RemoveListener<CommandPlayerPlaySingleEvent>(OnCommandPlayerPlaySingle);
        }

        private void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            if (e.Handled)
            {
                Log.Verbose(string.Format("CommandPlayerProgressController.OnCommandPlayerState(e: {0})", e), gameObject);

                // IsAssignableFrom also accepts subclasses of CommandPlayer.
                if (commandPlayer == null && e.Sender != null && typeof(CommandPlayer).IsAssignableFrom(e.Sender.GetType()))
                {
                    commandPlayer = (CommandPlayer)e.Sender;
                }

                if (commandPlayer != null)
                {
                    switch (e.State)
                    {
                        case CommandPlayerState.Ready:
                        case CommandPlayerState.Unloaded:
                            // For example, with Count 12 and IndexOffset 2 this shows 0/10.
                            DoUpdateProgress(0, commandPlayer.Count - commandPlayer.IndexOffset);
                            break;
                    }
                }
            }
        }

        private void OnCommandPlayerPlaySingle(CommandPlayerPlaySingleEvent e)
        {
            if (e.Handled)
            {
                Log.Verbose(string.Format("CommandPlayerProgressController.OnCommandPlayerPlaySingle(e: {0})", e), gameObject);

                if (commandPlayer != null)
                {
                    // Same example: Index 2 shows 1/10, and Index 11 shows 10/10.
                    int index = (commandPlayer.Index - commandPlayer.IndexOffset) + 1;
                    int count = commandPlayer.Count - commandPlayer.IndexOffset;

                    DoUpdateProgress(index, count);
                }
            }
        }

        /// <summary>
        /// A missing text component is logged rather than thrown.
        /// </summary>
        private void DoUpdateProgress(int index, int count)
        {
            Log.Verbose(string.Format("CommandPlayerProgressController.DoUpdateProgress(index: {0}, count: {1})", index, count), gameObject);

            if (text != null)
            {
                text.text = string.Format("{0}/{1}", index, count);
            }
            else
            {
                Log.Error(string.Format("CommandPlayerProgressController.DoUpdateProgress() text is not assigned"), gameObject);
            }
        }
    }
}
