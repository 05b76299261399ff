using System.Collections.Generic;

using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Scrollers;

namespace BRIREVAN.Stats {
  /// <summary>
  /// A ui and application event
  /// </summary>
  public class LoadStatsEvent : CommandEvent {
    /// <summary>
    /// Stats
    /// </summary>
    public List<Stat> Stats {
      get; set;
    }

    /// <summary>
    /// MaxEntries
    /// </summary>
    public int MaxEntries {
      get;
      set;
    }

    /// <summary>
    /// Entries
    /// </summary>
    public int Count {
      get {
        // Null Stats counts as zero entries instead of throwing.
        return Stats != null ? Stats.Count : 0;
      }
    }

    #region System.Objects

    public override string ToString() {
      return string.Format("{0},  MaxEntries {1}, Count {2}", base.ToString(), MaxEntries, Count);
    }

    #endregion
  }
}
