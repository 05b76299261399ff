/*
 * Command event holding a SkipTutorialCommand; ToString appends it after the base event text.
 */
using BRIREVAN.Commands; // CommandEvent

namespace BRIREVAN.Tips
{
    public class SkipTutorialCommandEvent : BRIREVAN.Commands.CommandEvent
    {
        public SkipTutorialCommand Command;

        public override string ToString()
        {
            return string.Format("{0}, Command, {1}", base.ToString(), Command);
        }
    }
}
