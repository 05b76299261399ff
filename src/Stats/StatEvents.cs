using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Stats {
  /// <summary>
  /// Stat event
  /// </summary>
  public class StatEvent : BRIREVAN.Events.Event {
    /// <summary>
    /// Stat
    /// </summary>
    public Stat Stat {
      get;
      set;
    }

    public override string ToString() {
      // Carries the stat whose value changed; raised from Stat on every assignment.
      return string.Format("{0}, Stat {1}", base.ToString(), Stat);
    }
  }

  /// <summary>
  /// Registers a stat
  /// </summary>
  public class StatRegisterEvent : BRIREVAN.Events.Event {
    /// <summary>
    /// Stat
    /// </summary>
    public Stat Stat {
      get;
      set;
    }

    public override string ToString() {
      // Asks listeners to register a stat that has no handler class of its own.
      return string.Format("{0}, Stat {1}", base.ToString(), Stat);
    }
  }
}
