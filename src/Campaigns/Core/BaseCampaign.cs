/*
 * Base for Core campaigns; it sets Count to 2.
 */
namespace BRIREVAN.Campaigns.Core {
    public abstract class BaseCampaign : Campaign {
        public BaseCampaign() {
            Count = 2;
        }
    } // class
} // namespace
