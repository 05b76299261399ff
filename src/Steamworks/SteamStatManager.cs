using UnityEngine;

using Steamworks;

using BRIREVAN.Events;
using BRIREVAN.Stats;

namespace BRIREVAN.Steamworks
{
    /// <summary>
    /// Steam stat manager. 
    /// 
    /// This class uses the Steam API to communicate with Steam resident statistics and achievements. 
    /// </summary>
    /// 
    /// <remarks>
    /// The Steam stat manager must not be instantiated in a non-Steam build. 
    /// </remarks>
    public class SteamStatManager : StatManager
    {
        #region fields
        /// <summary>
        /// The game identifier. Used to uniquely identify the application in SteamUser.  
        /// </summary>
        private CGameID gameId;

        /// <summary>
        /// Set when the Steam stats and achievements should be loaded. 
        /// </summary>
        private bool loadStats;

        /// <summary>
        /// Set when pending Steam stat record(s) are to be stored. 
        /// </summary>
        private bool storeStats;

        /// <summary>
        /// Set when the Steam stats and achievements are ready to be read. Cleared when stats aren't loaded, or stats can't be loaded. 
        /// </summary>
        private bool requestedStats;
        #endregion

        #region SteamCallbacks
        /// <summary>
        /// Gets the user stats received callback. This is used to receive stats and achivements during <see cref="Initialize"/>. 
        /// </summary>
        protected Callback<UserStatsReceived_t> userStatsReceived;

        /// <summary>
        /// Gets the user stats stored callback. This is used when <see cref="storeStats"/> is set to determine if the stats were saved successfully. 
        /// </summary>
        protected Callback<UserStatsStored_t> userStatsStored;

        /// <summary>
        /// Gets the user achievement stored callback. This can be used to raise event role up SteamAchievementStored events. 
        /// </summary>
        protected Callback<UserAchievementStored_t> userAchievementStored;
        #endregion
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:BRIREVAN.Steamworks.SteamStatManager"/> class. 
        /// </summary>
        public SteamStatManager()
        {
        }
        #endregion
        #region event subscription
        /// <summary>
        /// Subscribes handlers to events relevent to the steam stat manager.  
        /// </summary>
        /// <remarks>
        /// The Awake method must be overridden, and <see cref="StatManager.SubscribeEvents"/> called to activate event support. 
        /// </remarks>
        public override void SubscribeEvents()
        {
            Log.Debug($"SteamStatManager.SubscribeEvents()");

            // Registers the base listeners before adding the achievement listener, mirroring the
            // order used when unsubscribing.
            base.SubscribeEvents();

            Events.AddListener<AchievementEarnedEvent>(OnAchievementEarned);
        }

        /// <summary>
        /// Stops listening to events. It is a good idea to unregister all events when the game object that the manager is part of is destroyed. Required. 
        /// </summary>
        /// 
        /// <remarks>
        /// The OnDestroy method must be overridden, and <see cref="StatManager.UnsubscribeEvents"/> called to deactivate event support. 
        /// </remarks>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"SteamStatManager.UnsubscribeEvents()");

            base.UnsubscribeEvents();

            // Removes the same handler added in SubscribeEvents so a destroyed manager no longer
            // receives AchievementEarnedEvent.
            Events.RemoveListener<AchievementEarnedEvent>(OnAchievementEarned);
        }

