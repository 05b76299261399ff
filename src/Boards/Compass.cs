namespace BRIREVAN.Boards
{
    /// <summary>
    /// Direction on the board: North is +y, East is +x. None is the unset default.
    /// </summary>
    public enum Compass
    {
        None = 0,
        North,
        East,
        South,
        West,
    }
}
