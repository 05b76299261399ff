/*
 * Counts tokens added, by kind. Void tokens feed the handler's own stat. Proto tokens feed two
 * extra stats, pies and omegas, which OnEnable creates and announces.
 */
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Products;

namespace BRIREVAN.Stats.Braletix {
  /// <summary>
  /// Voids created
  /// </summary>
  [StatHandler(Id = "VoidsCreated", Title = "Voids created", Kind = StatKind.Int, ProductCode = ProductCode.Braletix)]
  public class VoidsCreatedStat : StatHandler {

    /// <summary>
    /// Stat
    /// </summary>
    private Stat piesCreatedStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat omegasCreatedStat;

    #region MonoBehaviour functions

    /// <summary>
    /// On Enable
    /// </summary>
    protected override void OnEnable() {
      Log.Debug(string.Format("PiesCreatedStat.OnEnable()"));
      // base.OnEnable runs first. Then both fields are replaced by new Stat objects starting at
      // zero and announced with StatRegisterEvent, so every enable registers fresh instances.
      base.OnEnable();

      piesCreatedStat = new Stat {
        Id = "PiesCreated",
        Title = "Pies created",
        Kind = StatKind.Int,
      };

      omegasCreatedStat = new Stat {
        Id = "OmegasCreated",
        Title = "Noms created",
        Kind = StatKind.Int,
      };

      Events.Raise(new StatRegisterEvent { Stat = piesCreatedStat });
      Events.Raise(new StatRegisterEvent { Stat = omegasCreatedStat });
    }

    public override void SubscribeEvents() {
      Log.Debug(string.Format("VoidsCreatedStat.SubscribeEvents()"));
      Events.AddListener<TokenAddEvent>(OnTokenAdd);
    }

    public override void UnsubscribeEvents() {
      Log.Debug(string.Format("VoidsCreatedStat.UnsubscribeEvents()"));
      Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
    }

    #endregion

    #region Events

    private void OnTokenAdd(TokenAddEvent e) {
      Log.Debug(string.Format("VoidsCreatedStat.OnTokenAdd({0}", e));
      if (!CanAdd()) { return; }

      // Proto flavors other than the three Pi and two Omega ones add nothing, and kinds other than
      // Proto and Void are ignored. For example, a PiLemon Proto raises pies by one and leaves the
      // Void count unchanged.
      switch (e.TokenNew.Kind) {
        case TokenKind.Proto:
          switch (e.TokenNew.Flavor) {
            case TokenFlavor.PiCherry:
            case TokenFlavor.PiLemon:
            case TokenFlavor.PiBlueberry:
              piesCreatedStat.Add(1);
              break;
            case TokenFlavor.OmegaWhite:
            case TokenFlavor.OmegaBlack:
              omegasCreatedStat.Add(1);
              break;
          }
          break;
        case TokenKind.Void:
          Stat.Add(1);
          break;
      }
    }

    #endregion
  }
}
