/*
 * A cloud message that carries progress flags under CloudKey.CampaignProgress; the Braletix Save
 * queues one, and CampaignProgress.OnSync merges received ones into local progress.
 */
using FullSerializer;
using BRIREVAN.Cloud;
using System.Collections.Generic;

namespace BRIREVAN.Campaigns {
    public class CampaignProgressSyncEvent : CloudEvent
    {
        public CampaignProgressSyncEvent() {
            CloudKey = CloudKey.CampaignProgress;
        }

        public CampaignProgressSyncEvent(CampaignProgress campaignProgress) {
            CloudKey = CloudKey.CampaignProgress;
            // This is the same dictionary object, not a copy, so later changes to the progress are
            // visible through this event.
            Progress = campaignProgress.Progress;
        }

        #region Properties

        [fsProperty]
        public SortedDictionary<string, CampaignProgressFlags> Progress { get; set; }

        [fsProperty]
        public SortedDictionary<string, int> Scores { get; set; }

        #endregion Properties

        public override string ToString() {
            // Counts are printed only when both maps are set; the progress constructor leaves
            // Scores null, so that event prints only the base text.
            if (Progress != null && Scores != null) {
                return $"{base.ToString()}, Progress.Count {Progress.Count}, Scores.Count {Scores.Count}";
            }
            return base.ToString();
        }
    }
}
