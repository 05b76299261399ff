/*
 * Reports the campaign player's current score to the leaderboard named by description.id each time
 * a BoardGameOverEvent is raised, and listens for no other event.
 */
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Achievements;

namespace BRIREVAN.Leaderboards
{
    public class GameLeaderboard : LeaderboardHandler
    {
        #region subscriptions

        public override void SubscribeEvents()
        {
            Events.AddListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        /// <summary>
        /// Occurs on the BoardGameOverEvent event
        /// </summary>
        protected virtual void OnBoardGameOver(BoardGameOverEvent e)
        {
            Log.Debug($"BestGameLeaderboard.OnBoardGameOver(e: {e})");

            // The score is read from Game.Campaign when the event arrives, not from the event
            // itself.
            Achievements.ReportScore(Game.Campaign.Player.Score, description.id);
        }

        #endregion
    }
}
