namespace BRIREVAN.Tokens
{
    /// <summary>
    /// New after Awake, Ready from Start on; Moving, Dragging and Disappear while animating.
    /// </summary>
    public enum TokenState
    {
        New = 0,
        Ready,
        Moving,
        Dragging,
        Disappear,
    }
}
