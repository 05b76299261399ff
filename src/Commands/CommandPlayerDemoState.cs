namespace BRIREVAN.Commands
{
    /// <summary>
    /// The attract mode: Disabled until the start screen opens, Waiting for the idle time, Loading
    /// the local leaderboard runs, then Playing one of their recordings.
    /// </summary>
    public enum CommandPlayerDemoState
    {
        Disabled,
        Waiting,
        Loading,
        Playing
    }
}
