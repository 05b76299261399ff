/*
 * Offline ISocialPlatform that keeps achievements and leaderboards in the game's Settings store
 * instead of an online service. Authenticate signs in a fixed local player and, on its first call,
 * runs Initialize, which loads achievement descriptions from the AchievementManager handlers, then
 * saved achievements, then leaderboards. Most other calls return empty or failing results until
 * the local user is authenticated. ReportProgress and ReportScore update the in-memory lists and
 * write each change back through Settings at once. It also listens on the event bus for local
 * leaderboard load and playback requests and answers them by raising events marked Handled.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using BRIREVAN.Achievements;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Leaderboards;

namespace BRIREVAN.SocialPlatforms
{
    public class LocalSocialPlatform : BRIREVAN.Events.EventHandler, ISocialPlatform
    {
        /// <summary>
        /// Created lazily by localUser or replaced by Authenticate; stays null until one of them
        /// runs.
        /// </summary>
        protected UnityEngine.SocialPlatforms.Impl.LocalUser user;
        /// <summary>
        /// This class never adds to this list; LoadFriends hands out a copy of it and LoadUsers
        /// searches it.
        /// </summary>
        protected List<UnityEngine.SocialPlatforms.Impl.UserProfile> friends = new List<UnityEngine.SocialPlatforms.Impl.UserProfile>();
        /// <summary>
        /// Profiles known locally; Authenticate adds the local user only when no entry with the
        /// fixed id "1000" exists.
        /// </summary>
        protected List<UnityEngine.SocialPlatforms.Impl.UserProfile> users = new List<UnityEngine.SocialPlatforms.Impl.UserProfile>();

		/// <summary>
		/// Filled by LoadAchievementDescriptions; ReportProgress only creates a new achievement
		/// whose id appears here.
		/// </summary>
		protected List<UnityEngine.SocialPlatforms.Impl.AchievementDescription> achievementDescriptions = new List<UnityEngine.SocialPlatforms.Impl.AchievementDescription>();
		/// <summary>
		/// Restored from Settings and updated by ReportProgress, which adds an entry only when no
		/// entry with that id exists yet.
		/// </summary>
		protected List<UnityEngine.SocialPlatforms.Impl.Achievement> achievements = new List<UnityEngine.SocialPlatforms.Impl.Achievement>();
		/// <summary>
		/// Rebuilt by LoadLeaderboards from the handlers' own description objects, so scores
		/// written here also change those objects.
		/// </summary>
		private List<LeaderboardSerializer> leaderboards = new List<LeaderboardSerializer>();
        /// <summary>
        /// Cap on stored entries per leaderboard; ReportScore trims to this many and deletes
        /// recordings of entries ranked beyond it. It is static, so every instance shares the same
        /// cap.
        /// </summary>
        protected static int maxLeaderboardEntries = 10;

		// Properties
		public bool Initialized { get; set; }
		/// <summary>
		/// Read on every access; if the singleton is null, the loaders' try blocks throw on the
		/// handler collections and only log the error.
		/// </summary>
		protected AchievementManager Achievements { get {return AchievementManager.Instance;} }

        /// <summary>
        /// Never returns null: it creates an unauthenticated LocalUser on first access, so the
        /// authenticated checks below work before Authenticate has run.
        /// </summary>
        public ILocalUser localUser
        {
            get
            {
                if (user == null)
                {
                    user = new UnityEngine.SocialPlatforms.Impl.LocalUser();
                }
                return user;
            }
        }

        /// <summary>
        /// Both handlers ignore events already marked Handled and events for any LeaderboardKind
        /// other than Local.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug(String.Format("LocalSocialPlatform.SubscribeEvents()"));

			Events.AddListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
			Events.AddListener<LeaderboardPlaybackScoreRecordingEvent>(OnLeaderboardPlaybackScoreRecording);
		}
        public override void UnsubscribeEvents()
        {
            Log.Debug(String.Format("LocalSocialPlatform.UnsubscribeEvents()"));

			Events.RemoveListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
			Events.RemoveListener<LeaderboardPlaybackScoreRecordingEvent>(OnLeaderboardPlaybackScoreRecording);
        }

        /// <summary>
        /// Guards Load so it runs only while Initialized is false.
        /// </summary>
        protected virtual void Initialize()
        {
            Log.Debug(String.Format("LocalSocialPlatform.Initialize()"));

			if (Initialized)
			{
				Log.Debug(String.Format("LocalSocialPlatform initialized already, skipping"));
				return;
			}
			Load();
			// Set after Load returns; each loader catches its own exceptions, so a failed load
			// still marks the platform initialized.
			Initialized = true;
        }

		/// <summary>
		/// Answers an unhandled local playback request with two events: a load command for the
		/// score's recording file, then the same request re-raised with Handled true, which this
		/// handler then ignores, so it does not recurse.
		/// </summary>
		protected virtual void OnLeaderboardPlaybackScoreRecording(LeaderboardPlaybackScoreRecordingEvent e)
		{
			if (!e.Handled && e.LeaderboardKind == LeaderboardKind.Local)
			{
				// playback requested (load first)
				Events.Raise(new CommandPlayerLoadEvent { Handled = false, Filename = e.LeaderboardScore.FilenameRecording });
				Events.Raise(new LeaderboardPlaybackScoreRecordingEvent { Handled = true, LeaderboardScore = e.LeaderboardScore });
			}
		}

		/// <summary>
		/// Replies by raising a new LoadLeaderboardScoresEvent with Handled set, which also keeps
		/// this handler from reacting to its own reply. An uninitialized platform or an unknown id
		/// still gets a handled reply, but with no Leaderboard attached.
		/// </summary>
		protected virtual void OnLoadLeaderboardScores(LoadLeaderboardScoresEvent e)
		{
			if (!e.Handled && e.Kind == LeaderboardKind.Local)
			{
				Log.Debug(String.Format("LocalSocialPlatform.OnLoadLeaderboardScores({0})", e));

				if (!Initialized)
				{
					Log.Warning(String.Format("LocalSocialPlatform.OnLoadLeaderboardScores({0}) Initialized false, skipping", e));

					Events.Raise(new LoadLeaderboardScoresEvent(e.Id, e.Kind) { Handled = true });
					return;
				}

                // Ids are matched exactly against the boards built by LoadLeaderboards.
                LeaderboardSerializer leaderboardSerializer = leaderboards.Find(l => l.id == e.Id);

                if (leaderboardSerializer != null)
				{
					LoadLeaderboardScoresEvent le = new LoadLeaderboardScoresEvent(leaderboardSerializer.id, LeaderboardKind.Local);
					le.Handled = true;
					// TotalEntries counts all stored scores; StartRange and EndRange are echoed
					// from the request, but no entries are filtered by them here.
					le.TotalEntries = leaderboardSerializer.scores.Count;
					le.StartRange = e.StartRange;
					le.EndRange = e.EndRange;
					// A fresh serializer is filled, so the reply's list is separate from the
					// stored leaderboard's list.
					le.Leaderboard = new LeaderboardSerializer();
					le.Leaderboard.id = leaderboardSerializer.id;
					le.Leaderboard.title = leaderboardSerializer.title;

					foreach (LeaderboardScore score in leaderboardSerializer.scores)
					{
						// Each score goes into the reply as a new LeaderboardScore built from its
						// serialized text rather than as the stored instance, and HandleUGC is
						// copied onto it separately.
						string serializedScore = score.Serialize(true);
						LeaderboardScore resultScore = new LeaderboardScore(serializedScore);
						// NOTE: SocialPlatform is native and doesn't know about UGC...
						resultScore.HandleUGC = score.HandleUGC;
						le.Leaderboard.scores.Add(resultScore);
					}
					Events.Raise(le);
				}
				else
				{
					Log.Error(String.Format("LocalSocialPlatform.OnLoadLeaderboardScores({0}) unable to find leaderboard", e));
					Events.Raise(new LoadLeaderboardScoresEvent(e.Id, e.Kind) { Handled = true });
				}
			}
		}

		public virtual IAchievement CreateAchievement()
        {
            return new UnityEngine.SocialPlatforms.Impl.Achievement();
        }

        /// <summary>
        /// UI requests go through the global EventManager as menu-open events for the in-game
        /// screens.
        /// </summary>
        public virtual void ShowAchievementsUI()
        {
            EventManager.Instance.Raise(new Events.UI.MenuOpenEvent() { ScreenId = ScreenId.Achievements });
        }

        public virtual void ShowLeaderboardUI()
        {
            EventManager.Instance.Raise(new Events.UI.MenuOpenEvent() { ScreenId = ScreenId.Leaderboards });
        }

        public virtual ILeaderboard CreateLeaderboard()
        {
            return new UnityEngine.SocialPlatforms.Impl.Leaderboard();
        }

        /// <summary>
        /// Only a UnityEngine.SocialPlatforms.Impl.LocalUser is accepted; any other ILocalUser, or
        /// null, makes the as-cast yield null, so the stored user is cleared and the callback gets
        /// false.
        /// </summary>
        public virtual void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.Authenticate()"));

            this.user = user as UnityEngine.SocialPlatforms.Impl.LocalUser;
            if (this.user != null)
            {
                if (!this.user.authenticated)
                {
					// Initialize runs before the user is marked authenticated, so the data lists
					// are loaded before any authenticated call can read them.
					Initialize();

                    // The local player always gets the same identity: id "1000", name "Player",
                    // flagged underage.
                    this.user.SetAuthenticated(true);
                    this.user.SetUnderage(true);
                    this.user.SetUserID("1000");
                    this.user.SetUserName("Player");

                    // Matching on the fixed id keeps a second unauthenticated LocalUser object
                    // passed in later from adding a duplicate profile.
                    UnityEngine.SocialPlatforms.Impl.UserProfile found = users.Find(u => u.id == "1000");
                    if (found == null)
                    {
                        users.Add(this.user);
                    }

                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    // A user that is already authenticated reports success without running
                    // Initialize again.
                    Log.Warning("[LocalPlatform] Already Authenticated");
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        /// <summary>
        /// Returns every stored profile whose id matches, so a profile found in both lists, or an
        /// id requested twice, appears more than once; for example, ids ["1000", "1000"] after
        /// Authenticate give two copies of the local user. userIDs must not be null once the user
        /// is authenticated.
        /// </summary>
        public virtual void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadUsers()"));

            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(new IUserProfile[0]);
                }
                return;
            }

            List<UnityEngine.SocialPlatforms.Impl.UserProfile> profiles = new List<UnityEngine.SocialPlatforms.Impl.UserProfile>();
            for (int i = 0; i < userIDs.Length; i++)
            {
                string userID = userIDs[i];

                foreach (var user in users)
                {
                    if (user.id == userID)
                    {
                        profiles.Add(user);
                    }
                }
                foreach (var friend in friends)
                {
                    if (friend.id == userID)
                    {
                        profiles.Add(friend);
                    }
                }
            }

            if (callback != null)
            {
                callback(profiles.ToArray());
            }
        }
		
        public virtual void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadAchievementDescriptions()"));

            // Unlike the other loaders, an unauthenticated call returns without invoking the
            // callback at all.
            if (!localUser.authenticated)
            {
                return;
            }

            if (callback != null)
            {
                callback(achievementDescriptions.ToArray());
            }
        }

        public virtual void LoadAchievements(Action<IAchievement[]> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadAchievements()"));

            // When signed out the callback gets an empty array rather than null.
            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(new UnityEngine.SocialPlatforms.Impl.Achievement[0]);
                }
                return;
            }

            if (callback != null)
            {
                callback(achievements.ToArray());
            }
        }

        /// <summary>
        /// Progress is a percentage, and 100 or more marks the achievement completed. An existing
        /// achievement changes only when the new value is higher than percentCompleted: with 50
        /// stored, reporting 40 leaves it untouched but still calls back true, while reporting 100
        /// completes it, unhides it, stamps the date and saves it.
        /// </summary>
        public virtual void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.ReportProgress({0}, {1}, {2})", achievementID, progress, callback));

            // This guard returns only when a callback is given; an unauthenticated call with a
            // null callback falls through and still records and saves the progress.
            if (!localUser.authenticated && callback != null)
            {
                callback(false);
                return;
            }

            // Find or add achievement
            var achievement = achievements.Find(a => a.id == achievementID);
            if (achievement != null)
            {
                if (achievement.percentCompleted < progress)
                {
                    if (progress >= 100)
                    {
                        achievement.SetCompleted(true);
                    }
                    achievement.SetHidden(false);
                    achievement.SetLastReportedDate(DateTime.Now);
                    achievement.percentCompleted = progress;    // improvement

                    SaveAchievement(achievement);
                }

                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                // Find achievementDescription and create missing achievement
                var achievementDescription = achievementDescriptions.Find(ad => ad.id == achievementID);
                if (achievementDescription != null)
                {
                    // A new achievement starts visible (hidden false) and is completed only when
                    // progress is 100 or more; it is saved to Settings straight away.
                    achievement = new UnityEngine.SocialPlatforms.Impl.Achievement(achievementID, progress, (progress >= 100d), false, System.DateTime.Now);
                    achievements.Add(achievement);

                    SaveAchievement(achievement);

                    if (callback != null)
                    {
                        // NOTE: Always send achievmeent notification for new achievements
                        callback(true);
                    }
                }
                else
                {
                    // Ids without a loaded description are rejected and nothing is stored.
                    Log.Error(String.Format("LocalSocialPlatform.ReportProgress() unable to find achievementDescription for id={0}", achievementID));
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reports loading only for an authenticated user; otherwise it returns false whatever the
        /// board's state.
        /// </summary>
        public virtual bool GetLoading(ILeaderboard board)
        {
            return localUser.authenticated && board.loading;
        }

        /// <summary>
        /// Inserts the new score, sorts the board descending by Value, renumbers ranks from 1, asks
        /// the recorder to save a replay if the new score made the cap, deletes recording files for
        /// entries past the cap, trims the list and persists it.
        /// </summary>
        public virtual void ReportScore(long value, string board, Action<bool> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.ReportScore({0}, {1}, {2})", value, board, callback));

            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

			var leaderboard = leaderboards.Find(l => l.id == board);
            if (leaderboard != null)
            {
                // The score carries the local user's id, the current time and a formatted value
                // such as "250 points"; its rank of 0 is overwritten after sorting.
                UnityEngine.SocialPlatforms.Impl.Score score = new UnityEngine.SocialPlatforms.Impl.Score(board, value, localUser.id, System.DateTime.Now, value + " points", 0);
                LeaderboardScore leaderboardScore = new LeaderboardScore(score);
                // With a Game present, Details gets two values: turns used (Turn - 1) and a result
                // tier taken from the first CampaignProgress flag found in the order PerfectLevel
                // 3, DesignScore 2, LevelComplete 1, otherwise DetailFieldMissing. Without a Game,
                // nothing is added to Details.
                if (Game != null)
                {
                    leaderboardScore.Details.Add(Game.Campaign.Level.Turn - 1);
                    if (BRIREVAN.Campaigns.CampaignProgress.Instance != null && BRIREVAN.Campaigns.CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.PerfectLevel))
                    {
                        leaderboardScore.Details.Add(3);
                    }
                    else if (BRIREVAN.Campaigns.CampaignProgress.Instance != null && BRIREVAN.Campaigns.CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.DesignScore))
                    {
                        leaderboardScore.Details.Add(2);
                    }
                    else if (BRIREVAN.Campaigns.CampaignProgress.Instance != null && BRIREVAN.Campaigns.CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.LevelComplete))
                    {
                        leaderboardScore.Details.Add(1);
                    }
                    else
                    {
                        leaderboardScore.Details.Add(LeaderboardScore.DetailFieldMissing);
                    }
                }
                else
                {
                    Log.Debug(String.Format("LocalSocialPlatform.ReportScore() unable to query Game for Level.Turns"));
                }
                // Works on a copy, so the stored board only changes at the final assignment.
                List<ILeaderboardScore> scoreList = new List<ILeaderboardScore>(leaderboard.scores);
                scoreList.Add(leaderboardScore);
                Log.Debug(String.Format("LocalSocialPlatform.ReportScore() new scoreList.Count={0}", scoreList.Count));

                // List.Sort is not stable, so equal values can end up in either order; for values
                // 500, 300 and a new 400, ranks become 500→1, 400→2, 300→3.
                scoreList.Sort((lhv, rhv) => rhv.Value.CompareTo(lhv.Value)); // sort by Value (descending)
                for (int i = 0; i < scoreList.Count; i++)
                {
                    scoreList[i].Rank = i + 1;
                }
                Log.Debug(String.Format("LocalSocialPlatform.ReportScore() sorted scoreList.Count={0}", scoreList.Count));

                // Go through lower scores, remove recordings
                for (int i = 0; i < scoreList.Count; i++)
                {
                    // An index at or past the cap loses its recording: with a cap of 10 and 11
                    // scores, only index 10 (rank 11) is affected. This includes the new score
                    // itself when it ranks last, and then no save is requested for it.
                    if (i >= maxLeaderboardEntries)
                    {
                        // Remove all scores that over the max rank
                        try
                        {
                            string recordingFile = scoreList[i].FilenameRecording;
                            if (System.IO.File.Exists(recordingFile))
                            {
                                System.IO.File.Delete(recordingFile);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(String.Format("LocalSocialPlatform.ReportScore() failed to remove old recording with error {0}", ex.ToString()));
                        }
                    }
                    else if (scoreList[i].ID == leaderboardScore.ID)
                    {
                        // A save is requested only for the new score and only when it lands inside
                        // the cap.
                        Events.Raise(new CommandRecorderSaveEvent { Handled = false, Filename = leaderboardScore.FilenameRecording });
                    }
                }

                // Keep the top entries
                leaderboard.scores = scoreList.GetRange(0, Mathf.Min(maxLeaderboardEntries, scoreList.Count));

                SaveLeaderboard(leaderboard);

                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                // An unknown board id fails without storing anything.
                Log.Error(String.Format("LocalSocialPlatform.ReportScore() unable to find leaderboard={0}", board));
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        /// <summary>
        /// Converts each stored LeaderboardScore with Score(); an unknown id or a signed-out user
        /// gives an empty array, and with a null callback no array is built.
        /// </summary>
        public virtual void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadScores({0}, {1})", leaderboardID, callback));

            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(new IScore[0]);
                }
                return;
            }

			var leaderboardSerializer = leaderboards.Find(l => l.id == leaderboardID);
            if (leaderboardSerializer != null)
            {
                if (callback != null)
                {
                    List<IScore> scores = new List<IScore>();
                    foreach (var leaderboardScore in leaderboardSerializer.scores)
                    {
                        scores.Add(leaderboardScore.Score());
                    }
                    callback(scores.ToArray());
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(new IScore[0]);
                }
            }
        }

        /// <summary>
        /// Reflects only whether the user is authenticated and never fills the given board.
        /// </summary>
        public virtual void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            Log.Warning(String.Format("LocalSocialPlatform.LoadScores({0}, {1}) NOT IMPLEMENTED", board, callback));

            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Checks the platform's own localUser, not the passed user, for authentication; the cast
        /// below requires the passed user to be a UnityEngine.SocialPlatforms.Impl.LocalUser, which
        /// then gets an array copy of the friends list.
        /// </summary>
        public virtual void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadFriends({0}, {1})", user, callback));

            if (!localUser.authenticated)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            ((UnityEngine.SocialPlatforms.Impl.LocalUser)user).SetFriends(friends.ToArray());

            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Removes the Settings key of each achievement held in memory, using the same key format
        /// as SaveAchievement, then empties the list; keys for achievements not in memory are left
        /// as they are.
        /// </summary>
        public virtual void ResetAchievements()
        {
            Log.Debug(String.Format("LocalSocialPlatform.ResetAchievements()"));

            // NOTE: Remove the Settings
            foreach (var achievement in achievements)
            {
				Settings.Remove(SettingsKey.Achievements.ToString() + achievement.id);
			}

			// Reset the Local achievements
			achievements.Clear();
        }

        /// <summary>
        /// Appends one description per handler in AchievementManager; unlike LoadLeaderboards, this
        /// list is not cleared first. An exception stops the loop but keeps the entries added
        /// before it.
        /// </summary>
        protected virtual void LoadAchievementDescriptions()
        {
            Log.Debug(String.Format("LocalSocialPlatform.AchievementDescriptions() this={0}", this));
            try
            {
                foreach (var achievementHandler in Achievements.achievementHandlers.Values)
                {
                    AchievementDescriptionSerializer achievementDescription = achievementHandler.description;
                    Log.Verbose(String.Format("LocalSocialPlatform.LoadAchievementDescriptions() adding achievementDescription=achievementDescription.id={0}", achievementDescription.id));
                    achievementDescriptions.Add(achievementDescription.AchievementDescription());
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("LocalSocialPlatform.LoadAchievementDescriptions() failed with {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Restores only achievements whose saved string is non-empty and deserializes;
        /// SettingsKey.Achievements + id concatenates the enum's ToString() text, so it reads the
        /// same key that SaveAchievement writes.
        /// </summary>
        protected virtual void LoadAchievements()
        {
            Log.Debug(String.Format("LocalSocialPlatform.LoadAchievements()"));

            try
            {
                string achievementString = String.Empty;
                foreach (var achievementHandler in Achievements.achievementHandlers.Values)
                {
                    AchievementDescriptionSerializer achievementDescription = achievementHandler.description;
                    achievementString = Settings.GetString(SettingsKey.Achievements + achievementDescription.id);
                    if (achievementString != String.Empty)
                    {
                        AchievementSerializer achievementSerializer = new AchievementSerializer();
                        achievementSerializer.id = achievementDescription.id;
                        // An entry that fails to deserialize is skipped, and the others still
                        // load.
                        if (achievementSerializer.Deserialize(achievementString))
                        {
                            Log.Debug(String.Format("LocalSocialPlatform.LoadAchievements() adding achievement=achievementSerializer.id={0}", achievementSerializer.id));
                            achievements.Add(achievementSerializer.Achievement());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("LocalSocialPlatform.LoadAchievements() failed with {0}", ex.ToString()));
            }
        }

		/// <summary>
		/// Every handler's board is added whether or not it has saved data; a stored string is
		/// deserialized into that handler's description object in place.
		/// </summary>
		protected virtual void LoadLeaderboards()
		{
			Log.Debug(String.Format("LocalSocialPlatform.LoadLeaderboards()"));

			leaderboards.Clear();
			try
			{
				string leaderboardString = String.Empty;
				foreach (var leaderboardHandler in Achievements.leaderboardHandlers.Values)
				{
					LeaderboardSerializer leaderboardDescription = leaderboardHandler.description;
					leaderboardString = Settings.GetString(SettingsKey.Leaderboards + leaderboardDescription.id);
					if (leaderboardString != String.Empty)
					{
						leaderboardDescription.Deserialize(leaderboardString);

					}
					Log.Verbose(String.Format("LocalSocialPlatform.LoadLeaderboards() adding leaderboard=leaderboardSerializer.id={0}", leaderboardDescription.id));
					leaderboards.Add(leaderboardDescription);
				}
			}
			catch (Exception ex)
			{
				Log.Error(String.Format("LocalSocialPlatform.LoadLeaderboards() failed with {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// The key SettingsKey.Leaderboards + id matches what LoadLeaderboards reads, and every
		/// call saves Settings immediately.
		/// </summary>
		protected virtual void SaveLeaderboard(LeaderboardSerializer leaderboard)
		{
			Log.Debug(String.Format("LocalSocialPlatform.SaveLeaderboard()"));

			string leaderboardSerialized = leaderboard.Serialize(true);
			Settings.SetString(SettingsKey.Leaderboards.ToString() + leaderboard.id, leaderboardSerialized);
			Settings.Save();
		}

		/// <summary>
		/// Rewrites each in-memory achievement, which means one Settings.Save per entry.
		/// </summary>
		protected virtual void SaveAchievements()
		{
			Log.Debug(String.Format("LocalSocialPlatform.SaveAchievements()"));

			foreach (var achievement in achievements)
			{
				SaveAchievement(achievement);
			}
		}

		/// <summary>
		/// Stores one Settings string per achievement, keyed by SettingsKey.Achievements plus its
		/// id, and saves at once.
		/// </summary>
		protected virtual void SaveAchievement(UnityEngine.SocialPlatforms.Impl.Achievement achievement)
		{
			Log.Debug(String.Format("LocalSocialPlatform.SaveAchievement({0})", achievement));

			AchievementSerializer achievementSerializer = new AchievementSerializer(achievement);
			string achievementSerialized = achievementSerializer.Serialize(true);
			Settings.SetString(SettingsKey.Achievements.ToString() + achievementSerializer.id, achievementSerialized);
			Settings.Save();
		}

		/// <summary>
		/// Reached only through Initialize; loads descriptions, then saved achievements, then
		/// leaderboards.
		/// </summary>
		protected virtual void Load()
		{
			Log.Debug(String.Format("LocalSocialPlatform.Load()"));

			LoadAchievementDescriptions();
			LoadAchievements();
			LoadLeaderboards();
		}
    }
}
