/*
 * Puz campaign with id C2 in scene Bots1, whose Build sets the path to Puz/Campaigns/ plus its Id
 * and clears all rules.
 */
namespace BRIREVAN.Campaigns.Puz {
    public class BotsCampaign : BaseCampaign {
        public BotsCampaign() {
            Scene = "Bots1";
        }

        protected override string GetId() => "C2";

        protected override ICampaign Build() {
            Log.Debug($"Puz.FirstCampaign.Build()");
            Path = "Puz/Campaigns/" + Id;
            Rules = GameRules.None;
            return base.Build();
        }
    } // class
} // namespace
