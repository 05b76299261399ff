/*
 * Unlocks an achievement on every level-up where the level number plus one is a multiple of 32.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class TheBeginnerAchievement : LevelUpAchievement
    {
        public TheBeginnerAchievement() {}
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("Zen.TheBeginnerAchievement.OnBoardLevelUp(e: {0})", e));

            // Example: Number 31 gives 32 and unlocks; Number 63 gives 64 and unlocks again.
            int levelNumber = e.Level.Number + 1;
            if (levelNumber % 32 == 0)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
    }
}
