using LitJson;

namespace BRIREVAN.Campaigns.Zen {
    using BRIREVAN.Events;

    /// <summary>
    /// Campaign poetry set current event
    /// </summary>
    public class CampaignPoetrySetCurrentEvent: Event {

        /// <summary>
        /// Constructor
        /// </summary>
        public CampaignPoetrySetCurrentEvent() : base() { }

        /// <summary>
        /// Value
        /// </summary>
        public Poem Poem { get; set; }

        public override string ToString() {
            return $"{base.ToString()}, Poem {this.Poem}";
        }
    }
}
