/*
 * Counts sacrifices: each TokenSacrificeEvent that arrives while CanAdd allows adds one to the
 * handler's stat, which the attribute declares as an Int.
 */
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Products;

namespace BRIREVAN.Stats.Braletix {
  /// <summary>
  /// Sacrifices to the void
  /// </summary>
  [StatHandler(Id = "Sacrifices", Title = "Sacrifices to the void", Kind = StatKind.Int, ProductCode = ProductCode.Braletix)]
  public class SacrificesStat : StatHandler {
    #region MonoBehaviour functions

    public override void SubscribeEvents() {
      Log.Debug(string.Format("SacrificesStat.SubscribeEvents()"));
      Events.AddListener<TokenSacrificeEvent>(OnTokenSacrifice);
    }

    /// <summary>
    /// Must remove the same method that SubscribeEvents added; renaming one without the other
    /// leaves the listener attached.
    /// </summary>
    public override void UnsubscribeEvents() {
      Log.Debug(string.Format("SacrificesStat.UnsubscribeEvents()"));
      Events.RemoveListener<TokenSacrificeEvent>(OnTokenSacrifice);
    }

    #endregion

    #region Events

    private void OnTokenSacrifice(TokenSacrificeEvent e) {
      Log.Debug(string.Format("SacrificesStat.OnTokenSacrifice({0}", e));
      // Events raised outside the checked mode are ignored and never counted afterwards.
      if (!CanAdd()) { return; }

      Stat.Add(1);
    }

    #endregion
  }
}
