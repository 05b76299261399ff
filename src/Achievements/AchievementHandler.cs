/*
 * Base class for the state of a single achievement. It pairs a serialized description, which
 * supplies the id, title and hidden flag, with a local completion flag and a progress percentage.
 * Marking it completed disables the component, and clearing completion enables it again, so a
 * finished handler stays disabled until Reset. The event subscription hooks only log here, and
 * subclasses override them.
 */
using System;
using BRIREVAN.Events;
using BRIREVAN.SocialPlatforms;
using UnityEngine;

namespace BRIREVAN.Achievements
{
  public abstract class AchievementHandler : BRIREVAN.Events.EventHandler, IResetable
  {
    /// <summary>
    /// Must be assigned, because Id, Title and Hidden read from it without a null check.
    /// </summary>
    public AchievementDescriptionSerializer description;

    private bool completed;
    private double percentCompleted;

    public AchievementManager Achievements
    {
      get
      {
        return AchievementManager.Instance;
      }
    }

    public string Id
    {
      get
      {
                return description.id;
      }
    }

    public string Title
    {
      get
      {
        return description.title;
      }
    }

    public bool Completed
    {
            get { return GetCompleted(); }
      set { SetCompleted(value); }
    }

    public bool Hidden
    {
      get { return GetHidden(); }
    }

    public double PercentCompleted
    {
            get { return GetPercentCompleted(); }
      set { SetPercentCompleted(value); }
        }

        protected override void OnEnable()
        {
      Log.Verbose (String.Format ("AchievementHandler.OnEnable()"));
      base.OnEnable();
        }

        #region Interface Implementations
        public override void SubscribeEvents()
    {
      Log.Verbose (String.Format ("AchievementHandler.SubscribeEvents()"));
    }

    public override void UnsubscribeEvents ()
    {
      Log.Verbose (String.Format ("AchievementHandler.UnsubscribeEvents()"));
        }

    #endregion

    #region Interface implementations
    /// <summary>
    /// Progress is cleared before Completed, and setting Completed to false re-enables the
    /// component.
    /// </summary>
    public virtual void Reset () 
    {
      Log.Debug(string.Format("AchievementHandler.Reset() this={0}", this));
      PercentCompleted = 0;
      Completed = false;
    }
    #endregion

    #region Properties
    private bool GetCompleted ()
    {
      return completed;
    }

    private void SetCompleted (bool value)
    {
      completed = value;

      enabled = !value;     // disable ourselves when we are complete
    }

    private bool GetHidden ()
    {
      // Any recorded progress reveals the achievement: a value of 0.5 makes Hidden false even when
      // the description says hidden.
      if (Completed || percentCompleted > 0)
      {
        return false;
      }
      else
      {
      return description.hidden;
      }
    }

    private double GetPercentCompleted ()
    {
      return percentCompleted;
    }

    private void SetPercentCompleted (double value)
    {
      percentCompleted = value;
    }
    #endregion

        #region Common Overrides
        public override string ToString()
        {
        return string.Format("Id: {0}, Title: {1}, Completed: {2}, Hidden {3}, enabled {4}", Id, Title, Completed, Hidden, enabled);
    }
    #endregion
    }
}
