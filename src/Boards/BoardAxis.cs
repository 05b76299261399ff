namespace BRIREVAN
{
    /// <summary>
    /// Orientation of a region: a File runs along y (same x), a Rank runs along x (same y).
    /// </summary>
    public enum BoardAxis
    {
        File = 0,
        Rank,
    }
}
