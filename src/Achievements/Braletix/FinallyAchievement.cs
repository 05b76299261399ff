/*
 * Unlocks at level-up when the last listed player's score equals or beats the campaign player's. A
 * tie counts, so 300 each unlocks. Both are cast to Player before the comparison.
 */
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class FinallyAchievement : LevelUpAchievement
    {
        #region Events
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.FinallyAchievement.OnBoardLevelUp(e: {e})");

            var player = (Player)e.Campaign.Player;
            var ai = (Player)e.Campaign.Players.Last();
            if (ai.Score >= player.Score)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
