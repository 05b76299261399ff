namespace BRIREVAN
{
    /// <summary>
    /// A token's shape or suit. Saved by name (TokenSerializer), and the basic shapes name their
    /// sprites ("TokensCircle"). None is the unset default.
    /// </summary>
    public enum TokenFlavor
    {
        None = 0,
        Circle,
        Square,
        Triangle,
        PiCherry,
        PiLemon,
        PiBlueberry,
        OmegaWhite,
        OmegaBlack,
        BoobyCircle,
        BoobyTriangle,
        Club,
        Diamond,
        Heart,
        Spade,
    }
}
