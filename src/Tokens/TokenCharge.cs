namespace BRIREVAN.Tokens
{
    /// <summary>
    /// A token's charge. Saved by name (TokenSerializer). None is the unset default.
    /// </summary>
    public enum TokenCharge
    {
        None = 0,
        Positive,
        Negative,
    }
}
