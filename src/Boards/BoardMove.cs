namespace BRIREVAN.Boards
{
    /// <summary>
    /// Kind of move between two coordinates; None means the move is not valid.
    /// </summary>
    public enum BoardMove
    {
        None = 0,
        Swap,
        Add,
    }
}
