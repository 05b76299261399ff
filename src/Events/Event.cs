namespace BRIREVAN.Events
{
    /// <summary>
    /// Base of every message sent through the EventManager. A plain class without state, so
    /// recorded commands and network messages serialize as their own properties only.
    /// </summary>
    public abstract class Event
    {
        public Event()
        {
        }

        /// <summary>
        /// The event's type name; subclasses append their properties to it.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
