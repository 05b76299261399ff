/*
 * Unlocks once the first five campaign-kind levels of C1 are all marked LevelComplete in
 * CampaignProgress. OnEnable collects the ids of those levels after the base setup. Each level-up
 * then checks the stored progress for the event's campaign against that list.
 */
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Levels;

namespace BRIREVAN.Achievements.Braletix
{
    public class UnderstandingAchievement : LevelUpAchievement
    {
        private List<string> levelList;

        #region Event Handlers
        protected override void OnEnable()
        {
            Log.Debug($"Braletix.BraletixMasterAchievement.OnEnable()");

            base.OnEnable();

            // The list is rebuilt from scratch on each enable, so ids do not pile up. The loop
            // below needs at least five campaign-kind levels, or the list indexer throws.
            levelList = new List<string>();

            // Assumes C1, but could pull from campaign data.
            var levels = CampaignFactory.CampaignMetadata("C1").Levels.Where(l => l.Kind == LevelKind.Campaign).ToList();

            for (int i = 0; i < 5; ++i)
            {
                levelList.Add(levels[i].Id);
            }
        }

        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.UnderstandingAchievement.OnBoardLevelUp(e: {e})");

            var campaignId = e.Campaign.Id;
            var allComplete = true;

            // Stops at the first level that lacks the flag. If levels one to four are complete and
            // the fifth is not, allComplete ends up false.
            foreach (var levelId in levelList)
            {
                if (!CampaignProgress.Instance.HasFlag(campaignId, levelId, CampaignProgressFlags.LevelComplete))
                {
                    allComplete = false;
                    break;
                }
            }

            if (allComplete)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
