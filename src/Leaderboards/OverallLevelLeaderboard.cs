using UnityEngine;
using UnityEngine.SocialPlatforms;

using BRIREVAN.Achievements;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Levels;

namespace BRIREVAN.Leaderboards
{
    /// <summary>
    /// Associates a particular level in a Campaign with its corresponding leaderboard
    /// </summary>
    public class OverallLevelLeaderboard : LeaderboardHandler
    {
        /// <summary>
        /// Reports to a single board for every level, with no campaign or level check.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("OverallLevelLeaderboard.SubscribeEvents()"));
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("OverallLevelLeaderboard.UnsubscribeEvents()"));
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("OverallLevelLeaderboard.OnBoardLevelUp(e: {0})", e));
                // As of Steam Leaderboards API change, we use a single leaderboard and store scores as a ratio total score against total design score on a board
            Achievements.ReportScore(e.Campaign.Player.Score, description.id);
        }
    }
}
