/*
 * Raised by ViewControllerBase's State setter whenever the state changes; it carries the
 * controller and its new state.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Scrollers
{
    public class ViewControllerStateEvent : Event
    {
        public ViewControllerBase ViewController { get; set; }
        public ViewControllerState State { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()}, State {State}";
        }
    }
}
