namespace BRIREVAN
{
    /// <summary>
    /// Marker for the GameManager properties that belong to the saved game.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class PersistAttribute : System.Attribute
    {
    }
}
