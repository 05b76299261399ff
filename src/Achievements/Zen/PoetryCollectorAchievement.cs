/*
 * Unlocks an achievement once the Zen campaign's poetry singleton holds at least poemsToCollect
 * enabled poems, checked each time a current poem is set.
 */
using System;
using System.Linq;

using BRIREVAN.Events;
using BRIREVAN.Campaigns.Zen;

namespace BRIREVAN.Achievements.Zen
{
    public class PoetryCollectorAchievement : AchievementHandler
    {
        /// <summary>
        /// With the default of 5, the event that leaves 5 or more poems enabled unlocks, and every
        /// later event calls UnlockAchievement again.
        /// </summary>
        public int poemsToCollect = 5;

        public PoetryCollectorAchievement() {}
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Zen.PoetryCollectorAchievement.SubscribeEvents()"));

            base.SubscribeEvents();
            Events.AddListener<CampaignPoetrySetCurrentEvent>(OnCampaignPoetrySetCurrent);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Zen.PoetryCollectorAchievement.UnsubscribeEvents()"));

            base.UnsubscribeEvents();
            Events.RemoveListener<CampaignPoetrySetCurrentEvent>(OnCampaignPoetrySetCurrent);
        }

        protected virtual void OnCampaignPoetrySetCurrent(CampaignPoetrySetCurrentEvent e)
        {
            Log.Debug(string.Format("Zen.PoetryCollectorAchievement.OnCampaignPoetrySetCurrent({0}) CampaignPoetry.Instance.EnabledPoems.Count={1}", e, CampaignPoetry.Instance.EnabledPoems.Count));

            // Uses >= rather than ==, so the achievement is still reached if the count jumps past
            // the threshold or the handler first runs after it was passed.
            if (CampaignPoetry.Instance.EnabledPoems.Count >= poemsToCollect)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
    }
}
