namespace BRIREVAN.Boards
{
    /// <summary>
    /// Each stack index has two segments; Fill walks the A segments and finds the B segment of the
    /// same index.
    /// </summary>
    public enum BoardStackSegment
    {
        A = 0,
        B,
    }
}
