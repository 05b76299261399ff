namespace BRIREVAN.Tokens
{
    /// <summary>
    /// Scale pulses: Up grows, Down and None return to the design scale, Punch bounces.
    /// </summary>
    public enum TokenPulseKind
    {
        None = 0,
        Up,
        Down,
        Punch,
    }
}
