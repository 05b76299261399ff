/*
 * Poker campaign with id C1 that uses the shared poker base unchanged apart from its id.
 */
namespace BRIREVAN.Campaigns.Poker {
    public class SolitaireCampaign : BaseCampaign {
        public SolitaireCampaign() {
        }

        protected override string GetId() => "C1";
    } // class
} // BRIREVAN.Campaigns.Poker
