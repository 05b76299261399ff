using UnityEngine;
using UnityEngine.SocialPlatforms;

using BRIREVAN.Achievements;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Levels;

namespace BRIREVAN.Leaderboards
{
    /// <summary>
    /// Associates a particular level in a board campaign with its corresponding leaderboard
    /// </summary>
    public class LevelLeaderboard : LeaderboardHandler
    {
        // The campaign level number to which this leaderboard/achievement is dedicated
        public int levelNumber = 1;
        // The Id of the campaign the levelNumber is associated to
        public string campaignId = "C1";

        /// <summary>
        /// Reports the player's score to this handler's board only when the finished level matches
        /// both campaignId and levelNumber.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("LevelLeaderboard.SubscribeEvents(), levelNumber={0}", levelNumber));
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("LevelLeaderboard.UnsubscribeEvents(), levelNumber={0}", levelNumber));
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("LevelLeaderboard.OnBoardLevelUp(e: {0})", e));
            if ((e.Campaign.Id == campaignId) && (levelNumber == e.Level.Number))
            {
                Log.Debug(string.Format("LevelLeaderboard.OnBoardScore({0}) levelNumber={1}", e, levelNumber));
                // Uses the campaign's running Player score, not a score for this level alone.
                Achievements.ReportScore(e.Campaign.Player.Score, description.id);
            }
        }
    }
}
