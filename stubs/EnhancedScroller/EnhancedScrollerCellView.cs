// Stand-in for EnhancedScroller's EnhancedScrollerCellView (EnhancedUI asset-store plug-in, not served by any registry): a cell the scroller shows for one data row.
using System;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        /// <summary>Cells with the same identifier are recycled for one another.</summary>
        public string cellIdentifier;

        [NonSerialized]
        public int cellIndex;

        [NonSerialized]
        public int dataIndex;

        [NonSerialized]
        public bool active;
    }
}
