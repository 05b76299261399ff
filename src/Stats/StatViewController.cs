/*
 * Lists stats in a scroller by requesting them over the event bus. Initialize and Refresh set the
 * state to Fetching and raise an unhandled LoadStatsEvent. OnLoadStats takes the handled reply,
 * stores its list, reloads the scroller and sets the state to Ready. The scroller delegate methods
 * then read cells from Stats.
 */
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Scrollers;
using Debug = UnityEngine.Debug;

namespace BRIREVAN.Stats {
	public class StatViewController: ViewControllerBase {

		public List<Stat> Stats { get; set; }

		protected override void Initialize() {
			Log.Debug($"{nameof(StatViewController)}.{nameof(Initialize)}()");
			base.Initialize();

			// Starts empty so the scroller shows zero cells until the reply arrives.
			Stats = new List<Stat>();
			State = ViewControllerState.Fetching;
			Events.Raise(new LoadStatsEvent { Handled = false});
		}

		#region Events

		public override void SubscribeEvents() {
			Log.Debug($"{nameof(StatViewController)}.{nameof(SubscribeEvents)}()");
			base.SubscribeEvents();
			Events.AddListener<LoadStatsEvent>(OnLoadStats);
		}

		public override void UnsubscribeEvents() {
			Log.Debug($"{nameof(StatViewController)}.{nameof(UnsubscribeEvents)}()");
			base.UnsubscribeEvents();
			Events.RemoveListener<LoadStatsEvent>(OnLoadStats);
		}

		#endregion // Events

		#region Methods
		protected override void Refresh() {
			Log.Debug($"{nameof(StatViewController)}.{nameof(Refresh)}()");
			State = ViewControllerState.Fetching;
			Events.Raise(new LoadStatsEvent { Handled = false });
		}

		private void OnLoadStats(LoadStatsEvent e) {
			// Its own unhandled requests also arrive here and are skipped; only handled replies
			// carry data.
			if (e.Handled) {
				Log.Debug($"{nameof(StatViewController)}.{nameof(OnLoadStats)}({e})");
				if (e.Stats != null) {
					Stats = e.Stats;
					scroller.ReloadData();
				} else {
					Log.Warning($"{nameof(StatViewController)}.{nameof(OnLoadStats)}({e}) no stats received from sender. Services may not be available");
				}

				// Set even when no stats arrived, so the view does not stay in Fetching.
				State = ViewControllerState.Ready;
			}
		}

		#endregion // Methods

		#region IVeritcalScrollerDelegate

		public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller) {
			if (Stats == null) {
				return 0;
			}

			return Stats.Count;
		}

		public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex) {
			var cellView = scroller.GetCellView(cellViewPrefab) as StatCellView;
			// dataIndex indexes Stats directly, which relies on the scroller asking only for
			// indices below the count from GetNumberOfCells.
			var stat = Stats[dataIndex];
			cellView.AssignData(stat);
			return cellView;
		}

		#endregion
	}

}
