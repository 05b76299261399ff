namespace BRIREVAN.Tips {
    /// <summary>
    /// None is zero, the unset default; the values from Tip on step by 100.
    /// </summary>
    public enum TipKind {
        /// <summary>
        /// None is the "no filter" value for TipIO.Load.
        /// </summary>
        None = 0,

        Intro = 1,
        Board = 2,
        Tile = 3,
        Token = 4,
        DropZone = 5,
        Block = 6,

        Tip = 100,
        Quip = 200,
        Event = 300,
        EventRepeat = 400,
        Tutorial = 500
    }
}
