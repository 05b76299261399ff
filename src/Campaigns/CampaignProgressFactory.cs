using BRIREVAN.Serializers;

namespace BRIREVAN.Campaigns {
    public static class CampaignProgressFactory {

        public static CampaignProgress Create() {
            // Uses the running product's code to pick the progress type.
            return Create(Products.Product.ProductCode);
        }

        public static CampaignProgress Create(ProductCode code) {
            Log.Debug($"CampaignProgressFactory.Create(code: {code})");
            CampaignProgress result = null;
            // Braletix and the default path load from the same file, but into different types.
            string filename = Settings.FilenameFromKey(SettingsKey.Progress, ".txt");
            switch (code) {
                case ProductCode.Braletix: {
                    // Loading the Braletix type gives its own Save and level-up rules.
                    result = JsonIO.Load<Braletix.CampaignProgress>(filename, true);
                    break;
                }
                case ProductCode.Zen: {
                    // Zen gets no progress object; the caller receives null.
                    break;
                }
                default: {
                    result = JsonIO.Load<CampaignProgress>(filename, true);
                    break;
                }
            }
            return result;
        }
    }
}
