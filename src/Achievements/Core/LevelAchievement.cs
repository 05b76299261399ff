/*
 * Unlocks once a level-up in the campaign named by campaignId reaches level number
 * finishLevelNumber or higher. The two public fields default to C1 and 5 and are logged on
 * subscribe and unsubscribe.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Core
{
    public class LevelAchievement : AchievementHandler
    {
        public int finishLevelNumber = 5;
        public string campaignId = "C1";

        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"LevelAchievement.SubscribeEvents(), finishLevelNumber={finishLevelNumber}");

            base.SubscribeEvents();
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"LevelAchievement.UnsubscribeEvents(), finishLevelNumber={finishLevelNumber}");

            base.UnsubscribeEvents();
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        /// <summary>
        /// Virtual so a subclass can replace the test. Level-ups from any other campaign are
        /// ignored.
        /// </summary>
        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"LevelAchievement.OnBoardLevelUp(e: {e})");

            if (e.Campaign.Id == campaignId)
            {
                // with this design, that level up would trigger too.
                var levelNumber = e.Level.Number;
                Log.Debug($"LevelAchievement.OnBoardLevelUp({e}), this.finishLevelNumber={finishLevelNumber}");

                // Uses >=, so any later level also unlocks. With the default of 5, levels 5 and 7
                // unlock and level 4 does not.
                if (levelNumber >= finishLevelNumber)
                {
                    Achievements.UnlockAchievement(description.id);
                }
            }
        }
        #endregion
    }

}
