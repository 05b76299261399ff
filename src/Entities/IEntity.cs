namespace BRIREVAN.Entities
{
    /// <summary>
    /// An entity in the world; carried by EntityDiedEvent.
    /// </summary>
    public interface IEntity
    {
    }
}
