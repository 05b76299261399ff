/*
 * Base class for scroller cells. Each cell resets itself on Awake and listens for focus commands
 * only while it is enabled. When a command's DataIndex equals the cell's dataIndex, the cell
 * selects the first enabled selectable inside itself. Subscription follows the enabled state, so
 * disabled cells ignore focus commands.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.UI;

namespace BRIREVAN.Scrollers
{
    public abstract class CellViewBase : EnhancedScrollerCellView, IResetable, IEventHandler
    {
        /// <summary>
        /// Scroller calls this function when it recycles a cell view before reusing it
        /// </summary>
        public abstract void Reset();

        protected virtual void Awake()
        {
            Log.Debug($"CellViewBase.Awake()");
            // Calling Reset here means a newly created cell starts in the same state the scroller
            // gives a recycled one.
            Reset();
        }

        public virtual void SubscribeEvents()
        {
            Events.EventManager.Instance.AddListener<CellViewFocusCommandEvent>(OnCellViewFocusCommand);
        }

        public virtual void UnsubscribeEvents()
        {
            Events.EventManager.Instance.RemoveListener<CellViewFocusCommandEvent>(OnCellViewFocusCommand);
        }

        protected virtual void OnEnable()
        {
            SubscribeEvents();
        }

        protected virtual void OnDisable()
        {
            UnsubscribeEvents();
        }

        private void OnCellViewFocusCommand(CellViewFocusCommandEvent e)
        {
            // This handler never sets Handled, so every enabled cell whose dataIndex matches the
            // command responds to it.
            if (!e.Handled)
            {
                Log.Verbose($"CellViewBase.OnCellViewFocusCommand(e: {e})", gameObject);
                if (e.DataIndex == dataIndex)
                {
                    // Nothing is selected if the cell contains no enabled selectable.
                    var go = UIContainer.FindFirstEnabledSelectable(gameObject);
                    if (go != null)
                    {
                        Log.Debug($"CellViewBase.OnCellViewFocusCommand() calling SetSelected({go})", go);
                        UIContainer.SetSelected(go);
                    }
                }
            }
        }

        public override string ToString()
        {
            return $"{base.ToString()}, active {active}, dataIndex {dataIndex}, cellIndex {cellIndex}, cellIdentifier {cellIdentifier}";
        }
    }
}
