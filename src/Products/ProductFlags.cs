namespace BRIREVAN
{
    /// <summary>
    /// Features a product turns on.
    /// </summary>
    [System.Flags]
    public enum ProductFlags
    {
        Achievements = 1,
        Analytics = 2,
        UnityAds = 4
    }
}
