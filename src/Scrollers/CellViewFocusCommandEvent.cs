/*
 * A command asking the scroller cell whose dataIndex equals DataIndex to take selection focus.
 */
using BRIREVAN.Commands;

namespace BRIREVAN.Scrollers
{
    public class CellViewFocusCommandEvent : CommandEvent
    {
        public int DataIndex { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()}, DataIndex {DataIndex}";
        }
    }
}
