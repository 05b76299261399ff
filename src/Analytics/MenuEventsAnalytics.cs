using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using System.Collections.Generic;

namespace BRIREVAN.Analytics {
	/// <summary>
	/// Fires events based on the changes to the current Menus.
	/// </summary>
	public class MenuEventsAnalytics: AnalyticsHandler {
		//===========================================
		// 	Members
		//===========================================

		// global
		//--------------------
		public List<ScreenId> IgnoredScreenIds;

		//===========================================
		// 	Functions
		//===========================================

		/// <summary>
		/// Unity's OnEnable.
		/// </summary>
		protected override void OnEnable() {
			base.OnEnable();

			// don't want any modals to dismiss the last screen change
			if ( !IgnoredScreenIds.Contains( ScreenId.ModalWait ) ) {
				// The Contains check keeps the entry unique when the component is enabled
				// repeatedly.
				IgnoredScreenIds.Add( ScreenId.ModalWait );
			}
		}

		/// <summary>
		/// Registers for events.
		/// </summary>
		public override void SubscribeEvents() {
			// menu
			Events.AddListener<MenuOpenEvent>( OnMenuOpen );
		}

		/// <summary>
		/// Unregister for events.
		/// </summary>
		public override void UnsubscribeEvents() {
			// menu
			Events.RemoveListener<MenuOpenEvent>( OnMenuOpen );
		}

		/// <summary>
		/// Handles the menu open event, which occurs when a menu finishes the debounce phase
		/// in the <c>UIMenu</c> animation and is shown.
		/// </summary>
		/// <param name="e">EventInfo event args.</param>
		protected virtual void OnMenuOpen( MenuOpenEvent e ) {
			SendScreenChange( e.ScreenId );
		}

		/// <summary>
		/// Called when <c>MenuOpenEvent</c> is raised.
		/// </summary>
		/// <param name="id">ScreenId enumeration.</param>
		protected virtual void SendScreenChange( ScreenId id ) {
			// Ignored screens return before sending anything, so the last reported screen stays
			// the current one.
			if ( IgnoredScreenIds.Contains( id ) ) {
				Log.Debug( $"MenuEventsAnalytics.SendScreenChange(id: {id}) ignoring screen change, id is excluded" );
				return;
			}

			// special handling for screen ids, they require certain types of information to track
			switch ( id ) {
			// Reported as "Id: Caption", the same format SendLevelChange uses outside playback.
			// Both sources therefore give one screen name per level.
			case ScreenId.Game:
				// only use the level here because overriding classes handle the more specific information to track
				// (i.e. Zen uses seeds for level information, and the Braletix uses the board name, a string)
				Analytics.SendAppScreenHit( $"{Game.Campaign.Level.Id}: {Game.Campaign.Level.Caption}" );
				break;
			default:
				// Other screens are sent by enum name, e.g. ScreenId.Game would read "Game".
				Analytics.SendAppScreenHit( id.ToString() );
				break;
			}
		}
	} // clsss
} // namespace
