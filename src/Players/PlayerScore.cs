/*
 * Shows one player's score and color badge, finding the player in the campaign by playerId. It
 * refreshes on enable while the game and campaign exist, whenever a game state event reports
 * Ready, and on each board score event for that id. The component hides its own object when the
 * player is missing or its kind is None.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.UI;
using BRIREVAN.Events;
using BRIREVAN.Colors;

namespace BRIREVAN.Players
{
    /// <summary>Display the score from <see cref="IPlayer"/> to a <see cref="Text"/> UI item.</summary>
    public class PlayerScore : EventHandler
    {
        #region properties

        public ScoreText score;
        public Image badge;
        /// <summary>
        /// Must match the Id of a player in Game.Campaign.Players.
        /// </summary>
        public string playerId = "P1";

        #endregion

        #region private API

        private IPlayer player;

        #endregion

        #region Monobehavior impl

        protected override void OnEnable()
        {
            Log.Debug(string.Format("PlayerScore.OnEnable() playerId={0}", playerId));
            base.OnEnable();
            // Without a game or campaign there is no player list to search yet; the Ready game
            // state listener runs the same lookup later.
            if (Game == null || Game.Campaign == null)
            {
                Log.Error(string.Format("PlayerScore.OnEnable() playerId={0} game or campaign is not ready", playerId));
                return;
            }
            OnGameReady();
        }

        #endregion

        #region EventHandler impl

        public override void SubscribeEvents()
        {
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<BoardScoreEvent>(OnBoardScore);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<BoardScoreEvent>(OnBoardScore);
        }

        #endregion

        #region event listeners

        protected virtual void OnGameReady()
        {
            Log.Debug(string.Format("PlayerScore.OnGameReady() playerId={0}", playerId));
            player = Game.Campaign.Players.Find(p => p.Id == playerId);
            if (player == null)
            {
                Log.Debug(string.Format("PlayerScore.OnGameReady() playerId={0} not found, disabling this component",playerId));
                // Deactivating the object also keeps the score text from being set below.
                gameObject.SetActive(false);
            }
            else
            {
                // A found player of kind None still gets its badge color, but the object is
                // hidden, so the score update below is skipped.
                gameObject.SetActive(player.Kind != PlayerKind.None);
                Log.Debug(string.Format("PlayerScore.OnGameReady() setting badge.color={0}, playerId={1}", player.Color, playerId));
                badge.color = player.Color;
            }
            // activeSelf reflects the SetActive calls above, so the score is written only while
            // the object is shown.
            if (gameObject.activeSelf && player != null)
            {
                score.OnUpdate(player.Score);
            }
        }

        protected virtual void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.Ready:
                    OnGameReady();
                    break;
            }
        }

        protected virtual void OnBoardScore(BoardScoreEvent e)
        {
            Log.Debug(string.Format("PlayerScore.OnBoardScore({0})", e));
            // Events for other players are ignored, which lets several of these components, one
            // per player id, listen to the same events.
            if (e.Player.Id == playerId)
            {
                score.OnUpdate(e.Player.Score);
            }
        }

        #endregion
    }
}
