using BRIREVAN.Commands; // CommandEvent

namespace BRIREVAN.Tips
{
    /// <summary>
    /// Event for resetting tips / tutorial 
    /// </summary>
    public class TipResetCommandEvent : CommandEvent
    {
        /// <summary>
        /// Carries no data; raising the event is the whole signal.
        /// </summary>
        public TipResetCommandEvent() : base() {}
    }
}
