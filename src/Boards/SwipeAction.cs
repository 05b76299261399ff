namespace BRIREVAN.Boards
{
    /// <summary>
    /// What the board does on a swipe. None is the unset default.
    /// </summary>
    public enum SwipeAction
    {
        None = 0,
        Select,
        Swap,
        Fill,
        Resolve,
        AdvancePhase,
    }
}
