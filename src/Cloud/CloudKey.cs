namespace BRIREVAN
{
    /// <summary>
    /// The keys of the data kept in the cloud; the name is the store key, so a newer value for a
    /// key replaces the older one. A new CloudEvent has None until the sender sets its key.
    /// </summary>
    public enum CloudKey
    {
        None,
        Game,
        CampaignProgress,
        CampaignPoetry
    }
}
