/*
 * Counts token grabs: each TokenGrabEvent adds one to the handler's own stat, an Int by its
 * attribute, but only when CanAdd allows it.
 */
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Products;

namespace BRIREVAN.Stats.Braletix {
  /// <summary>
  /// Grabs by Braletix
  /// </summary>
  [StatHandler(Id = "Grabs", Title = "Grabs by Braletix", Kind = StatKind.Int, ProductCode = ProductCode.Braletix)]
  public class GrabsStat : StatHandler {
    #region MonoBehaviour functions

    public override void SubscribeEvents() {
      Log.Debug(string.Format("GrabsStat.SubscribeEvents()"));
      Events.AddListener<TokenGrabEvent>(OnTokenGrab);
    }

    public override void UnsubscribeEvents() {
      Log.Debug(string.Format("GrabsStat.UnsubscribeEvents()"));
      Events.RemoveListener<TokenGrabEvent>(OnTokenGrab);
    }

    #endregion

    #region Events

    private void OnTokenGrab(TokenGrabEvent e) {
      Log.Debug(string.Format("GrabsStat.OnTokenGrab({0}", e));
      // Grabs that arrive while the mode check fails are dropped, not counted later. Stat.Add(1)
      // throws unless the stat's Kind is Int.
      if (!CanAdd()) { return; }

      Stat.Add(1);
    }

    #endregion
  }
}
