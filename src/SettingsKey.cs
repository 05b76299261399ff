namespace BRIREVAN
{
    /// <summary>
    /// Keys of the stored settings. A key's name is its file name in the settings folder, and
    /// keys built from it (SettingsKey.StatsOverall + stat id) use the name as a prefix.
    /// </summary>
    public enum SettingsKey
    {
        Achievements,
        Application,
        Cache,
        Game,
        Leaderboards,
        Poetry,
        Progress,
        Recorder,
        Recordings,
        ShareCapture,
        StatsOverall,
        Version,
        Video,
        ViewedTips,
        ViewedTutorialTips,
        Workshop
    }
}
