namespace BRIREVAN
{
    /// <summary>
    /// What a token is. Saved by name (TokenSerializer), so the names are the data format.
    /// None is the unset default.
    /// </summary>
    public enum TokenKind
    {
        None = 0,
        Particle,
        Proto,
        Void,
        Stone,
        Flare,
        Card,
        Booby,
    }
}
