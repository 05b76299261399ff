/*
 * Base for stat handlers: subclasses pair SubscribeEvents with UnsubscribeEvents, update Stat from
 * event callbacks, and carry a StatHandlerAttribute that StatHandlerFactory reads to describe
 * their stat.
 */
using System;
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Products;

namespace BRIREVAN.Stats {
  /// <summary>
  /// Base handler that updates a stat
  /// </summary>
  public abstract class StatHandler : BRIREVAN.Events.EventHandler {
    /// <summary>
    /// Stat
    /// </summary>
    public Stat Stat {
      get;
      set;
    }

    /// <summary>
    /// Returns whatever ValidateMode reports for ApplicationMode.Normal with this handler. The
    /// handlers call it before each change to a stat.
    /// </summary>
    public bool CanAdd() {
      return ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this);
    }

    #region System.Objects

    public override string ToString() {
      return string.Format("{0} Stat: {1}", base.ToString(), Stat);
    }

    #endregion
  }

  /// <summary>
  /// HandlerAttribute
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class StatHandlerAttribute : Attribute {
    /// <summary>
    /// StatHandlerFactory compares this with Product.ProductCode; ProductCode.None keeps a handler
    /// for every product.
    /// </summary>
    public ProductCode ProductCode {
      get; set;
    }

    public string Id {
      get;
      set;
    }

    public StatKind Kind {
      get;
      set;
    }

    public string Title {
      get;
      set;
    }
  }
}
