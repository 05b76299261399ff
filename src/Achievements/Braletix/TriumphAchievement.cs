/*
 * Unlocks at level-up when the campaign player's score reaches the fixed triumphScore threshold.
 */
using BRIREVAN.Events;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class TriumphAchievement : LevelUpAchievement
    {
        // This is weird but it's really more like a level design achievment.
        private int triumphScore = 3140000;

        #region Event Handlers
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.TriumphAchievement.OnBoardLevelUp(e: {e})");

            var player = (Player)e.Campaign.Player;
            // The test is >=, so a score of exactly 3140000 unlocks, and any higher score does
            // too.
            if (player.Score >= triumphScore)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
