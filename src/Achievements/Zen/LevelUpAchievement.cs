/*
 * Abstract base for Zen achievements that react to the board's level-up event. It adds the
 * BoardLevelUpEvent listener on top of the base subscriptions and removes it again, so subclasses
 * only implement OnBoardLevelUp.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
	abstract public class LevelUpAchievement : AchievementHandler
    {
		protected abstract void OnBoardLevelUp(BoardLevelUpEvent e);

        protected LevelUpAchievement() {}
		public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Zen.LevelUpAchievement.SubscribeEvents()"));

			base.SubscribeEvents();
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Zen.LevelUpAchievement.UnsubscribeEvents()"));

			base.UnsubscribeEvents();
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }
	}
}
