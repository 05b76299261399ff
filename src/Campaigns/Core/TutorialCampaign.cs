/*
 * Core campaign with id C1, whose path is Core/Campaigns/ plus its Id and whose rules are move
 * validation and matching-region highlighting.
 */
namespace BRIREVAN.Campaigns.Core {
    public class TutorialCampaign : BaseCampaign {
        public TutorialCampaign() {
        }

        protected override string GetId() => "C1";

        protected override ICampaign Build() {
            Log.Debug($"Core.TutorialCampaign.Build()");
            Path = "Core/Campaigns/" + Id;
            Rules = GameRules.None
                | GameRules.MoveValidation
                | GameRules.HighlightMatchingRegion;
            return base.Build();
        }
    } // class
} // namespace
