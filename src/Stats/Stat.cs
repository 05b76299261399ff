using System;

using Newtonsoft.Json;

using BRIREVAN.Events;

namespace BRIREVAN.Stats {
  /// <summary>
  /// Represents a stat
  /// </summary>
  [Serializable]
  public class Stat : IResetable {
    /// <summary>
    /// Id
    /// </summary>
    [JsonIgnore]
    public string Id {
      get;
      set;
    }

    /// <summary>
    /// Kind
    /// </summary>
    [JsonIgnore]
    public StatKind Kind {
      get;
      set;
    }

    /// <summary>
    /// Title
    /// </summary>
    [JsonIgnore]
    public string Title {
      get;
      set;
    }

    /// <summary>
    /// StatHandlerType
    /// </summary>
    [JsonIgnore]
    public System.Type StatHandlerType {
      get;
      set;
    }

    /// <summary>
    /// Int value
    /// </summary>
    [JsonProperty]
    protected int intValue;

    /// <summary>
    /// Float value
    /// </summary>
    [JsonProperty]
    protected float floatValue;

    /// <summary>
    /// Value (current value) which looks up what sort of item to return
    /// JSON ignore property
    /// </summary>
    [JsonIgnore]
    public string Value {
      get {
        // Any kind other than Int shows the float value.
        return Kind == StatKind.Int ? intValue.ToString() : floatValue.ToString();
      }
    }

    #region IResetable

    /// <summary>
    /// Reset
    /// </summary>
    public virtual void Reset() {
      Log.Debug(string.Format("Stat.Reset() this={0}", this));

      intValue = 0;
      floatValue = 0f;
    }

    #endregion

    #region Stat implementation

    /// <summary>
    /// Adds the value onto this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void Add(int value) {
      // Int adds go through AssignStat, so they throw on a Float stat and raise a StatEvent on
      // success.
      AssignStat(intValue + value);
    }

    /// <summary>
    /// Adds the value onto this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void Add(float value) {
      AssignStat(floatValue + value);
    }

    /// <summary>
    /// Assigns the value if it is greater than the current one
    /// </summary>
    /// <param name="value"></param>
    public virtual void AssignStatIfMax(int value) {
      // Only a strictly greater value is stored, so an equal value raises no event.
      if (value > intValue) {
        AssignStat(value);
      }
    }

    /// <summary>
    /// Assigns the value if it is greater than the current one
    /// </summary>
    /// <param name="value"></param>
    public virtual void AssignStatIfMax(float value) {
      if (value > floatValue) {
        AssignStat(value);
      }
    }

    /// <summary>
    /// Assigns the value to this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void AssignStat(int value) {
      // The kind check keeps the int and float values from being mixed on one stat.
      if (Kind == StatKind.Int) {
        intValue = value;
        // Raise Stat event
        EventManager.Instance.Raise(new StatEvent{Stat = this});
      }
      else {
        throw new ArgumentException("Stat.AssignStat(int value) called with non-matching stat.kind");
      }
    }

    /// <summary>
    /// Assigns the value to this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void AssignStat(float value) {
      if (Kind == StatKind.Float) {
        floatValue = value;
        // Raise Stat event
        EventManager.Instance.Raise(new StatEvent { Stat = this });
      }
      else {
        throw new ArgumentException("Stat.AssignStat(float value) called with non-matching stat.kind");
      }
    }

    /// <summary>
    /// Retrieves the value of this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void RetrieveStat(out int value) {
      if (Kind == StatKind.Int) {
        // Reading with the wrong kind throws rather than returning the unused field.
        value = intValue;
      }
      else {
        throw new ArgumentException("Stat.RetrieveStat(out int value) called with non-matching stat.kind");
      }
    }

    /// <summary>
    /// Retrieves the value of this stat
    /// </summary>
    /// <param name="value"></param>
    public virtual void RetrieveStat(out float value) {
      if (Kind == StatKind.Float) {
        value = floatValue;
      }
      else {
        throw new ArgumentException("Stat.RetrieveStat(out float value) called with non-matching stat.kind");
      }
    }

    #endregion

    #region System.Objects

    /// <summary>
    /// To string
    /// </summary>
    public override string ToString() {
      return string.Format("{0} Id {1}, Title {2}, intValue {3}, floatValue {4}", base.ToString(),  Id, Title, intValue, floatValue);
    }

    #endregion
  }
}
