namespace BRIREVAN.Boards
{
    /// <summary>
    /// The plane a dragged token moves in.
    /// </summary>
    public enum MapPlane
    {
        XY = 0,
    }
}
