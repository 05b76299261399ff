/*
 * Unlocks at level-up when the level was finished within efficiencyMoveLimit turns.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Braletix
{
    public class EfficiencyAchievement : LevelUpAchievement
    {
        private int efficiencyMoveLimit = 8;

        #region Event Handlers
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.EfficiencyAchievement.OnBoardLevelUp(e: {e}), turn = {e.Campaign.Level.Turn}");

            // Turn is 1 based, so we've got to drop the initial turn count.
            var turnsConsumed = e.Campaign.Level.Turn - 1;
            // Turn 9 gives 8 turns consumed, which meets the limit of 8 and unlocks. Turn 10 gives
            // 9 and does not.
            if (turnsConsumed <= efficiencyMoveLimit)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
