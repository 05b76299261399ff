using UnityEngine;
using UnityEngine.UI;

using BRIREVAN.Events;
using BRIREVAN.Scrollers;

namespace BRIREVAN.Stats {
  /// <summary>
  /// ScrollerRects cell view
  /// </summary>
  public class StatCellView : CellViewBase {
    /// <summary>
    /// Text title
    /// </summary>
    public Text textTitle;
    /// <summary>
    /// Text value
    /// </summary>
    public Text textValue;

    #region System.Objects

    /// <summary>
    /// Reset
    /// </summary>
    public override void Reset() {
      Log.Debug(string.Format("StatCellView.Reset()"));
      // Clears both texts so a reused cell shows nothing stale.
      textTitle.text = string.Empty;
      textValue.text = string.Empty;
    }

    /// <summary>
    /// AssignData
    /// </summary>
    /// <param name="stat"></param>
    public void AssignData(Stat stat) {
      Log.Debug(string.Format("StatCellView.AssignData(stat: {0})", stat));
      textTitle.text = stat.Title;
      // Value is already text, formatted by the stat's kind.
      textValue.text = stat.Value;
    }

    #endregion
  }
}
