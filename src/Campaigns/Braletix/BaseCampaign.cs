namespace BRIREVAN.Campaigns.Braletix {
    public abstract class BaseCampaign : Campaign {
        public BaseCampaign() {
            // Braletix campaigns start with Count 1 and the BoardBraletix scene.
            Count = 1;
            Scene = "BoardBraletix";
        }
    } // class
} // namespace
