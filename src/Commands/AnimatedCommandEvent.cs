/*
 * A command event that can also carry ping, shake, hide, show and text actions alongside the base
 * command fields.
 */
using BRIREVAN.Actions;
using BRIREVAN.Events;

namespace BRIREVAN.Commands
{
    public class AnimatedCommandEvent : CommandEvent
    {
        public AnimatedCommandEvent()
            : base()
        {
        }

        public Ping Ping { get; set; }
        public ShakePosition Shake { get; set; }
        public Hide Hide { get; set; }
        public Show Show { get; set; }
        public Text Text { get; set; }
    }
}
