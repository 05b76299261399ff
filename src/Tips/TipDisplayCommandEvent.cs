/*
 * Animated command event carrying one Tip, a list of tips and an Index; ToString reports only the
 * Tip and Index, not the list.
 */
using System.Collections.Generic; // List
using BRIREVAN.Commands; // CommandEvent

namespace BRIREVAN.Tips
{
    /// <summary>
    /// Event for displaying tips / tutorial 
    /// </summary>
    public class TipDisplayCommandEvent : AnimatedCommandEvent
    {
        public TipDisplayCommandEvent() : base() {}
        public Tip Tip { get; set; }
        public List<Tip> Tips { get; set; }
        public int Index { get; set; }
        public override string ToString()
        {
            return string.Format("{0}, Tip, {1}, Index {2}", base.ToString(), Tip, Index);
        }
    }
}
