/*
 * Unlocks an achievement on every level-up where the level number plus one is a multiple of 8.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class NotBadAchievement : LevelUpAchievement
    {
        public NotBadAchievement() {}
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("Zen.NotBadAchievement.OnBoardLevelUp(e: {0})", e));

            // Example: Number 7 gives 8 and unlocks; Number 8 gives 9 and does not.
            int levelNumber = e.Level.Number + 1;
            if (levelNumber % 8 == 0)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
    }
}
