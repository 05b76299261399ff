using System;

namespace BRIREVAN.Boards
{
    /// <summary>
    /// Options for a board check, combined bitwise.
    /// </summary>
    [Flags]
    public enum BoardFlags
    {
        None = 0,
        ForceGameOver = 1 << 0,
    }
}
