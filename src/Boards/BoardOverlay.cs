/*
 * Shows board overlay messages in a MessageText component: the text is hidden when the overlay is
 * enabled and when OnClose is called, and updated from each BoardOverlayMessageEvent. It also
 * handles GameStateEvent, but none of the listed states does anything.
 */
using UnityEngine;
using BRIREVAN.Events;

namespace BRIREVAN.Boards
{
    public class BoardOverlay : EventHandler
    {
        public UI.MessageText messageText;

        private void Awake()
        {
            Log.Debug(string.Format("BoardOverlay.Awake()"));

            // A missing messageText is only logged here; the component stays enabled.
            if (this.messageText == null)
            {
                Log.Debug(string.Format("BoardOverlay.Awake() messageText is not assigned"));
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("BoardOverlay.OnEnable()"));

            base.OnEnable();

            // Hidden on every enable, so a message from an earlier session does not stay on
            // screen.
            this.messageText.Hide();
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("BoardOverlay.SubscribeEvents() this={0}", this));

            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<BoardOverlayMessageEvent>(OnBoardOverlayMessage);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("BoardOverlay.UnsubscribeEvents() this={0}", this));

            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<BoardOverlayMessageEvent>(OnBoardOverlayMessage);
        }

        public virtual void OnClose()
        {
            Log.Debug(string.Format("BoardOverlay.OnClose()"));

            this.messageText.Hide();
        }

        protected virtual void OnBoardOverlayMessage(BoardOverlayMessageEvent e)
        {
            Log.Debug(string.Format("BoardOverlay.OnBoardOverlayMessage({0})", e));

            // The event's message is passed to MessageText.OnUpdate.
            messageText.OnUpdate(e.Message);
        }

        protected virtual void OnGameState(GameStateEvent e)
        {
            Log.Debug(string.Format("BoardOverlay.OnGameState({0})", e));

            // Ready, LevelUp, NewLevel and GameOver each break without action.
            switch (e.State)
            {
                case GameState.Ready:
                    break;
                case GameState.LevelUp:
                    break;
                case GameState.NewLevel:
                    break;
                case GameState.GameOver:
                    break;
            }
        }
    }
}
