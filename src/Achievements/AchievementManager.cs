/*
 * Central manager for achievements and leaderboards. Start gathers child AchievementHandlers and
 * LeaderboardHandlers into dictionaries keyed by Id and localizes the achievement texts. It then
 * either activates the Steam social platform or registers itself and goes inactive until Activate
 * is called. After authentication, stored achievements are loaded into the handlers.
 * UnlockAchievement, IncrementAchievement and ReportScore update local state, report through the
 * Unity Social API and raise events. On the Local platform, earned achievements are queued and
 * shown one at a time as badges on the tagged main canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Analytics;
using BRIREVAN.Behaviours;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Leaderboards;
using BRIREVAN.Steamworks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

// https://unity3d.com/learn/tutorials/topics/scripting/manager
// https://unity3d.com/learn/tutorials/modules/beginner/live-training-archive/achievements-improved

namespace BRIREVAN.Achievements
{
  public class AchievementManager : BRIREVAN.Events.EventHandler
  {   
    #region Fields
    #region Prefabs
    /// <summary>
    /// Cached singleton, filled by Instance or by Start and cleared in OnDestroy.
    /// </summary>
    private static AchievementManager instance;
    #endregion

    #region public - Unity Configurable members
    [Tooltip("The prefab used to display a completed achievement")]
    public GameObject prefabBadge;
    #endregion

    #region private fields
    /// <summary>
    /// Set only by Activate. ResetAchievements and OnAchievementEarned branch on it.
    /// </summary>
    private SocialPlatform activeSocialPlatform;
    private SocialPlatform supportedSocialPlatform;
    #endregion

    #region public fields
    /// <summary>
    /// Keyed by each handler's Id and filled by CollectEventHandlers. A later handler with a
    /// duplicate Id replaces the earlier one.
    /// </summary>
    public Dictionary<string, AchievementHandler> achievementHandlers = new Dictionary<string, AchievementHandler>();
    public Dictionary<string, LeaderboardHandler> leaderboardHandlers = new Dictionary<string, LeaderboardHandler>();

    // http://answers.unity3d.com/questions/352934/local-prefs-for-unity-games-a-better-playerprefs-s.html
    public Queue<AchievementHandler> achievementDisplayQueue;
    /// <summary>
    /// Holds the running DisplayLocalAchievments coroutine. Null means no display loop is active,
    /// so OnAchievementEarned starts one, and the loop sets the field back to null when the queue
    /// drains.
    /// </summary>
    private IEnumerator displayLocalAchievmentHandler;
    /// <summary>
    /// Set at the end of Start. UnlockAchievement ignores calls made before that, when the
    /// dictionaries may still be empty.
    /// </summary>
    private bool initialized;
    #endregion
    #endregion

    #region Properties
    /// <summary>
    /// True if we are authenticated to an SocialPlatform
    /// </summary>
    public bool Authenticated 
    {
      get
      {
        // Queries the platform currently installed in Social.Active, so the answer changes when
        // Activate replaces that platform.
        return Social.Active.localUser.authenticated;
      }
    }

    /// <summary>
    /// The implementation type of the activated SocialPlatform, e.g. Generic
    /// </summary>
    public SocialPlatform ActiveSocialPlatform
    {
      get 
      {
                return activeSocialPlatform;
      }
    }

    /// <summary>
    /// The implementation type detected based on supported platforms
    /// </summary>
    public SocialPlatform SupportedSocialPlatform
    {
        get
        {
            return supportedSocialPlatform;
        }
    }
    #endregion

    #region Unity Message Handlers
    private void Awake()
    {
      Log.Debug (string.Format ("AchievementsManager.Awake()"));

            // Steamworks is the only platform marked as supported, which lets Activate get past
            // its None check.
            supportedSocialPlatform = SocialPlatform.Steamworks;

      // Creates a child object named StatManager that carries a SteamStatManager component.
      GameObject go = new GameObject ("StatManager")
      {
        transform = { parent = transform }
            };

      go.AddComponent<SteamStatManager> ();
    }

    //
    // http://codereview.stackexchange.com/questions/102751/singleton-gameobject-with-monobehavior/102799#102799
    protected override void OnEnable()
    {
      Log.Debug (String.Format ("AchievementsManager.OnEnable()"));
        base.OnEnable();
    }

    private void Start()
    {
      Log.Debug (string.Format ("AchievementsManager.Start()"));

      // Handlers are collected before Localize because Localize only walks the achievementHandlers
      // dictionary.
      CollectEventHandlers ();
      Localize();

      // With auto-authentication off, the manager stays inactive until something calls Activate,
      // which reactivates the object.
      if (Game.AutoAuthenticate)
      {
        Activate();
      }
      else
      {
        // Registered first, as FindObjectOfType in Instance skips inactive objects.
        instance = this;
        gameObject.SetActive (false);
      }
      // Set in both branches, so unlocks work once Start has run even if the object was
      // deactivated.
      initialized = true;
    }
    #endregion

    #region Public Methods
    #region EventHandler Implementations
      public override void SubscribeEvents()
      {
      Log.Debug (string.Format ("AchievementsManager.UnsubscribeEvents()"));
      Events.AddListener<AchievementEarnedEvent>(OnAchievementEarned);
      Events.AddListener<Localization.LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
            Events.AddListener<ApplicationStatusEvent>(OnStatus);
    }

    public override void UnsubscribeEvents()
    {
      Log.Debug (string.Format ("AchievementsManager.UnsubscribeEvents()"));
        Events.RemoveListener<AchievementEarnedEvent>(OnAchievementEarned);
      Events.RemoveListener<Localization.LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
            Events.RemoveListener<ApplicationStatusEvent>(OnStatus);

    }
    #endregion
    #endregion

    #region Protected Methods
        protected virtual void OnLanguageCodeChangeCommand(Localization.LanguageCodeChangeCommandEvent e)
    {
      // Acts only on events already marked handled, and only while this component is enabled.
      // Otherwise the texts keep their previous language.
      if (e.Handled)
      {
        Log.Verbose($"AchievementManager.OnLanguageCodeChangeCommand(e: {e})");

        if (enabled)
        {
          Localize ();
        }
      }
    }

    private void CollectEventHandlers()
    {
        // GetComponentsInChildren without arguments skips inactive children, so handlers on
        // inactive objects are not registered.
        foreach (LeaderboardHandler leaderboardHandler in GetComponentsInChildren<LeaderboardHandler> ())
      {
        string key = leaderboardHandler.Id;

        leaderboardHandlers [key] = leaderboardHandler;

        Log.Verbose (String.Format ("AchievementsManager.CollectEventHandlers() adding leaderboardHandler=leaderboardHandler.Id={0}", key));
      }

      foreach (AchievementHandler achievementHandler in GetComponentsInChildren<AchievementHandler> ())
      {
        string key = achievementHandler.Id;

        achievementHandlers [key] = achievementHandler;

        Log.Debug (String.Format ("AchievementsManager.CollectEventHandlers() adding achievementHandler=achievementHandler.Id={0}", key));
      }
    }

    public virtual void Localize()
    {
      Log.Debug (string.Format ("AchievementManager.Localize()"));
      foreach (AchievementHandler achievementHandler in achievementHandlers.Values)
        {
        // Each lookup key is the achievement id, a dot and a resource key name. The current text
        // is passed as the second argument, and the returned text overwrites that description
        // field in place.
        achievementHandler.description.title = Localization.LocalizedTextIO.Text($"{achievementHandler.description.id}.{Localization.ResourceKeys.title}", achievementHandler.description.title, true).Text;
        achievementHandler.description.unAchievedDesc = Localization.LocalizedTextIO.Text($"{achievementHandler.description.id}.{Localization.ResourceKeys.unachieved}", achievementHandler.description.unAchievedDesc, true).Text;
        achievementHandler.description.achievedDesc = Localization.LocalizedTextIO.Text($"{achievementHandler.description.id}.{Localization.ResourceKeys.achieved}", achievementHandler.description.achievedDesc, true).Text;
      }
    }
        
    private void LocalizeEventHandlers()
    {
      Log.Debug (string.Format ("AchievementsManager.LocalizeEventHandlers()"));

    }

      private void OnReportAchievementError (string message)
      {
          Log.Error (string.Format ("AchievementsManager.OnReportAchievementError(message: {0})", message));
      }

      private void OnReportAchievementSuccess (string message)
      {
          Log.Debug (string.Format ("AchievementsManager.OnReportAchievementSuccess(message: {0})", message));
      }

      private void OnReportScoreError (string message)
      {
             Log.Error (string.Format ("AchievementsManager.OnReportScoreError(message: {0})", message));
      }

      private void OnReportScoreSuccess (string message) 
      {
           Log.Debug (string.Format ("AchievementsManager.OnReportScoreSuccess(message: {0})", message));
      }

      private void OnResetAchievements (string message)
      {
      // An empty or null message counts as success, and any text is treated as the error.
      if (string.IsNullOrEmpty (message))
      {
        Log.Debug (string.Format ("AchievementsManager.OnResetAchievements(message: {0}) success", message));
      }
      else
      {
        Log.Error (string.Format ("AchievementsManager.OnResetAchievements(message: {0}) failed", message));
      }
      }

      private void OnLoadAchievements (IAchievement[] achievements)
      {
      Log.Debug (string.Format ("AchievementsManager.OnLoadAchievements(...)"));
      
      // The typed foreach casts each IAchievement to Achievement, so an entry of another type
      // throws InvalidCastException.
      foreach (Achievement achievement in achievements)
        {
            string id = achievement.id;

            if (achievementHandlers.ContainsKey(id))
            {
          AchievementHandler achievementHandler = achievementHandlers[id];
          // Progress is copied before Completed. Setting Completed to true disables the handler.
          achievementHandler.PercentCompleted = achievement.percentCompleted;
          achievementHandler.Completed = achievement.completed;

          Log.Debug (string.Format ("AchievementsManager.OnLoadAchievements() achievement.id={0}, achievement.completed={1}, achievement.percentCompleted={2}", id, achievement.completed, achievement.percentCompleted));
            }
            else
            {
                Log.Error(string.Format("AchievementsManager.OnLoadAchievements() unable to find handler for achievement.id={0}", id));
            }
        }
      }

          public void ResetAchievements()
      {
        Log.Debug (string.Format ("AchievementsManager.ResetAchievements()"));

        // Local resets also clear the pending badge queue, so nothing earned before the reset is
        // shown afterwards.
        if (ActiveSocialPlatform == SocialPlatform.Local)
        {
          achievementDisplayQueue.Clear ();

          foreach (AchievementHandler handler in achievementHandlers.Values)
          {
            handler.Reset ();
          }

          // Assumes Social.Active is a LocalSocialPlatform whenever the active platform is Local;
          // the cast throws otherwise.
          SocialPlatforms.LocalSocialPlatform local = (SocialPlatforms.LocalSocialPlatform)Social.Active;
          local.ResetAchievements ();
        }
        else if (ActiveSocialPlatform == SocialPlatform.GameCenter)
        {
          foreach (AchievementHandler handler in achievementHandlers.Values)
          {
            handler.Reset ();
          }

          SocialPlatforms.IOS.AchievementReporter.ResetAchievements();
        }
        else
        {
          Log.Error(string.Format("AchievementsManager.ResetAchievements() called with unsupported ActiveSocialPlatform={0}", ActiveSocialPlatform));
        }
      }

      public void Activate()
      {
        // Activation happens at most once per authenticated session, and a second call while
        // authenticated only logs.
        if (Authenticated == true)
        {
          Log.Warning("AchievementsManager.Activate() ignored, already authenticated");
        }
        else if (SupportedSocialPlatform == SocialPlatform.None)
        {
          Log.Warning("AchievementsManager.Activate() ignored, no supported social platform detected");
        }
        else
        {
        Log.Debug(string.Format("AchievementsManager.Activate() activating SteamSocialPlatform"));
        // Adds the Steam platform as a component on this object and installs it as Unity's active
        // social platform before authenticating.
        Social.Active = gameObject.AddComponent<SocialPlatforms.SteamSocialPlatform>();
        activeSocialPlatform = SocialPlatform.Steamworks;

          if (activeSocialPlatform != SocialPlatform.None)
          {
            // Start may have deactivated the object when auto-authentication is off. It is
            // switched back on before authenticating, which also makes Unity call OnEnable on its
            // enabled components.
            if (!gameObject.activeSelf) 
            {
              gameObject.SetActive (true);
            }

            Social.localUser.Authenticate(OnAuthenticated);
          }
          else
          {
            gameObject.SetActive (false);
          }
        }
      }

      private void OnAuthenticated(bool success)
      {
        if (success)
        {
          Log.Debug("AchievementsManager.Authenticate() success");

          // On success, loading achievements syncs the matching handlers' progress and completion
          // through OnLoadAchievements.
          Social.LoadAchievements(OnLoadAchievements);
        }
        else
        {
          Log.Warning("AchievementsManager.Authenticate() failed");
        }
      }
    #endregion

      public void UnlockAchievement(string id)
      {
      // Checks run in order: Start has finished, ValidateMode passes, the user is authenticated
      // and the id is registered. A failed check logs or returns without changing any state.
      Log.Debug (string.Format ("AchievementsManager.UnlockAchievement({0})", id));

      if (!initialized)
      {
        Log.Debug (string.Format ("AchievementsManager.UnlockAchievement() called with initialized=false, ignoring this unlock."));
        return;
      }

      // Returns when ValidateMode rejects the call for ApplicationMode.Normal.
      if (!ApplicationManager<BRIREVAN.GameManager>.ValidateMode (ApplicationMode.Normal, this))
        return;
      
      if (Authenticated)
        {
            if (achievementHandlers.ContainsKey(id))
            {
          AchievementHandler achievementHandler = achievementHandlers[id];

          // The Completed check makes repeat unlocks do nothing, so AchievementEarnedEvent is
          // raised once per achievement until a Reset.
          if (achievementHandler.Completed == false)
          {
            // The report is asynchronous and its result is ignored. Local state is marked complete
            // right away, whether or not the platform accepts it.
            ReportProgress (id, 100, (bool success) =>
            {
              return;
            });

            achievementHandler.Completed = true;
            achievementHandler.PercentCompleted = 100;

            Events.Raise(new AchievementEarnedEvent() {AchievementHandler = achievementHandler});
          }
            }
            else
            {
                Log.Error(string.Format("AchievementsManager.UnlockAchievement() unable to find handler for achievement.id={0}", id));
            }
        }
        else
        {
          Log.Warning ("AchievementsManager.UnlockAchievement() called with Authenticated=false");
        }
      }

      public void IncrementAchievement(string id, double percent)
      {
      // percent is a delta added to the handler's stored progress, on the same 0 to 100 scale that
      // UnlockAchievement uses.
      Log.Debug (string.Format ("AchievementsManager.IncrementAchievement({0}, {1})", id, percent));
      
      if (!ApplicationManager<BRIREVAN.GameManager>.ValidateMode (ApplicationMode.Normal, this))
        return;

        if (Authenticated)
        {
            if (achievementHandlers.ContainsKey(id))
            {
          AchievementHandler achievementHandler = achievementHandlers[id];

          if (achievementHandler.Completed == false)
          {
            double old = achievementHandler.PercentCompleted;
            // Progress accumulates without a cap: 60 plus 50 reports 110 and stores 110 while
            // marking the achievement completed.
            double updated = old + percent;

            //
            // don't report on achievements that are already 100% complete
            ReportProgress (id, updated, (bool success) =>
            {
              return;
            });

            // Reaching 100 completes the achievement, which disables the handler and makes later
            // increments do nothing through the Completed check above.
            if (updated >= 100)
            {
              achievementHandler.Completed = true;

              Events.Raise(new AchievementEarnedEvent() {AchievementHandler = achievementHandler});
            }

            achievementHandler.PercentCompleted = updated;
          }
            }
            else
            {
                Log.Error(string.Format("AchievementsManager.IncrementAchievement() unable to find handler for achievement.id={0}", id));
            }
        }
        else
        {
          Log.Warning ("AchievementsManager.IncrementAchievement() called with Authenticated=false");
        }
      }

      private void OnAchievementEarned (AchievementEarnedEvent e)
      {
      Log.Debug (string.Format ("AchievementsManager.OnAchievementEarned(e: {0})", e));

     // Only the Local platform shows in-game badges; other platforms get no display here.
     if (ActiveSocialPlatform == SocialPlatform.Local)
        {
        Log.Debug (string.Format ("AchievementsManager.OnAchievementEarned() enqueuing achievementHandler {0}", e.AchievementHandler));
        
        achievementDisplayQueue.Enqueue (e.AchievementHandler);

        // A running display loop picks the new entry up from the queue, so only a null field
        // starts a new coroutine.
        if (displayLocalAchievmentHandler == null)
        {
                displayLocalAchievmentHandler = DisplayLocalAchievments();
                StartCoroutine(displayLocalAchievmentHandler);
            }
        }
      }

      private IEnumerator DisplayLocalAchievments ()
      {
      Log.Debug (string.Format ("AchievementsManager.DisplayLocalAchievments()"));

        // Waits a fixed 5 seconds before the first badge, then raises a single sound event for the
        // whole batch.
        yield return WaitFor.Seconds (5.0f);

        Events.Raise(new AchievementPlaySoundEvent());

      while (achievementDisplayQueue.Count > 0)
      {
        AchievementHandler achievementHandler = achievementDisplayQueue.Dequeue ();

        Log.Debug (string.Format ("AchievementsManager.DisplayLocalAchievments() processing achievementHandler {0}, remaining queue count {1}", achievementHandler, achievementDisplayQueue.Count));
        
        // The canvas is looked up for each badge. Without an object tagged MainCanvas, the loop
        // ends and the remaining entries stay queued.
        GameObject go = GameObject.FindWithTag ("MainCanvas");

        if (go == null)
        {
          Log.Error (string.Format ("AchievementsManager.DisplayLocalAchievments() failed to find MainCanvas"));
          yield break;
        }

        Canvas canvas = go.GetComponent<Canvas> ();

        GameObject prefab = GameObject.Instantiate (prefabBadge);
        // The badge prefab must carry both an AchievementBadge and a RectTransform on its root.
        AchievementBadge badge = prefab.GetComponent<AchievementBadge> ();
        RectTransform rectTransform = prefab.GetComponent<RectTransform> ();

        badge.AchievementHandler = achievementHandler;
        // SetParent keeps the world position. The anchors, position and scale set below then
        // replace that placement in canvas space.
        badge.transform.SetParent (canvas.transform, true);

        AutoDestroy autoDestroy = badge.gameObject.AddComponent<AutoDestroy> ();
        autoDestroy.secondsToWait = 5.0f;

        //
        // https://docs.unity3d.com/ScriptReference/RectTransform-anchoredPosition.html
        float padding = 10;
        float badgeWidth = rectTransform.rect.width;
        float badgeHeight = rectTransform.rect.height;

        // Counts the AchievementBadge components under this manager's own hierarchy and stacks the
        // new badge above that many.
        AchievementBadge[] badges = GetComponentsInChildren<AchievementBadge> ();

        int existingBadgeCount = badges.Length;

        // Anchored to the bottom-right corner. For a 200 by 80 badge with no existing badges the
        // position is (-110, 50), and each counted badge raises it by 80.
        Vector2 position = new Vector2(-1 * ((badgeWidth / 2) + padding), (badgeHeight / 2) + padding + (badgeHeight * existingBadgeCount));

        Log.Debug (string.Format ("AchievementsManager.DisplayLocalAchievments() showing at position={0}", position));

        rectTransform.anchorMin = new Vector2 (1, 0);
        rectTransform.anchorMax = new Vector2 (1, 0);
        rectTransform.anchoredPosition = position;
        rectTransform.localScale = Vector3.one;

        // Waits the same 5 seconds given to AutoDestroy before the next badge.
        yield return WaitFor.Seconds (autoDestroy.secondsToWait);
      }

      // Cleared only when the queue is empty, which lets the next earned achievement start a fresh
      // loop.
      displayLocalAchievmentHandler = null;

            yield break;
        }

      /// <summary>
      /// Wraps Social.ReportProgress, logs the result and forwards it to the optional callback.
      /// When not authenticated, the callback gets false at once and the platform is not called.
      /// </summary>
      private void ReportProgress(string id, double progress, Action<bool> callback)
      {
      Log.Debug (string.Format ("AchievementsManager.ReportProgress({0}, {1}, {2})", id, progress, callback));
      
      if (Authenticated)
        {
          Social.ReportProgress (id, progress, (bool success) =>
          {
            if (success)
            {
            Log.Debug (string.Format ("AchievementsManager.ReportProgress({0}, {1}, {2}) success", id, progress, callback));
          }
          else
          {
            Log.Error (string.Format ("AchievementsManager.ReportProgress({0}, {1}, {2}) failed", id, progress, callback));
          }

            if (callback != null)
            {
                callback(success);
            }
          });
        }
        else
        {
          Log.Warning ("AchievementsManager.ReportProgress() called with Authenticated=false");

            if (callback != null)
            {
                // Called synchronously here, before ReportProgress returns, rather than from the
                // platform's callback.
                callback(false);
            }
        }
      }

      public void ReportScore(long score, string id)
      {
        Log.Debug (string.Format ("AchievementsManager.ReportScore(score: {0}, id: {1})", score, id));

      if (!ApplicationManager<BRIREVAN.GameManager>.ValidateMode (ApplicationMode.Normal, this))
                return;

            if (Authenticated)
        {
            // Score reports require a registered LeaderboardHandler for the id, and the handler is
            // then passed along in the event.
            if (leaderboardHandlers.ContainsKey(id))
            {
          LeaderboardHandler leaderboardHandler = leaderboardHandlers[id];

          // The score report runs asynchronously, while LeaderboardScoreEvent is raised right
          // away, before the platform replies.
          ReportScore (score, id, (bool success) =>
          {
            return;
          });

          Events.Raise(new LeaderboardScoreEvent() {LeaderboardHandler = leaderboardHandler, Score = score});
            }
            else
            {
                Log.Error(string.Format("AchievementsManager.ReportScore() unable to find handler for leaderboard id={0}", id));
            }
        }
        else
        {
          Log.Warning (string.Format ("AchievementsManager.ReportScore(score: {0}, id: {1}) called with Authenticated=false", score, id));
        }
      }

      /// <summary>
      /// Follows the same pattern as ReportProgress, but for Social.ReportScore, with board used as
      /// the leaderboard id.
      /// </summary>
      private void ReportScore(long score, string board, Action<bool> callback)
      {
      Log.Debug (string.Format ("AchievementsManager.ReportScore({0}, {1}, {2}) success", score, board, callback));
      
      if (Authenticated)
        {
          Social.ReportScore(score, board, (bool success) =>
          {
            if (success)
            {
            Log.Debug (string.Format ("AchievementsManager.ReportScore({0}, {1}, {2}) success", score, board, callback));
          }
          else
          {
            Log.Error (string.Format ("AchievementsManager.ReportScore({0}, {1}, {2}) failed", score, board, callback));
          }

            if (callback != null)
            {
                callback(success);
            }
          });
        }
        else
        {
          Log.Warning ("AchievementsManager.ReportProgress() called with Authenticated=false");

            if (callback != null)
            {
                callback(false);
            }
        }
    }

    #region Properties
    public static AchievementManager Instance
      {
          get
          {
              // Searches the scene only while the cache is empty, so a manager registered by Start
              // is returned even when inactive. A miss logs a warning and returns null.
              if (instance == null)
              {
            Log.Debug (string.Format ("AchievementManager.Instance.get looking for object"));

                  instance = (AchievementManager)FindObjectOfType(typeof(AchievementManager));

                  if (instance == null)
                  {
              Log.Warning (string.Format ("AchievementManager.Instance.get object not found, is it attached to the scene?"));
                  }
              }

              return instance;
          }
      }
    #endregion

    #region Common Overrides
    protected virtual void OnDestroy ()
    {
      Log.Debug (string.Format ("AchievementsManager.OnDestroy()"));
      // Clearing the cache makes the next Instance access search the scene again instead of
      // returning a destroyed object.
      instance = null;
    }

        protected virtual void OnStatus(ApplicationStatusEvent e)
    {

            // Builds one multi-line log entry: a header line followed by each handler's ToString.
            var message = new List<string>();
            message.Add($"Achievement Handlers (click for more)");

            foreach (var item in achievementHandlers.Values)
            {
                message.Add($"{item}");
            }

            Debug.Log(string.Join("\n", message.ToArray()));
    }
        #endregion
  }
}
