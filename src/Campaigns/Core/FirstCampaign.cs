/*
 * Core campaign with id C2, whose path is Core/Campaigns/ plus its Id and whose rules add
 * swap-in-match-area-only to move validation and matching-region highlighting.
 */
namespace BRIREVAN.Campaigns.Core {
    public class FirstCampaign : BaseCampaign {
        public FirstCampaign() {
        }

        protected override string GetId() => "C2";

        protected override ICampaign Build() {
            Log.Debug($"CoreFirstCampaign.Build()");
            Path = "Core/Campaigns/" + Id;
            Rules = GameRules.None
                | GameRules.MoveValidation
                | GameRules.SwapInMatchAreaOnly
                | GameRules.HighlightMatchingRegion;
            return base.Build();
        }
    } // class
} // namespace
