/*
 * Unlocks on every level-up event with no condition, reusing the Braletix LevelUpAchievement base
 * for its subscription.
 */
using BRIREVAN.Achievements.Braletix;
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class FirstStepAchievement : LevelUpAchievement
    {
        #region Event Handlers
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Zen.FirstStepAchievement.OnBoardLevelUp(e: {e})");

            Achievements.UnlockAchievement(description.id);
        }
        #endregion
    }
}
