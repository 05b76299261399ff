namespace BRIREVAN
{
    /// <summary>
    /// Glyphs written into rich text next to numbers.
    /// </summary>
    public static class Glyphs
    {
        /// <summary>
        /// Marks a level's design score.
        /// </summary>
        public const string BullsEye = "\u25CE";
    }
}
