namespace BRIREVAN.Tips {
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
    }
}
