// Stand-in for EnhancedScroller (EnhancedUI asset-store plug-in, not served by any registry; the project's copy has _ScrollRect_OnValueChanged public): shows every cell of its delegate, recycling cell views by identifier.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Nothing is drawn, so there is no viewport to virtualize against: ReloadData builds a cell
    /// view for every cell, and the visible range is all cells. Jumps are immediate and nothing
    /// scrolls by itself, so the scroller is never scrolling or tweening.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeInCubic,
        }

        private readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public int NumberOfCells
        {
            get { return Delegate != null ? Delegate.GetNumberOfCells(this) : 0; }
        }

        public int StartCellViewIndex
        {
            get { return 0; }
        }

        public int EndCellViewIndex
        {
            get { return _activeCellViews.Count - 1; }
        }

        public int StartDataIndex
        {
            get { return _activeCellViews.Count > 0 ? _activeCellViews[0].dataIndex : 0; }
        }

        public int EndDataIndex
        {
            get { return _activeCellViews.Count > 0 ? _activeCellViews[_activeCellViews.Count - 1].dataIndex : -1; }
        }

        public bool IsScrolling
        {
            get { return false; }
        }

        public bool IsTweening
        {
            get { return false; }
        }

        /// <summary>Recycles the shown cell views, then asks the delegate for a view of every cell.</summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            foreach (var cellView in _activeCellViews.ToArray())
                RecycleCellView(cellView);
            _activeCellViews.Clear();
            if (Delegate == null)
                return;
            var count = Delegate.GetNumberOfCells(this);
            for (var i = 0; i < count; i++)
            {
                var cellView = Delegate.GetCellView(this, i, i);
                if (cellView == null)
                    continue;
                cellView.cellIndex = i;
                cellView.dataIndex = i;
                cellView.active = true;
                _activeCellViews.Add(cellView);
                cellViewVisibilityChanged?.Invoke(cellView);
            }
        }

        /// <summary>A recycled view with the prefab's cellIdentifier, else a new copy of the prefab, under the scroller.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cellView = _recycledCellViews.Find(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cellView != null)
            {
                _recycledCellViews.Remove(cellView);
                cellView.gameObject.SetActive(true);
                return cellView;
            }
            var go = Instantiate(cellPrefab.gameObject);
            go.transform.SetParent(transform, false);
            go.SetActive(true);
            return go.GetComponent<EnhancedScrollerCellView>();
        }

        /// <summary>Every cell is shown already, so there is nothing to jump to.</summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true, TweenType tweenType = TweenType.immediate, float tweenTime = 0f) { }

        /// <summary>Nothing moves by itself, so there is nothing to snap.</summary>
        public void Snap() { }

        /// <summary>Every cell is shown already, so a scroll does not change which views are active.</summary>
        public void _ScrollRect_OnValueChanged(Vector2 val) { }

        private void RecycleCellView(EnhancedScrollerCellView cellView)
        {
            if (cellView == null)
                return;
            cellView.active = false;
            cellViewVisibilityChanged?.Invoke(cellView);
            cellView.gameObject.SetActive(false);
            _recycledCellViews.Add(cellView);
        }
    }
}
