namespace BRIREVAN
{
    /// <summary>
    /// Platforms, as a mask.
    /// </summary>
    [System.Flags]
    public enum PlatformFlags
    {
        None = 0,
        Standalone = 1,
        StandaloneWin = 2
    }
}
