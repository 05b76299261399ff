/*
 * Unlocks at level-up when the campaign player finishes ahead of the last listed player after
 * having trailed it at some earlier scoring event.
 */
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class SurpriseAchievement : LevelUpAchievement
    {
        #region Events
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.SurpriseAchievement.OnBoardLevelUp(e: {e})");

            var player = (Player)e.Campaign.Player;
            var ai = (Player)e.Campaign.Players.Last();
            // Both parts are needed. 200 against 150 unlocks only if an earlier score event had
            // set TrailedBraletix.
            if (player.Score > ai.Score && player.PlayerStats.HasFlag(PlayerStats.TrailedBraletix))
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
