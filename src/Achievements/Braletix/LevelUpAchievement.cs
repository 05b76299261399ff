/*
 * Base for achievements judged at level-up. It adds a BoardLevelUpEvent listener on top of the
 * base subscriptions, removes it again on unsubscribe, and sends each event to the subclass's
 * OnBoardLevelUp.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Braletix
{
    public abstract class LevelUpAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"Braletix.LevelUpAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"Braletix.LevelUpAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Each subclass puts its unlock test here. The test runs once per level-up event while the
        /// handler is subscribed.
        /// </summary>
        protected abstract void OnBoardLevelUp(BoardLevelUpEvent e);

        #endregion
    }
}
