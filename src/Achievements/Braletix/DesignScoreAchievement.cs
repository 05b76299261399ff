/*
 * Unlocks at level-up when the first listed player reaches the level's DesignScore and strictly
 * outscores the last listed player. With a design score of 500, 500 against 480 unlocks, but 500
 * against 500 does not.
 */
using System.Linq;
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Braletix
{
    public class DesignScoreAchievement : LevelUpAchievement
    {
        #region Event Handlers
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.DesignScoreAchievement.OnBoardLevelUp(e: {e})");

            var player = e.Campaign.Players.First();
            var ai = e.Campaign.Players.Last();
            if (player.Score >= e.Campaign.Level.DesignScore && player.Score > ai.Score)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
