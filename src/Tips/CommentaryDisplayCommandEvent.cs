/*
 * Animated command event that carries a commentary string; its ToString appends that string to the
 * base description for logging.
 */
using BRIREVAN.Commands; // CommandEvent

namespace BRIREVAN.Tips
{
    /// <summary>
    /// Event for displaying commentary text
    /// </summary>
    public class CommentaryDisplayCommandEvent : AnimatedCommandEvent
    {
        public CommentaryDisplayCommandEvent() : base() {}
        public string Commentary { get; set; }
        public override string ToString()
        {
            return string.Format("{0}, Commentary {1}", base.ToString(), Commentary);
        }
    }
}
