namespace BRIREVAN.Events.Ads
{
    /// <summary>
    /// Unity Ad show request event.
    /// </summary>
    public class UnityAdShowRequestEvent : Event
    {
        /// <summary>
        /// Carries no data; handlers decide which ad to show.
        /// </summary>
        public UnityAdShowRequestEvent()
        {

        }
    }
}
