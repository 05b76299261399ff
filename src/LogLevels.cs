namespace BRIREVAN
{
    /// <summary>
    /// The kinds of message Log writes; each level is switched on separately.
    /// </summary>
    [System.Flags]
    public enum LogLevels
    {
        Error = 1,
        Warning = 2,
        Info = 4,
        Verbose = 8,
        Debug = 16
    }
}
