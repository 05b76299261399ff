/*
 * Poker campaign with id C2 that runs the shared poker build, then adds the shared hole card rule
 * and returns itself.
 */
namespace BRIREVAN.Campaigns.Poker {
    public class LocalPlayCampaign : BaseCampaign {
        public LocalPlayCampaign() {
        }

        protected override string GetId() => "C2";

        protected override ICampaign Build() {
            Log.Debug($"Poker.LANPlayCampaign.Build()");
            base.Build();
            Rules |= GameRules.SharedHoleCard;
            return this;
        }
    } // class
} // namespace
