/*
 * Carries no data; listeners react to this event type alone.
 */
using BRIREVAN.Commands; // CommandEvent

namespace BRIREVAN.Tips {

    public class AnimateTipButtonCommandEvent : BRIREVAN.Commands.CommandEvent {
        public AnimateTipButtonCommandEvent() : base() {
        }
    }
}
