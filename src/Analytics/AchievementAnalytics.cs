/*
 * Forwards each earned achievement to the analytics manager as an event hit in the Achievement
 * category, using the title, achieved text and points from the earning handler's description.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Analytics
{
    public class AchievementAnalytics : AnalyticsHandler
    {
        public AchievementAnalytics()
        {
        }

        public override void SubscribeEvents()
        {
            Events.AddListener<AchievementEarnedEvent>(OnAchievementEarned);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<AchievementEarnedEvent>(OnAchievementEarned);
        }

        private void OnAchievementEarned(AchievementEarnedEvent e)
        {
            Analytics.SendEventHit(AnalyticsCategory.Achievement, e.AchievementHandler.description.title, e.AchievementHandler.description.achievedDesc, e.AchievementHandler.description.points);
        }
    }
}
