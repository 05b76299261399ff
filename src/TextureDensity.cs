namespace BRIREVAN
{
    /// <summary>
    /// Texture set to use: chosen from the screen size, or always the high density one.
    /// </summary>
    public enum TextureDensity
    {
        Auto,
        HD
    }
}
