/*
 * Keeps the game's statistics on one scene object. On enable, a coroutine calls Initialize every
 * 1.2 seconds until Initialized is true. Initialize attaches a StatHandler component for each stat
 * listed by StatHandlerFactory and raises a StatRegisterEvent per stat. The OnStatRegister
 * listener loads each stat's saved JSON from Settings and adds it to the title-sorted Stats list,
 * and a StatEvent saves that stat. LoadStatsEvent works as a request and reply: an unhandled event
 * is answered by raising a new handled one that carries the stats.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BRIREVAN.Events;

namespace BRIREVAN.Stats {

	public class StatManager: EventHandler {

		#region Singleton
		/// <summary>
		/// Cached by the Instance getter, which searches the scene only while this is null. With no
		/// StatManager present it stays null and every get searches again.
		/// </summary>
		static StatManager instance = null;
		#endregion // Singleton

		#region Properties

		public bool Initialized { get; set; }
		public List<Stat> Stats { get; set; }

		public static StatManager Instance {
			get {
				if (instance == null) {
					Log.Debug($"{nameof(StatManager)}.{nameof(Instance)}.get looking for object");
					instance = FindObjectOfType(typeof(StatManager)) as StatManager;
				}

				return instance;
			}
		}

		#endregion // Properties

		#region Initialization

		/// <summary>
		/// The first attempt runs after 0.8 seconds and later ones 1.2 seconds apart, for example
		/// at 0.8 s, 2.0 s and 3.2 s, until an attempt sets Initialized.
		/// </summary>
		protected virtual IEnumerator Initializer() {
			Log.Debug($"{nameof(StatManager)}.{nameof(Initializer)}()");
			
			// make sure things likely to initialize StatManager have a chance
			yield return WaitFor.Seconds(0.8f);

			while (!Initialized) {
				Initialize();
				yield return WaitFor.Seconds(1.2f);
			}
		}

		protected override void OnEnable() {
			Log.Debug($"{nameof(StatManager)}.{nameof(OnEnable)}()");
			base.OnEnable();
			StartCoroutine(Initializer());
		}

		protected override void OnDisable() {
			Log.Debug($"{nameof(StatManager)}.{nameof(OnDisable)}()");
			base.OnDisable();
		}

		#endregion // Monobehaviour.

		#region Events

		public override void SubscribeEvents() {
			Log.Debug($"{nameof(StatManager)}.{nameof(SubscribeEvents)}()");
			Events.AddListener<StatEvent>(OnStat);
			Events.AddListener<StatRegisterEvent>(OnStatRegister);
			Events.AddListener<LoadStatsEvent>(OnLoadStats);

			Events.AddListener<BRIREVAN.Localization.LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
		}

		public override void UnsubscribeEvents() {
			Log.Debug($"{nameof(StatManager)}.{nameof(UnsubscribeEvents)}()");
			Events.RemoveListener<StatEvent>(OnStat);
			Events.RemoveListener<StatRegisterEvent>(OnStatRegister);
			Events.RemoveListener<LoadStatsEvent>(OnLoadStats);

			Events.RemoveListener<BRIREVAN.Localization.LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
		}

		protected virtual void OnLanguageCodeChangeCommand(BRIREVAN.Localization.LanguageCodeChangeCommandEvent e) {
			// Reacts only to the handled form of the event. The this != null test uses Unity's
			// destroyed-object comparison, so a destroyed or disabled manager does not localize.
			if (e.Handled) {
				Log.Verbose($"{nameof(StatManager)}.{nameof(OnLanguageCodeChangeCommand)}(e: {e})");
				if (this != null && enabled) { 
					Localize();
				}
			}
		}

		protected virtual void OnStatRegister(StatRegisterEvent e) {
			Log.Debug($"{nameof(StatManager)}.{nameof(OnStatRegister)}({e}");
			// Loading happens before the add, so values stored under the StatsOverall key replace
			// the stat's defaults before the list holds it.
			LoadStat(e.Stat, SettingsKey.StatsOverall);
			Stats.Add(e.Stat);
			// The list is re-sorted by Title after every add and replaced with a new List
			// instance.
			Stats = Stats.OrderBy((s) => s.Title).ToList();
		}

		protected virtual void OnStat(StatEvent e) {
			Log.Debug($"{nameof(StatManager)}.{nameof(OnStat)}({e}");
			SaveStat(e.Stat, SettingsKey.StatsOverall);
		}

		protected virtual void OnLoadStats(LoadStatsEvent e) {
			// The handled replies this method raises also reach it, so only unhandled requests are
			// answered; without this test each reply would trigger another.
			if (!e.Handled) {
				Log.Debug($"{nameof(StatManager)}.{nameof(OnLoadStats)}({e}");
				if (!Initialized) {
					Log.Warning($"{nameof(StatManager)}.{nameof(OnLoadStats)}({e} called with StatManager.Initialized false, skipping");
					// Replies with no Stats so the requester can leave its fetching state;
					// StatViewController logs a warning when Stats is null.
					Events.Raise(new LoadStatsEvent { Handled= true });
					return;
				}

				var loadStatsEvent = new LoadStatsEvent();
				loadStatsEvent.Handled = true;
				loadStatsEvent.MaxEntries = e.MaxEntries;
				// Receivers get a new list holding the same Stat objects, so re-sorting Stats
				// later does not change a list already sent.
				loadStatsEvent.Stats = new List<Stat>();
				foreach (var stat in Stats) {
					loadStatsEvent.Stats.Add(stat);
				}

				Events.Raise(loadStatsEvent);
			}
		}

		#endregion // Events

		#region Methods

		protected virtual void Initialize() {
			Log.Debug($"{nameof(StatManager)}.{nameof(Initialize)}()");

			if (Initialized) {
				Log.Debug($"{nameof(StatManager)} initialized already, skipping");
				return;
			}

			// OnStatRegister adds to Stats, so the list is created before any StatRegisterEvent is
			// raised.
			Stats = new List<Stat>();
			foreach (var stat in StatHandlerFactory.stats) {
				var statHandler = gameObject.AddComponent(stat.StatHandlerType) as StatHandler;
				statHandler.Stat = stat;

				Events.Raise(new StatRegisterEvent { Stat = stat });
				Log.Debug($"{nameof(StatManager)}.{nameof(Initialize)}() adding {nameof(StatHandler)} {statHandler}");
			}


			// Titles are localized before Initialized is set, which stops the retry coroutine.
			Localize();
			Initialized = true;
		}

		public virtual void LoadStat(Stat stat, SettingsKey settingsKey) {
			Log.Debug($"{nameof(StatManager)}.{nameof(LoadStat)}(stat: {stat}, settingsKey: {settingsKey}");

			var serializer = new JsonSerializer();
			try {
				// The key is the enum name followed by the stat's Id; for SettingsKey.StatsOverall
				// and Id "kills" it is "StatsOverallkills", the same key SaveStat and Reset use.
				var storedJson = Settings.GetString(settingsKey + stat.Id);
				// An empty stored string skips Populate, so the stat keeps its current values;
				// otherwise Populate fills the existing object in place from the JSON.
				if (storedJson != string.Empty) {
					serializer.Populate(new System.IO.StringReader(storedJson), stat);
				}
			}
			catch (System.Exception e) {
				Log.Error($"{nameof(StatManager)}.{nameof(LoadStat)}(stat: {stat}, settingsKey: {settingsKey}) failed with {e.ToString()}");
			}
		}

		public virtual void SaveStat(Stat stat, SettingsKey settingsKey) {
			Log.Debug($"{nameof(StatManager)}.{nameof(SaveStat)}(stat: {stat}, settingsKey: {settingsKey}");

			try {
				// The whole stat is serialized, and Settings.Save runs on every call, so each
				// StatEvent writes storage once.
				string save = JsonConvert.SerializeObject(stat);
				Settings.SetString(settingsKey + stat.Id, save);
				Settings.Save();
			}
			catch (System.Exception e) {
				Log.Error($"{nameof(StatManager)}.{nameof(SaveStat)}(stat: {stat}, settingsKey: {settingsKey}) failed with {e.ToString()}");
			}
		}

		public virtual void Reset() {
			if (!Initialized) {
				return;
			}

			Log.Debug($"{nameof(StatManager)}.{nameof(Reset)}()");
			foreach (var stat in Stats) {
				// Removes the stored entry and resets the in-memory stat. Settings.Save is not
				// called here.
				Settings.Remove(SettingsKey.StatsOverall.ToString() + stat.Id);
				stat.Reset();
			}
		}

		/// <summary>
		/// Localize all the stats for the current locale.
		/// </summary>
		public virtual void Localize() {
			Log.Debug($"{nameof(StatManager)}.{nameof(Localize)}()");
			foreach (var stat in Stats) {
				// Looks up a key of the form "<Id>.title" and passes the current Title as the
				// default text.
				stat.Title = BRIREVAN.Localization.LocalizedTextIO.Text($"{stat.Id}.{nameof(stat.Title).ToLower()}", stat.Title, useDefault: true).Text;
			}
		}

		#endregion // Methods
	}

}
