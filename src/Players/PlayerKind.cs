namespace BRIREVAN.Players
{
    /// <summary>
    /// Who controls a player: a person on this device, a person on another device, the computer,
    /// or a non-playing character. None and NPC players take no turns. Saved by name.
    /// </summary>
    public enum PlayerKind
    {
        None,
        Local,
        Remote,
        AI,
        NPC
    }
}
