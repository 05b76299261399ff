/*
 * Base for Poker campaigns, with Count 4 and scene RoomPoker. Its Build sets the path to
 * Poker/Campaigns/ plus the Id and the rules to move validation and manual selection, and
 * subclasses rely on that.
 */
namespace BRIREVAN.Campaigns.Poker {
    public abstract class BaseCampaign : Campaign {
        public BaseCampaign() {
            Count = 4;
            Scene = "RoomPoker";
        }

        protected override ICampaign Build() {
            Log.Debug($"Poker.BaseCampaign.Build()");
            Path = "Poker/Campaigns/" + Id;
            Rules = GameRules.None
                | GameRules.MoveValidation
                | GameRules.ManualSelection;
            return base.Build();
        }
    } // class
} // namespace
