/*
 * Tracks progress flags per level and merges progress that arrives from cloud sync. Each new
 * instance becomes the static Instance, subscribes to game state and sync events, and asks
 * CloudManager for the stored progress key. A GameStateEvent drives the flags. Ready resets
 * Current, NewLevel adds LevelStarted and LevelUp adds LevelComplete for player P1, and each of
 * the last two then calls Save, which in this base class only logs. Neither AddFlag nor OnSync
 * removes a flag; only Reset clears them.
 */
using FullSerializer;
using BRIREVAN.Cloud;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Players;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIREVAN.Campaigns {
    /// <summary>
    /// With OptIn, only members marked fsProperty are serialized, so Progress is stored and Current
    /// is not.
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class CampaignProgress :
        IDisposable,
        IResetable,
        IEventHandler {

        /// <summary>
        /// Holds the most recently constructed instance; Dispose sets it to null only while it
        /// still points at the disposed one.
        /// </summary>
        private static CampaignProgress instance;

        public CampaignProgress() {
            Log.Debug($"CampaignProgress()");
			UnityEngine.Debug.Log($"CampaignProgress()");
            instance = this;
            // Keys are kept in AlphaNumericComparer order, which is also the order ToString lists
            // them in.
            Progress = new SortedDictionary<string, CampaignProgressFlags>(new AlphaNumericComparer());
            this.SubscribeEvents();
            CloudManager.Instance.RequestKey(CloudKey.CampaignProgress);
        }

        #region Properties

        [fsProperty]
        public SortedDictionary<string, CampaignProgressFlags> Progress { get; set; }

        /// <summary>
        /// Flags added since the last Ready state, across all levels; they are held in memory only.
        /// </summary>
        public CampaignProgressFlags Current { get; set; }

        public static CampaignProgress Instance {
            get {
                if (instance == null) {
                    Log.Debug($"CampaignProgress.Instance.get looking for CampaignProgress but its has not been created yet");
                }
                return instance;
            }
            set => instance = value;
        }

        #endregion // Properties

        /// <summary>
        /// The finalizer runs Dispose unless Dispose was already called; the static instance is
        /// cleared only if it is this instance.
        /// </summary>
        ~CampaignProgress() {
            Log.Debug($"CampaignProgress.Finalize()");
            Dispose();
        }

        /// <summary>
        /// The base key ignores campaignId, so Key("C1", "L3") and Key("C2", "L3") both give "L3"
        /// and share one entry.
        /// </summary>
        public virtual string Key(string campaignId, string levelId) => levelId;

        public virtual void Save() {
            Log.Error($"CampaignProgress.Save() NOT IMPLEMENTED IN BASE, DEPRECATED");
        }

        #region OnEventHanlders
        protected virtual void OnSync(CampaignProgressSyncEvent e) {
            Log.Debug($"CampaignProgress.OnSync({e})");
            // The merge is a union: a key missing here is copied in, and a key present here gains
            // the incoming flags. For example, local LevelStarted and incoming LevelComplete leave
            // both set.
            foreach (string campaignLevelId in e.Progress.Keys) {
                if (!Progress.ContainsKey(campaignLevelId)) {
                    Progress[campaignLevelId] = e.Progress[campaignLevelId];
                }
                else {
                    // The loop walks each defined enum value, so an incoming bit that matches no
                    // defined value is not carried over.
                    foreach (CampaignProgressFlags flag in Enum.GetValues(typeof(CampaignProgressFlags))) {
                        if (e.Progress[campaignLevelId].HasFlag(flag)) {
                            Progress[campaignLevelId] |= flag;
                        }
                    }
                }
            }
        }
        #endregion // OnEventHanlders

        public virtual void OnGameNewLevel(GameStateEvent e) {
            Log.Debug($"CampaignProgress.OnGameNewLevel({e})");
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
                return;
            }
            string campaignId = e.Game.Campaign.Id;
            string levelId = e.Game.Campaign.Level.Id;
            const CampaignProgressFlags flag = CampaignProgressFlags.LevelStarted;
            IPlayer player = e.Game.Campaign.Player;
            // Only P1's games add flags, but Save runs after every NewLevel event either way.
            if (player.Id == "P1") {
                Log.Debug($"CampaignProgress.OnGameNewLevel({e}) campaignId: {campaignId}, levelId: {levelId}, flag: {flag})");
                AddFlag(campaignId, levelId, flag);
            }
            Save();
        }

        public virtual void OnGameLevelUp(GameStateEvent e) {
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
                return;
            }
            string campaignId = e.Game.Campaign.Id;
            string levelId = e.Game.Campaign.Level.Id;
            const CampaignProgressFlags flag = CampaignProgressFlags.LevelComplete;
            IPlayer player = e.Game.Campaign.Player;
            if (player.Id == "P1") {
                Log.Debug($"CampaignProgress.OnGameLevelUp({e}) campaignId: {campaignId}, levelId: {levelId}, flag: {flag})");
                AddFlag(campaignId, levelId, flag);
            }
            Save();
        }

        public virtual void AddFlag(string campaignId, string levelId, CampaignProgressFlags flag) {
            Log.Debug($"CampaignProgress.AddFlag(campaignId: {campaignId}, levelId: {levelId}, flag: {flag})");
            // Outside Normal mode nothing is recorded, even when a subclass calls this directly.
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
                return;
            }
            string campaignLevelId = Key(campaignId, levelId);
            if (Progress.ContainsKey(campaignLevelId)) {
                Progress[campaignLevelId] |= flag;
            }
            else {
                Progress[campaignLevelId] = flag;
            }
            // Current gathers the same flags for the session, so it reflects everything added
            // since the last Ready.
            Current |= flag;
        }

        public virtual bool HasFlag(string campaignId, string levelId, CampaignProgressFlags flag) {
            Log.Debug($"CampaignProgress.HasFlag(campaignId: {campaignId}, levelId: {levelId}, flag: {flag})");
            bool result = false;
            string campaignLevelId = Key(campaignId, levelId);
            if (Progress.ContainsKey(campaignLevelId)) {
                // A missing key gives false, while HasFlag of None on an existing key gives true,
                // because every value contains zero.
                result = Progress[campaignLevelId].HasFlag(flag);
            }
            return result;
        }

        /// <summary>
        /// Poker highest level is one more than next level
        /// </summary>
        public virtual int HighestLevel(string campaignId) {
            Log.Debug($"CampaignProgress.HighestLevel(campaignId: {campaignId})");
            // The result is one past the index of the last campaign level that has any entry. For
            // example, with levels L1 to L5 and entries only for L1 and L3, it returns 3. Gaps
            // before the last entry are ignored, and with no entries it returns 0.
            int highestLevel = 0;
            CampaignMetadata campaignMetadata = CampaignFactory.CampaignMetadata(campaignId);
            List<LevelMetadata> levels = campaignMetadata.LevelsByKind(LevelKind.Campaign);
            for (int i = 0; i < levels.Count; i++) {
                string campaignLevelId = Key(campaignId, levels[i].Id);
                if (Progress.ContainsKey(campaignLevelId)) {
                    highestLevel = i + 1; // next level
                }
            }
            return highestLevel;
        }

        #region IResetable
        public virtual void Reset() {
            Log.Debug($"CampaignProgress.Reset()");
            Progress.Clear();
            Current = CampaignProgressFlags.None;
        }
        #endregion // IResetable

        #region IEventHandler
        public virtual void SubscribeEvents() {
            Log.Debug($"CampaignProgress.SubscribeEvents()");
            EventManager.Instance.AddListener<GameStateEvent>(OnGameState);
            EventManager.Instance.AddListener<CampaignProgressSyncEvent>(OnSync);
        }

        public virtual void UnsubscribeEvents() {
            Log.Debug($"CampaignProgress.UnsubscribeEvents()");
            EventManager.Instance.RemoveListener<GameStateEvent>(OnGameState);
            EventManager.Instance.RemoveListener<CampaignProgressSyncEvent>(OnSync);
        }

        protected virtual void OnGameState(GameStateEvent e) {
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
                return;
            }
            // States other than these three leave progress unchanged.
            switch (e.State) {
                case GameState.Ready: {
                    Current = CampaignProgressFlags.None;
                    break;
                }
                case GameState.NewLevel: {
                    OnGameNewLevel(e);
                    break;
                }
                case GameState.LevelUp: {
                    OnGameLevelUp(e);
                    break;
                }
                default: {
                    break;
                }
            }
        }
        #endregion // IEventHandler

        #region IDisposable
        public void Dispose() {
            Log.Debug($"CampaignProgress.Dispose()");
            UnsubscribeEvents();
            // Clears the static instance if it is this one, so Instance returns null until another is created.
            if (instance == this) {
                instance = null;
            }
            // This stops the finalizer from running Dispose a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion // IDispoable

        public override string ToString() {
            // Each entry is written as key:flags and the entries are joined with commas after the
            // base text.
            string[] progress = Progress.Select(x => $"{x.Key}:{x.Value}").ToArray();
            string progressString = string.Join(",", progress);
            return $"{base.ToString()}, {progressString}";
        }
    } // class
} // namespace
