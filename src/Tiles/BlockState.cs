namespace BRIREVAN.Tiles
{
    /// <summary>
    /// New after Awake, Ready from Start on, Moving while animating; a Frozen block is not moved.
    /// </summary>
    public enum BlockState
    {
        New = 0,
        Ready,
        Moving,
        Frozen,
    }
}
