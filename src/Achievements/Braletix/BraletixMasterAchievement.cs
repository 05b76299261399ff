using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    /// <summary>
    /// Unlocks when every campaign level checked is perfect, counting the level just finished.
    /// </summary>
    public class BraletixMasterAchievement : LevelUpAchievement
    {
        private List<LevelMetadata> levels;

        #region Event Handlers
        protected override void OnEnable()
        {
            Log.Debug($"Braletix.BraletixMasterAchievement.OnEnable()");

            base.OnEnable();

            // Assumes C1, but could pull from campaign data.
            levels = CampaignFactory.CampaignMetadata("C1").Levels.Where(l => l.Kind == LevelKind.Campaign).ToList();
        }

        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.BraletixMasterAchievement.OnBoardLevelUp(e: {e})");

            var campaignId = e.Campaign.Id;
            var currentLevel = e.Campaign.Level.Id;

            var allComplete = true;

            // For some reason this is being triggered when playing a custom level. It'll throw an
            // exception if we iterate over all campaigns so we're hardcoding to just the first 20 levels.
            for( int i = 0; i < 20; ++i )
            {
                var l = levels[i];
                if (!CampaignProgress.Instance.HasFlag(campaignId, l.Id, CampaignProgressFlags.PerfectLevel))
                {
                    // Any other level lacking the perfect flag ends the check at once.
                    if (l.Id != currentLevel)
                    {
                        allComplete = false;
                        break;
                    }

                    // Last level. Get to the truth of whether it's perfect or not.
                    var player = (Player)e.Campaign.Player;
                    // Same perfect test as PerfectLevelAchievement, since the stored flag for the
                    // current level may not be set yet.
                    if (player.PlayerStats.HasFlag(PlayerStats.Grab) || player.PlayerStats.HasFlag(PlayerStats.Sacrifice) || player.Score < e.Campaign.Level.DesignScore)
                    {
                        allComplete = false;
                        break;
                    }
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
