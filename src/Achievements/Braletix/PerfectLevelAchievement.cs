/*
 * Unlocks at level-up when the campaign player's stats show neither Grab nor Sacrifice and the
 * score reaches the level's DesignScore.
 */
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class PerfectLevelAchievement : LevelUpAchievement
    {
        #region Events
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.PerfectLevelAchievement.OnBoardLevelUp(e: {e})");

            var player = (Player)e.Campaign.Player;
            // All three conditions must hold. A score of 600 against a design score of 500 still
            // fails if a single grab set Grab.
            if (!player.PlayerStats.HasFlag(PlayerStats.Grab) &&
                !player.PlayerStats.HasFlag(PlayerStats.Sacrifice) &&
                player.Score >= e.Campaign.Level.DesignScore)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
