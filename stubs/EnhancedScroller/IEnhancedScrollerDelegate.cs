// Stand-in for EnhancedScroller's IEnhancedScrollerDelegate (EnhancedUI asset-store plug-in, not served by any registry): the data source of a scroller.
namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);
}
