/*
 * Carries the poem state to and from the cloud under CloudKey.CampaignPoetry. It holds the current
 * poem number and a map from poem number to enabled. The parameterless constructor serves
 * deserialization, and the other constructor takes a snapshot of a CampaignPoetry.
 */
using FullSerializer;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BRIREVAN.Campaigns.Zen {
    using BRIREVAN.Cloud;

    /// <summary>
    /// Campaign poetry sync event
    /// </summary>
    public class CampaignPoetrySyncEvent: CloudEvent {

        /// <summary>
        /// Current poem number
        /// </summary>
        [fsProperty]
        public int CurrentNumber { get; set; }

        /// <summary>
        /// Poetry serialized [Number]=Enabled
        /// </summary>
        [fsProperty]
        public Dictionary<int, bool> Status = new Dictionary<int, bool>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CampaignPoetrySyncEvent() : base() {
            this.CloudKey = CloudKey.CampaignPoetry;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CampaignPoetrySyncEvent(CampaignPoetry poetry) : base() {
            this.CloudKey = CloudKey.CampaignPoetry;

            // Reading Current may first choose and save the first poem when no poem is current
            // yet.
            this.CurrentNumber = poetry.Current.number;

            var poems = poetry.EnabledPoems;
            foreach (Poem poem in poems) {
                Log.Debug($"CampaignPoetrySyncEvent({poetry}) setting poem={poem} sync status to enabled");
                // Only enabled poems are added, all with the value true. For example, enabled
                // poems 1 and 3 with 3 current give CurrentNumber 3 and Status {1: true, 3: true}.
                this.Status[poem.number] = true;
            }
        }

        public override string ToString() {
            return $"{base.ToString()}, CurrentNumber {this.CurrentNumber}, Status.Count {this.Status.Count} (enabled only)";
        }
    }
}
