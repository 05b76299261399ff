namespace BRIREVAN.Events
{
    /// <summary>
    /// An object that adds its listeners to the EventManager and removes them again.
    /// </summary>
    public interface IEventHandler
    {
        void SubscribeEvents();
        void UnsubscribeEvents();
    }
}
