/*
 * Base for Puz campaigns; it sets Count to 2.
 */
namespace BRIREVAN.Campaigns.Puz {
    public abstract class BaseCampaign : Campaign {
        public BaseCampaign() {
            Count = 2;
        }
    } // class
} // namespace
