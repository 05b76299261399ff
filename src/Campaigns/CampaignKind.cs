namespace BRIREVAN.Campaigns
{
    /// <summary>
    /// How a campaign is played: alone, by several players on one device, over the local network
    /// or over the internet. Read from the "kind" of the campaign metadata by name.
    /// </summary>
    public enum CampaignKind
    {
        Solitaire = 1,
        LocalPlay,
        LANPlay,
        InternetPlay
    }
}
