namespace BRIREVAN
{
    /// <summary>
    /// Debug features switched on in ApplicationManager.
    /// </summary>
    [System.Flags]
    public enum DebugFlags
    {
        Stats = 1,
        LogToFile = 2
    }
}