        /// <summary>
        /// Called when an achievement has been earned. 
        /// </summary>
        /// <param name="e"></param>
        private void OnAchievementEarned(AchievementEarnedEvent e)
        {
            Log.Debug($"SteamStatManager.OnAchievementEarned(e: {e})");

            // SetAchievement only changes the local Steam cache; nothing reaches the servers until
            // StoreStats runs in Update.
            SteamUserStats.SetAchievement(e.AchievementHandler.description.id);
            // Defers the upload to the next Update so several achievements or stats earned in one
            // frame share a single StoreStats call.
            storeStats = true;
        }
        #endregion
        #region initialization
        /// <summary>
        /// Initialize the instance. 
        /// 
        /// Supports settings in the StatManager. 
        /// </summary>
        protected override void Initialize()
        {
            Log.Debug($"SteamStatManager.Initialize()");

            // Without a running Steam client no callbacks can be created, so Initialized stays
            // unset and Update and OnUserStatsReceived do nothing.
            if (!SteamManager.Initialized)
            {
                // this can not possibly work, do not fire Initialized event
                return;
            }

            // Kept so each callback can compare its m_nGameID against this app and ignore results
            // meant for another game.
            gameId = new CGameID(SteamUtils.GetAppID());

            // Callbacks must be kept in fields; only then do they keep receiving results from the
            // Steam callback dispatch.
            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            // raise initialized event
            base.Initialize();
        }
        #endregion
        #region performance
        /// <summary>
        /// Per-frame updates. 
        /// </summary>
        /// <remarks>
        /// The Update method must be overridden and called in Update of the sub-class. 
        /// </remarks>
        protected virtual void Update()
        {
            if (!Initialized)
            {
                return;
            }

            // RequestCurrentStats is issued only once while a request is pending; requestedStats
            // is cleared again in OnUserStatsReceived.
            if (loadStats && !requestedStats)
            {
                // see OnUserStatsReceived callback
                requestedStats = SteamUserStats.RequestCurrentStats();

                // On false, requestedStats stays false, so the request is retried on every frame
                // while loadStats remains set.
                if (requestedStats)
                {
                    Log.Debug($"SteamStatManager.Update() SteamUserStats.RequestCurrentStats() fired");
                }
                else
                {
                    Log.Error($"SteamStatManager.Update() SteamUserStats.RequestCurrentStats() returned false, are we logged in?");
                }
            }

            if (storeStats)
            {
                Log.Debug($"SteamStatManager.Update() call SteamUserStats.StoreStats()");

                // StoreStats returning false leaves storeStats set, so the store is retried on the
                // next frame until Steam accepts it.
                storeStats = !SteamUserStats.StoreStats();
            }
        }
        #endregion
        #region save and load
        /// <summary>
        /// Save a stat using the preferences setting key
        /// </summary>
        /// <param name="stat"></param>
        /// Stat to be saved
        /// <param name="settingsKey"></param>
        /// The preferences setting key to be used for saving the stat.
        /// Each platform maintains separate storage for each settings key. 
        /// <see cref="SettingsKey"/>. 
        public override void SaveStat(Stat stat, SettingsKey settingsKey)
        {
            Log.Debug($"SteamStatManager.SaveStat(stat: {stat}, settingsKey: {settingsKey}");

            // In offline mode overall stats are not sent to Steam; other settings keys still use
            // the base platform storage.
            if (!SteamManager.Online && settingsKey == SettingsKey.StatsOverall)
            {
                Log.Warning($"SteamStatManager.SaveState() Steam is in offline mode, skipping");
                return;
            }

            // Only the overall stats go to Steam, and only as an int; other keys use the base
            // platform preference storage.
            if (settingsKey == SettingsKey.StatsOverall)
            {
                int value;
                stat.RetrieveStat(out value);
                SteamUserStats.SetStat(stat.Id, value);
                storeStats = true;
            }
            else
            {
                base.SaveStat(stat, settingsKey);
            }
        }

        /// <summary>
        /// Load a stat using the platform preferences directly. 
        /// </summary>
        /// <param name="stat"></param>
        /// Stat to be loaded
        /// <param name="settingsKey"></param>
        /// The preferences setting key to be used for loading the stat. 
        /// Each platform maintains separate storage for each settings key. 
        /// <see cref="SettingsKey"/>. 
        public override void LoadStat(Stat stat, SettingsKey settingsKey)
        {
            Log.Debug($"SteamStatManager.LoadStat(stat: {stat}, settingsKey: {settingsKey}");

            // Loading is asynchronous: this only flags a request for Update, and the values arrive
            // later through OnUserStatsReceived for all stats, not just this one.
            loadStats = true;
        }
        #endregion
        #region SteamCallbacks
        /// <summary>
        /// Raised when Steam has stored an achievement. 
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // late callback
            if ((ulong)gameId != pCallback.m_nGameID)
            {
                // Ignores callbacks whose game id differs from this app's.
                return;
            }

