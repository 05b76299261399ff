/*
 * Defines the Braletix campaign with id C1, whose path is Braletix/Campaigns/ plus its Id and
 * whose rules are move validation and matching-region highlighting.
 */
namespace BRIREVAN.Campaigns.Braletix {
    public class MainCampaign : BaseCampaign {
        public MainCampaign() {
        }

        protected override string GetId() => "C1";

        protected override ICampaign Build() {
            Log.Debug($"Braletix.MainCampaign.Build()");
            Path = "Braletix/Campaigns/" + Id;
            Rules = GameRules.None
                | GameRules.HighlightMatchingRegion
                | GameRules.MoveValidation;
            return base.Build();
        }
    } // class
} // namespace
