namespace BRIREVAN
{
    /// <summary>
    /// Normal play, or the playback of a recording.
    /// </summary>
    public enum ApplicationMode
    {
        Normal,
        Playback
    }
}
