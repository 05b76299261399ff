namespace BRIREVAN.Boards
{
    /// <summary>
    /// The phase of a turn that input drives next. None is the unset default.
    /// </summary>
    public enum BoardPhase
    {
        None = 0,
        Select,
        Move,
        Resolve,
        LevelUp,
    }
}
