/*
 * Unlocks an achievement when the show-score application setting is turned off, listening for
 * ApplicationSettingShowScoreEvent in addition to the base subscriptions.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class WhosCountingAchievement : AchievementHandler
    {
        public WhosCountingAchievement() { }
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Zen.WhosCountingAchievement.SubscribeEvents()"));

            base.SubscribeEvents();
            Events.AddListener<ApplicationSettingShowScoreEvent>(OnApplicationSettingShowScore);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Zen.WhosCountingAchievement.UnsubscribeEvents()"));

            base.UnsubscribeEvents();
            Events.RemoveListener<ApplicationSettingShowScoreEvent>(OnApplicationSettingShowScore);
        }

        protected virtual void OnApplicationSettingShowScore(ApplicationSettingShowScoreEvent e)
        {
            Log.Debug(string.Format("Zen.WhosCountingAchievement.OnApplicationSettingShowScore(e: {0})", e));

            // Only a false value unlocks; switching the score display back on does nothing here.
            if (e.Value == false)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
    }
}
