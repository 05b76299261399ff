/*
 * Event that carries an AdShowResult once an ad display ends; the result is set after construction
 * and ToString appends it to the base event text.
 */
using BRIREVAN.Ads;

namespace BRIREVAN.Events.Ads
{
    /// <summary>
    /// Unity Ad show finished event.
    /// </summary>
    public class UnityAdShowFinishedEvent : Event
    {
        public UnityAdShowFinishedEvent()
        {

        }

        public AdShowResult ShowResult { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, ShowResult {1}",
                          base.ToString(),
                          ShowResult);
        }
    }
}