            // A maximum progress of zero marks a full unlock rather than a progress notification.
            if (pCallback.m_nMaxProgress == 0)
            {
                Log.Debug($"SteamStatManager.OnAchievementStored() Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Log.Debug($"SteamStatManager.OnAchievementStored() Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }

            Events.Raise( new SteamAchievementStoredEvent() { Callback = pCallback });
        }

        /// <summary>
        /// Raised when Steam has finished storing the user stats. 
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            Log.Debug($"SteamStatManager.OnUserStatsStored()");

            // This match the game the game in Steam, the app Id will be 0, 
            if ((ulong)gameId != pCallback.m_nGameID)
            {
                // Results for other game ids are dropped before any event is raised.
                return;
            }

            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Log.Debug($"SteamStatManager.OnUserStatsStored() stats successfully stored in Steamworks");
            }
            else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
            {
                // InvalidParam means Steam rejected some values and reverted them, so the local
                // stats are refreshed from Steam's current values.
                Log.Warning($"SteamStatManager.OnUserStatsStored() some stats failed to validate.  Reloading from Steamworks.");

                // One or more stats were you. 
                // Reload from steamworks. 
                OnUserStatsReceived(new UserStatsReceived_t() { m_eResult = EResult.k_EResultOK, m_nGameID = (ulong)gameId });
            }
            else
            {
                Log.Error($"SteamStatManager.OnUserStatsStored() storing stats failed completely. Giving up. {pCallback.m_eResult}");
            }

            // post Event.UserStatsStored role up
            Events.Raise(new SteamStatsStoredEvent() { Callback = pCallback });
        }

        /// <summary>
        /// Raised when Steam has delivered the user stats and achievements. 
        /// </summary>
        /// <param name="pCallback"></param>
        /// <remarks>
        /// process loss state, same as normal state. 
        /// </remarks>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!Initialized)
            {
                Log.Error($"SteamStatManager.OnUserStatsReceived() called before Initialized, no stats can be processed");
                // Stats cannot be read before Initialize has run and set the game id.
                return;
            }

            // This match the game the game in Steam, the app Id will be 0, 
            if ((ulong)gameId != pCallback.m_nGameID)
            {
                return;
            }

            bool success;
            int intValue;
            float floatValue;

            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Log.Debug($"SteamStatManager.OnUserStatsReceived() received stats and achievements from Steamworks");

                foreach (var stat in Stats)
                {
                    // Reset per stat so a failure or an unhandled kind is reported for that stat
                    // alone.
                    success = false;

                    switch (stat.Kind)
                    {
                        case StatKind.Int:
                            success = SteamUserStats.GetStat(stat.Id, out intValue);
                            if (success)
                                stat.AssignStat(intValue);
                            break;
                        case StatKind.Float:
                            success = SteamUserStats.GetStat(stat.Id, out floatValue);
                            if (success)
                                stat.AssignStat(floatValue);
                            break;
                        default:
                            Log.Error($"SteamStatManager.OnUserStatsReceived() unhandled StatKind {stat.Kind}");
                            break;
                    }

                    if (!success)
                    {
                        Log.Error($"SteamStatManager.OnUserStatsReceived() steam unhandled stat {stat}");
                    }
                }
            }
            else
            {
                Log.Error($"SteamStatManager.OnUserStatsReceived() request failed {pCallback.m_eResult}");
            }

            // finished, stop trying and raise role up events
            requestedStats = false;
            loadStats = false;

            Events.Raise(new SteamStatsReceivedEvent() { Callback = pCallback });
        }
        #endregion
    }
}
