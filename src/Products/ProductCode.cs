namespace BRIREVAN
{
    /// <summary>
    /// The products built from this code. A mask, so a field can name several products.
    /// </summary>
    [System.Flags]
    public enum ProductCode
    {
        None = 0,
        Braletix = 1,
        Zen = 2,
        Core = 4,
        Booby = 8,
        Poker = 16,
        Puz = 32
    }
}
